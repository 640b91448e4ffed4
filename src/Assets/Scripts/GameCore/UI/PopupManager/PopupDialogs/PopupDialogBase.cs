/*
 * Turns a prefab into a popup: the constructor instantiates it under the parent, sets its draw
 * depth from the priority, hides it and finds the tagged buttons and labels, and the subclass then
 * calls Initialize. Three routes close the popup, and all of them end in Destroy: a click handler
 * built by OnClickExit, a true value pushed through the optional Cell<bool>, or the optional
 * countdown coroutine run on PopupManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCore.Common.AudioSystem;
using GameCore.UI;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
	public abstract class PopupDialogBase : IPopupDialog
	{
		#region Properties

		protected GameObject PopupDialogGO { get; private set; }

		public Guid Guid { get; private set; }
		public PopupType Type { get; private set; }
		public PriorityOfPopupDialog Priority { get; private set; }
		public virtual float StartDelay
		{
			get { return 0f; }
		}

		public bool IsActive
		{
			get { return PopupDialogGO != null && PopupDialogGO.activeSelf; }
		}

		public bool IsClosed 
		{
			get { return PopupDialogGO == null; }
		}

		#endregion
		#region Variables

		private ConnectionCollector connectionCollector = new ConnectionCollector();
		/// <summary>
		/// Keeps each button's exact callback instance, so RemoveCallbackButtons detaches the same
		/// delegates that SetCallbackButtons attached. Because it is keyed by button, a second
		/// registration for the same button replaces the first.
		/// </summary>
		private Dictionary<UIButton, EventDelegate.Callback> buttons = new Dictionary<UIButton, EventDelegate.Callback>();
		private float timeToDestroy;

		protected UIButton buttonExit;
		protected UIButton buttonPositive;
		protected UIButton buttonNegative;

		protected UILabel labelHeader;
		protected UILabel labelDescription;

		#endregion
		#region Constructors
		public PopupDialogBase(PopupType type, PriorityOfPopupDialog priority, GameObject source, Transform parentGOTransform, 
		                       Cell<bool> closePopupDialog = null, float? timeToDestroy = null)
		{	
			if (closePopupDialog != null)
			{
				// Every update of the cell goes to Destroy(bool), which closes the popup only on
				// true. The subscription is released through connectionCollector in Destroy.
				closePopupDialog.ListenUpdates(Destroy, global::Priority.Normal).AddTo(connectionCollector);
			}

			if (timeToDestroy != null)
			{
				this.timeToDestroy = timeToDestroy.Value;

				PopupManager.Instance.StartCoroutine(Timer());
			}

			Guid = Guid.NewGuid();
			Type = type;
			Priority = priority;

			PopupDialogGO = UnityEngine.Object.Instantiate(source) as GameObject;
			PopupDialogGO.transform.position = parentGOTransform.position;
			PopupDialogGO.transform.SetParent(parentGOTransform);

			// Priorities above Normal get NGUI panel depth 1500 and all others get 1000, so
			// higher-priority popups draw over normal ones.
			if (priority > PriorityOfPopupDialog.Normal)
			{
				PopupDialogGO.GetComponent<UIPanel>().depth = 1500;
			}
			else
			{
				PopupDialogGO.GetComponent<UIPanel>().depth = 1000;
			}

			Hide();
			ParseButtons();
			ParseLabels();
		}
		#endregion

		/// <summary>
		/// Subclasses call this at the end of their own constructors, once their fields are set.
		/// InitializeCallbacks and InitializeLabels read those fields and would see nulls if this
		/// ran from the base constructor.
		/// </summary>
		protected void Initialize ()
		{
			InitializeCallbacks();
			InitializeLabels();

			SetCallbackButtons();
		}
		#region Visible

		public void Show()
		{
			if (PopupDialogGO != null)
			{
				PopupDialogGO.SetActive(true);
			}
		}

		public void Hide()
		{
			if (PopupDialogGO != null)
			{
				PopupDialogGO.SetActive(false);
			}
		}

		#endregion

		#region Destroy

		public void Destroy()
		{
			connectionCollector.Dispose();

			RemoveCallbackButtons();

			UnityEngine.Object.Destroy(PopupDialogGO);
		}

		private void Destroy(bool closePopupDialog)
		{
			if (closePopupDialog)
			{
				Destroy();
			}
		}
		
		#endregion
		#region Parse

		private void ParseButtons()
		{
			var buttons = PopupDialogGO.GetComponentsInChildren<UIButton>();

			// SingleOrDefault gives null when no child has the tag and throws when two or more do,
			// so each tag may appear at most once in the prefab. Code that uses these fields
			// checks them for null.
			buttonExit = buttons.SingleOrDefault(b => b.tag.Equals("ButtonExit"));
			buttonPositive = buttons.SingleOrDefault(b => b.tag.Equals("ButtonPositive"));
			buttonNegative = buttons.SingleOrDefault(b => b.tag.Equals("ButtonNegative"));
		}

		private void ParseLabels()
		{
			var labels = PopupDialogGO.GetComponentsInChildren<UILabel>();

			labelHeader = labels.SingleOrDefault(l => l.tag.Equals("PopupDialogHeader"));
			labelDescription = labels.SingleOrDefault(l => l.tag.Equals("PopupDialogDescription"));
		}

		#endregion
		#region Initialize

		protected abstract void InitializeCallbacks();

		protected void InitializeCallback(UIButton button, EventDelegate.Callback callback)
		{
			if (button != null)
			{
				buttons[button] = callback;
			}
		}

		protected abstract void InitializeLabels();

		protected void InitializeLabel(UILabel label, string text)
		{
			if (label != null)
			{
				label.text = text;
			}
		}

		protected void InitializeButtonLabel(UIButton button, string text)
		{
			if (button != null)
			{
				InitializeLabel(button.GetComponentInChildren<UILabel>(), text);
			}
		}

		#endregion
		#region Localization
		/// <summary>
		/// Builds the key from the popup type and the label type; for example, SimpleDialog with
		/// LabelType.Header gives PD_SimpleDialog_Header. A non-null popupType takes the place of
		/// the dialog's own Type.
		/// </summary>
		protected string GetLocalization(LabelType labelType, PopupType? popupType = null)
		{
			return UII2Localize.Inst.GetLocalization(string.Format("PD_{0}_{1}", 
			                                                   Enum.GetName(typeof(PopupType), popupType == null? Type: popupType),
			                                                   Enum.GetName(typeof(LabelType), labelType)));
		}
		#endregion
		#region Buttons

		private void SetCallbackButtons()
		{
			foreach (var btn in buttons)
			{
				EventDelegate.Add(btn.Key.onClick, btn.Value);
			}
		}

		private void RemoveCallbackButtons()
		{
			foreach (var btn in buttons)
			{
				EventDelegate.Remove(btn.Key.onClick, btn.Value);
			}
		}

		/// <summary>
		/// Returns a handler that plays the given sound (menu_click when none is given), runs the
		/// optional action and then closes the dialog.
		/// </summary>
		public virtual EventDelegate.Callback OnClickExit(Action action = null, string nameSoundOfClick = null)
		{
			return () =>
			{
				AudioManager.Play(nameSoundOfClick ?? "menu_click", 0f, true);

				if (action != null)
				{
					action();
				} 

				Destroy();
			};
		}

		#endregion
		#region Work with Coroutine

		private IEnumerator Timer()
		{
			do
			{
				// Ticks once per second and counts down only while the popup is visible. For
				// example, timeToDestroy 2.5 goes to 1.5, 0.5 and then -0.5, so the popup closes
				// on the third visible second. The loop stops once the GameObject reads as
				// destroyed.
				yield return new WaitForSeconds(1f);

				if (IsActive)
				{
					if ((timeToDestroy -= 1f) <= 0)
					{
						Destroy();
					}
				}
			}
			while (!IsClosed);
		}

		#endregion

	}
}
