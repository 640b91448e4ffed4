/*
 * Makes a dragged NGUI object snap back when its drag ends. On drag start it saves the target's
 * parent and local position and raises every widget depth under it by depthChange. On drag end, or
 * when this component is enabled or disabled mid-drag, it fires onDragEnd, restores the saved
 * parent and position and lowers the depths again. onDragUpdate runs every frame while a drag is
 * active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Galvaro_SimpleDragObject : MonoBehaviour
{
	private Transform dragObj;
	private Transform lastParent;
	private Vector3 lastPos;
	/// <summary>
	/// Guards DragStart and ForceReturn so each runs once per drag, keeping depth raises and drops
	/// paired.
	/// </summary>
	private bool isinDrag= false;
	public int depthChange = 1000;

	public List<EventDelegate> onDragUpdate = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	void Awake()
	{
		dragObj = GetComponent<UIDragObject>().target;
		// Zero momentum stops the object sliding on after release, so the restore happens at a
		// still position.
		GetComponent<UIDragObject>().momentumAmount = 0;
		lastParent = dragObj.parent;
		lastPos = dragObj.localPosition;
	}

	void Update()
	{
		if(isinDrag)
		{
			if(!this.enabled){ForceReturn();return;}
			EventDelegate.Execute(onDragUpdate);	
		}
	}

	void OnDragStart()
	{if(this.enabled) DragStart();}
	
	void OnDragEnd()
	{if(this.enabled) ForceReturn();}

	void DragStart()
	{
		if(!isinDrag)
		{
			isinDrag = true;
			lastParent = dragObj.parent;
			lastPos = dragObj.localPosition;
			ChangeDepth(dragObj,depthChange);
			EventDelegate.Execute(onDragStart);
		}
	}

	void ForceReturn()
	{
		if(isinDrag)
		{
			isinDrag = false;
			EventDelegate.Execute(onDragEnd);
			GetComponent<UIDragObject>().enabled =  false;        
			dragObj.parent = lastParent;
			dragObj.localPosition = lastPos;
			ChangeDepth(dragObj,-depthChange);
			GetComponent<UIDragObject>().enabled =  true; 
		}
	}

	void ChangeDepth(Transform tr,int amount)
	{
		UIWidget wid = tr.GetComponent<UIWidget>();
		if(wid != null) wid.depth += amount;
		foreach(Transform ch in tr) ChangeDepth(ch,amount);
	}

	void OnDisable(){ForceReturn();}
	void OnEnable(){ForceReturn();}
}
