/*
 * Holds inspector references to a shadow object and a text object.
 */
namespace GameCore.UI.Map
{
	using UnityEngine;

	public class CriticalImg : MonoBehaviour
	{
		public GameObject shadow;
		public GameObject text;
	}
}
