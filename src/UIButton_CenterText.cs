/*
 * Shifts this button left by half the text widget's width minus offsetX, moving only when the
 * width changes.
 */
using UnityEngine;

public class UIButton_CenterText : MonoBehaviour
{
	public GameObject text;
	public float offsetX = 210;
	private UIWidget w;
	private float currentSize;


	void Awake()
	{
		w = text.GetComponent<UIWidget>();
	}

	public void UpdateBtn()
	{
		Awake();
		var localSize = w.localSize;
		if ( localSize.x != currentSize )
		{
			// Width 500 with offsetX 210 gives x = -(250 - 210) = -40.
			transform.localPosition = Vector3.left*(w.localSize.x/2f - offsetX);
			currentSize = w.localSize.x;
		}
	}
}
