/*
 * Holds a list of character descriptions filled in the inspector and looks entries up by id. The
 * singleton is found on the GameObject named "ResourceCollection" the first time Instance is read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ResourceCollection
{
	public class CharcaterDescription : MonoBehaviour
	{

		static CharcaterDescription instace;


		public static CharcaterDescription Instance
		{ 
			get
			{
				if(instace == null)
				{
					instace = GameObject.Find("ResourceCollection").GetComponent<CharcaterDescription>();
				}
				return instace;
			}
		}


		[System.Serializable]
		public class DescriptionChar
		{
			public string name;
			public int id;
			public string tagDescription;
		};


		/// <summary>
		/// Returns the first entry with a matching id, or null when there is none.
		/// </summary>
		public DescriptionChar GetCharInfoToId(int id)
		{
			return chars.Find((DescriptionChar character) =>
			{
				return character.id == id; 
			});
		}

		public List<DescriptionChar> chars = new List<DescriptionChar>();

	}
}
