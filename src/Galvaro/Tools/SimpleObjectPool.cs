/*
 * Reuses instances of a prefab under anchor. GetObject returns the first inactive instance, or
 * creates a new one when every instance is active. An object goes back to the pool by being
 * deactivated, and disabling the pool deactivates all instances.
 */
namespace Galvaro.Tools
{
	using System.Collections.Generic;
	using UnityEngine;

	public class SimpleObjectPool : MonoBehaviour
	{
		public GameObject anchor;
		public GameObject prefab;

		private List<GameObject> listOfObjects = new List<GameObject>();

		void Awake()
		{
			// Hides the template so only the instances made from it are seen.
			ReactiveUI.SetActiveSafe(this.prefab, false);
		}
		
		public GameObject GetObject()
		{
			foreach (GameObject item in listOfObjects)
			{
				if (!item.activeSelf)
				{
					return this.PrepareObject(item);
				}
			}

			GameObject obj = NGUITools.AddChild(this.anchor, this.prefab);
			listOfObjects.Add(obj);

			return PrepareObject(obj);
		}

		/// <summary>
		/// Resets position, rotation and scale so a reused object looks like a fresh one.
		/// </summary>
		GameObject PrepareObject(GameObject obj)
		{
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localEulerAngles = Vector3.zero;

			ReactiveUI.SetActiveSafe(obj, true);
			return obj;
		}

		void OnDisable()
		{
			foreach (GameObject item in listOfObjects)
			{
				ReactiveUI.SetActiveSafe(item, false);
			}
		}
	}
}
