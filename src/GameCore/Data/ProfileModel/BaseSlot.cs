/*
 * Holds at most one element in a slot. The live value sits in a cell, and a serialized copy exists
 * for persistence. After loading, the serialized element moves into the cell and is prepared.
 * Before saving, the cell value is copied back. An element with id 0 counts as no element in both
 * directions, so an empty slot saves as null.
 */
using System;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public abstract class BaseSlot<TSlot, TElement, TOuterElement> : BaseElement<TSlot>, ISlot<TOuterElement>
		where TSlot : BaseSlot<TSlot, TElement, TOuterElement>, new()
		where TElement : class, IElement, TOuterElement
		where TOuterElement : class, IElement
	{
		[NonSerialized]
		public readonly Cell<TElement> Object = new Cell<TElement>();

		[SerializeField]
		private TElement s_element;

		private ICell<TOuterElement> _slotCell;

		public BaseSlot() {}

		public BaseSlot(int id) : base(id) {}

		public bool IsEmpty {
			// A present element with id 0 still counts as empty, which matches how loading and
			// saving treat it.
			get { return Object.value == null || Object.value.Id == 0; }
		}

		ICell<TOuterElement> ISlot<TOuterElement>.Object {
			// Cached, so every call returns the same mapped cell, typed as the outer interface.
			get { return _slotCell ?? (_slotCell = Object.Map(val => (TOuterElement)val)); }
		}

		public override void PrepareAfterLoading() {
			base.PrepareAfterLoading();
			Object.value = s_element != null && s_element.Id != 0 ? s_element : null;
			if (Object.value != null) {
				Object.value.PrepareAfterLoading();
			}
		}

		public override void PrepareBeforeSaving() {
			s_element = IsEmpty ? null : Object.value;
			if (s_element != null) {
				s_element.PrepareBeforeSaving();
			}
			base.PrepareBeforeSaving();
		}

		public override void PrepareLinksAfterLoading(Profile profile) {
			base.PrepareLinksAfterLoading(profile);
			// The link step is left entirely to the subclass hook.
			OnPrepareBeforeSaving(profile);
		}

		protected abstract void OnPrepareBeforeSaving(Profile profile);
	}
}
