/*
 * Serializable base for profile elements: it holds an integer id that is saved with the object,
 * and three empty virtual hooks that subclasses override to move data between serialized fields
 * and live state.
 */
using System;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class BaseElement<TConcrete> : IElement
		where TConcrete : BaseElement <TConcrete>, new()

	{
		[SerializeField]
		private int _id;
		
		public BaseElement() { }
		
		public BaseElement(int id) {
			_id = id;
		}
		
		public int Id {
			get { return _id; }
			set { _id = value; }
		}

		public virtual void PrepareAfterLoading() { }

		public virtual void PrepareBeforeSaving() { }

		public virtual void PrepareLinksAfterLoading(Profile profile) {}
	}
}
