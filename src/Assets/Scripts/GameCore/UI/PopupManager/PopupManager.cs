/*
 * Queues popup dialogs by priority and, every frame, shows the dialog at the head of each queue
 * over a fading background. LoadPrefabsAsync must finish first: until it sets loaded, every public
 * Initialize and Close method returns null or false. The Initialize methods build a dialog object
 * from a loaded prefab and insert it into one of two linked lists. LateUpdate then calls
 * ShowPopupDialog on each list, which shows an inactive head, drops a closed head and fades the
 * matching background in or out. A background's fade-in waits for the head dialog's StartDelay,
 * which LateUpdate counts down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using UnityEngine;

namespace Assets.Scripts.GameCore.UI.PopupManager {
	public class PopupManager : MonoBehaviour {
		[Header("Universal Popup Dialogs")]
		[SerializeField] private string universalPopupDialogsDir = "Prefabs/UI/Popups/Universal/";
		/// <summary>
		/// Parent transform handed to every dialog object created here.
		/// </summary>
		[SerializeField] private Transform parentGOTransform;
		/// <summary>
		/// Fades the background behind the normal queue; Awake keeps its starting value as the
		/// alpha at or below which HideBackground turns it off.
		/// </summary>
		[SerializeField] TweenAlpha backgroundTweenAlpha;
		/// <summary>
		/// Fades the background behind the priority queue, with its starting value kept the same
		/// way.
		/// </summary>
		[SerializeField] TweenAlpha backgroundOfPriorityDialogsTweenAlpha;
		[SerializeField] private string standByScreenName;
		[SerializeField] private string errorDialogName;
		[SerializeField] private string simpleDialogTypeOneName;
		[NonSerialized] private GameObject standbyScreen;
		[NonSerialized] private GameObject errorDialog;
		[NonSerialized] private GameObject simpleDialogTypeOne;

		[Header("Unique Popup Dialogs")]
		[SerializeField] private string uniquePopupDialogsDir = "Prefabs/UI/Popups/Unique/";

		/// <summary>
		/// Resource names under uniquePopupDialogsDir. LoadPrefabsAsync loads them into
		/// prefabsOfUniquePopupDialogs at matching indexes, and the generic InitializeDialog
		/// overloads search that array.
		/// </summary>
		[SerializeField] private List<string> prefabsOfUniquePopupDialogsNames; 
		[NonSerialized] private GameObject[] prefabsOfUniquePopupDialogs;

		/// <summary>
		/// AddPopupDialogInQueue keeps both lists sorted from highest to lowest priority. Only the
		/// first node is shown, and a node leaves the list only when it is first and reports
		/// IsClosed.
		/// </summary>
		private LinkedList<IPopupDialog> queueOfPriorityPopupDialogs = new LinkedList<IPopupDialog>();
		private LinkedList<IPopupDialog> queueOfPopupDialogs = new LinkedList<IPopupDialog>();

		private PopupManager() {}

		private static PopupManager inst;
		/// <summary>
		/// Falls back to a scene search when called before Awake has set inst.
		/// </summary>
		public static PopupManager Instance { get { return inst ?? (inst = FindObjectOfType<PopupManager>()); } }
		private bool loaded = false;

		private void Awake() {
			inst = this;

			_priorityStartAlpha = backgroundOfPriorityDialogsTweenAlpha.value;
			_simpleStartAlpha = backgroundTweenAlpha.value;
		}

		/// <summary>
		/// Runs as a coroutine. It loads the three universal prefabs without yielding, then loads
		/// the unique ones, yielding a frame whenever 250 ms have passed since the last yield.
		/// Progress is the fraction of names loaded; for example, 3 of 12 done reports 0.25. An
		/// empty name list skips the loop and reports 1.
		/// </summary>
		public IEnumerator LoadPrefabsAsync(Action<float> progressCallback) {
			var sw = new System.Diagnostics.Stopwatch();
			sw.Stop();
			sw.Reset();
			sw.Start();
			
			standbyScreen = Resources.Load<GameObject>(universalPopupDialogsDir + standByScreenName);
			SpriteLoader.LoadSpritesForGameObject(universalPopupDialogsDir + standByScreenName, standbyScreen);
			
			errorDialog = Resources.Load<GameObject>(universalPopupDialogsDir + errorDialogName);
			SpriteLoader.LoadSpritesForGameObject(universalPopupDialogsDir + errorDialogName, errorDialog);
			
			simpleDialogTypeOne = Resources.Load<GameObject>(universalPopupDialogsDir + simpleDialogTypeOneName);
			SpriteLoader.LoadSpritesForGameObject(universalPopupDialogsDir + simpleDialogTypeOneName, simpleDialogTypeOne);

			prefabsOfUniquePopupDialogs = new GameObject[prefabsOfUniquePopupDialogsNames.Count];

			float counter = 0;
			float total = prefabsOfUniquePopupDialogsNames.Count;
			int i = 0;
			foreach (var prefabName in prefabsOfUniquePopupDialogsNames) {
				// Before the first name, this check also covers the time spent on the universal
				// prefabs.
				if (sw.ElapsedMilliseconds >= 250) {
					progressCallback?.Invoke(counter / total);
					yield return null;
					sw.Stop();
					sw.Reset();
					sw.Start();
				}

				prefabsOfUniquePopupDialogs[i] = Resources.Load<GameObject>(uniquePopupDialogsDir + prefabName);
				SpriteLoader.LoadSpritesForGameObject(uniquePopupDialogsDir + prefabName, prefabsOfUniquePopupDialogs[i]);
				counter++;
				i++;

				if (sw.ElapsedMilliseconds >= 250) {
					progressCallback?.Invoke(counter / total);
					yield return null;
					sw.Stop();
					sw.Reset();
					sw.Start();
				}
			}

			sw.Stop();
			progressCallback?.Invoke(1f);
			// Set only after every prefab is loaded, which unlocks the public methods.
			loaded = true;
		}

		/// <summary>
		/// Background timers: -1 means idle, a positive value is the head dialog's StartDelay still
		/// to wait, and 0 means the fade-in has been started. ShowPopupDialog and HideBackground
		/// read and reset them.
		/// </summary>
		float _priorityBackTimer = -1f;
		float _priorityStartAlpha;
		float _simpleBackTimer = -1f;
		float _simpleStartAlpha;

		/// <summary>
		/// The priority queue is handled before the normal one. A timer that crosses zero is
		/// clamped to 0 and starts the fade-in once; for example, 0.3 s left with a 0.5 s frame
		/// gives -0.2, which becomes 0.
		/// </summary>
		private void LateUpdate() {
			ShowPopupDialog(queueOfPriorityPopupDialogs, backgroundOfPriorityDialogsTweenAlpha);
			ShowPopupDialog(queueOfPopupDialogs, backgroundTweenAlpha);
			if (_priorityBackTimer > 0) {
				_priorityBackTimer -= Time.deltaTime;
				if (_priorityBackTimer <= 0) {
					_priorityBackTimer = 0f;
					backgroundOfPriorityDialogsTweenAlpha.PlayForward();
				}
			}

			if (_simpleBackTimer > 0) {
				_simpleBackTimer -= Time.deltaTime;
				if (_simpleBackTimer <= 0) {
					_simpleBackTimer = 0f;
					backgroundTweenAlpha.PlayForward();
				}
			}
		}

		/// <summary>
		/// Only the three standby types build a dialog. Any other type leaves it null, so
		/// AddPopupDialogInQueue returns false and the caller gets null. Standby screens always go
		/// to the priority queue.
		/// </summary>
		public Guid? InitializeStandbyScreen(PopupType type, Cell<bool> closePopupDialog = null, float? timeToDestroy = null, PriorityOfPopupDialog priority = PriorityOfPopupDialog.StandbyScreen) {
			if (!loaded) return null;
			IPopupDialog popupDialog = null;
			switch (type) {
				case PopupType.Standby:
				case PopupType.StandbyOfConnectionToServer:
				case PopupType.StandbyOfProcessingRequestToStore:
					popupDialog = new StandbyPopupDialog(type, priority, standbyScreen, parentGOTransform, closePopupDialog, timeToDestroy);
					break;
			}

			return (AddPopupDialogInQueue(popupDialog, queueOfPriorityPopupDialogs) ? popupDialog.Guid : (Guid?) null);
		}

		/// <summary>
		/// Wraps the single label and action in dictionaries keyed by ButtonExit, because
		/// InitializeDialog reads the error dialog's button from that key. The base type passed on
		/// is always Error; type only names the specific dialog.
		/// </summary>
		public Guid? InitializeErrorDialog(PopupType type, string customHeaderLabel = null, string customDescriptionLabel = null, string customButtonLabel = null, PriorityOfPopupDialog priority = PriorityOfPopupDialog.ErrorDialog, Action action = null) {
			if (!loaded) return null;
			var customButtonLabels = new Dictionary<ButtonType, string> { { ButtonType.ButtonExit, customButtonLabel } };
			var actions = new Dictionary<ButtonType, Action> { { ButtonType.ButtonExit, action } };
			return InitializeDialog(PopupType.Error, type, customHeaderLabel, customDescriptionLabel, priority, customButtonLabels, actions);
		}

		public Guid? InitializeSimpleDialog(PopupType type, string customHeaderLabel = null, string customDescriptionLabel = null, IDictionary<ButtonType, string> customButtonLabels = null, PriorityOfPopupDialog priority = PriorityOfPopupDialog.High, IDictionary<ButtonType, Action> actions = null) {
			if (!loaded) return null;
			return InitializeDialog(PopupType.SimpleDialog, type, customHeaderLabel, customDescriptionLabel, priority, customButtonLabels, actions);
		}

		/// <summary>
		/// A type listed in MonoPopupDialogs is refused while one of that type sits in either
		/// queue. Priorities up to ErrorDialog go to the normal queue and higher ones to the
		/// priority queue. Any baseType other than Error or SimpleDialog leaves the dialog null, so
		/// null is returned.
		/// </summary>
		private Guid? InitializeDialog(PopupType baseType, PopupType specificType, string customHeaderLabel, string customDescriptionLabel, PriorityOfPopupDialog priority, IDictionary<ButtonType, string> customButtonLabels, IDictionary<ButtonType, Action> actions) {
			IPopupDialog popupDialog = null;

			if(MonoPopupDialogs.Contains(specificType) && PopupDialogIsDisplayed(specificType))
				return null;

			switch (baseType) {
				case PopupType.Error:
					popupDialog = new ErrorPopupDialog(specificType, priority, errorDialog, parentGOTransform, customHeaderLabel, customDescriptionLabel, customButtonLabels[ButtonType.ButtonExit], actions[ButtonType.ButtonExit]);
					break;
				case PopupType.SimpleDialog:
					popupDialog = new SimplePopupDialog(specificType, priority, simpleDialogTypeOne, parentGOTransform, customHeaderLabel, customDescriptionLabel, customButtonLabels, actions);
					break;
			}

			var queue = priority <= PriorityOfPopupDialog.ErrorDialog ? queueOfPopupDialogs : queueOfPriorityPopupDialogs;
			return (AddPopupDialogInQueue(popupDialog, queue) ? popupDialog.Guid : (Guid?) null);
		}

		/// <summary>
		/// Uses the first loaded unique prefab that carries a component of type T; if none has one,
		/// nothing is queued and null is returned. The dialog always goes to the normal queue,
		/// whatever its priority.
		/// </summary>
		public Guid? InitializeDialog<T>(PopupType type = PopupType.Unique, PriorityOfPopupDialog priority = PriorityOfPopupDialog.Normal, Cell<bool> closePopupDialog = null, object dto = null) {
			if (!loaded) return null;
			IPopupDialog popupDialog = null;

			foreach (var uniquePopupDialogPrefab in prefabsOfUniquePopupDialogs) {
				if (uniquePopupDialogPrefab.GetComponent<T>() != null) {
					popupDialog = new UniquePopupDialog<T>(type, priority, uniquePopupDialogPrefab, parentGOTransform, closePopupDialog, dto);
					break;
				}
			}
			return (AddPopupDialogInQueue(popupDialog, queueOfPopupDialogs) ? popupDialog.Guid : (Guid?) null);
		}
		
		/// <summary>
		/// Same as the overload above, but the prefab must also have the given name, which tells
		/// apart prefabs that share a component type.
		/// </summary>
		public Guid? InitializeDialog<T>(string prefabName, PopupType type = PopupType.Unique, PriorityOfPopupDialog priority = PriorityOfPopupDialog.Normal, Cell<bool> closePopupDialog = null, object dto = null) {
			if (!loaded) return null;
			IPopupDialog popupDialog = null;

			foreach (var uniquePopupDialogPrefab in prefabsOfUniquePopupDialogs) {
				if (uniquePopupDialogPrefab.GetComponent<T>() != null && uniquePopupDialogPrefab.name == prefabName) {
					popupDialog = new UniquePopupDialog<T>(type, priority, uniquePopupDialogPrefab, parentGOTransform, closePopupDialog, dto);
					break;
				}
			}
			return (AddPopupDialogInQueue(popupDialog, queueOfPopupDialogs) ? popupDialog.Guid : (Guid?) null);
		}
		
		/// <summary>
		/// Inserts so the list stays sorted by descending priority, keeping equal priorities in
		/// arrival order. Example with priorities 5, 3, 1: a new 4 is neither above the head nor at
		/// or below the tail, so the loop stops at 3 and inserts before it, giving 5, 4, 3, 1. A
		/// new 3 passes 3 and stops at 1, giving 5, 3, 3, 1.
		/// </summary>
		private bool AddPopupDialogInQueue(IPopupDialog popupDialog, LinkedList<IPopupDialog> queue) {
			if (popupDialog == null) {
				return false;
			}

			if (!queue.Any()) {
				queue.AddFirst(popupDialog);
			} else if (popupDialog.Priority > queue.First().Priority) {
				// A new head hides the shown dialog. That dialog stays queued, and ShowPopupDialog
				// shows it again once it is back at the head and inactive.
				if (queue.First().IsActive) {
					queue.First().Hide();
				}
				queue.AddFirst(popupDialog);
			} else if (popupDialog.Priority <= queue.Last().Priority) {
				queue.AddLast(popupDialog);
			} else {
				foreach (var queuePopupDialog in queue) {
					if (popupDialog.Priority > queuePopupDialog.Priority) {
						LinkedListNode<IPopupDialog> queueNode = queue.Find(queuePopupDialog);
						queue.AddBefore(queueNode, popupDialog);
						break;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// With no head, or once the head is closed, the fade is reversed only if it had been
		/// started (timer 0). Otherwise HideBackground turns the background off once its alpha is
		/// back at the start value. For an inactive head, the background is turned on, its timer is
		/// set to the dialog's StartDelay, the fade starts at once if that delay is zero, and the
		/// dialog is shown.
		/// </summary>
		private void ShowPopupDialog(LinkedList<IPopupDialog> queue, TweenAlpha tweenAlpha) {
			var popupDialog = queue.Any() ? queue.First() : null;
			var isPriorityBackgroundAlpha = tweenAlpha == backgroundOfPriorityDialogsTweenAlpha;
			if (popupDialog == null) {
				if (isPriorityBackgroundAlpha && _priorityBackTimer == 0 || !isPriorityBackgroundAlpha && _simpleBackTimer == 0) {
					tweenAlpha.delay = 0;
					tweenAlpha.PlayReverse();
				} else {
					HideBackground(tweenAlpha.gameObject);
				}
			} else if (popupDialog.IsClosed) {
				// This is the only place a node is removed, one closed head per call, so the next
				// dialog is shown on a following frame.
				queue.RemoveFirst();
				if (isPriorityBackgroundAlpha && _priorityBackTimer == 0 || !isPriorityBackgroundAlpha && _simpleBackTimer == 0) {
					tweenAlpha.delay = 0;
					tweenAlpha.PlayReverse();
				} else {
					HideBackground(tweenAlpha.gameObject);
				}
				
				// Reset so the next head's fade-in waits for its own delay.
				if (isPriorityBackgroundAlpha) _priorityBackTimer = -1f;
				else _simpleBackTimer = -1f;
			} else if (!popupDialog.IsActive) {
				tweenAlpha.gameObject.SetActive(true);
				if (isPriorityBackgroundAlpha) {
					_priorityBackTimer = popupDialog.StartDelay;
					if (_priorityBackTimer == 0)
						tweenAlpha.PlayForward();
				} else {
					_simpleBackTimer = popupDialog.StartDelay;
					if (_simpleBackTimer == 0)
						tweenAlpha.PlayForward();
				}
				popupDialog.Show();
			}
		}

		/// <summary>
		/// Picks the start alpha by comparing with the normal background; any other TweenAlpha gets
		/// the priority start alpha. It does nothing while the alpha is above that value, so
		/// callers can repeat it each frame until the background turns off.
		/// </summary>
		public void HideBackground(GameObject background) {
			var tweenAlpha = background.GetComponent<TweenAlpha>();
			if (tweenAlpha == null) return;
			var startAlpha = tweenAlpha != backgroundTweenAlpha ? _priorityStartAlpha : _simpleStartAlpha;
			if (tweenAlpha.value <= startAlpha) {
				background.SetActive(false);
				if (background == backgroundOfPriorityDialogsTweenAlpha.gameObject) {
					_priorityBackTimer = -1f;
				} else {
					_simpleBackTimer = -1f;
				}
			}
		}

		/// <summary>
		/// Searches only the normal queue. Nothing here unlinks the dialog; ShowPopupDialog removes
		/// it once it is at the head and reports IsClosed.
		/// </summary>
		public bool FindAndClosePopupDialog(Guid guid) {
			if (!loaded) return false;
			var queuePopupDialog = queueOfPopupDialogs.SingleOrDefault(v => v.Guid.Equals(guid));
			if (queuePopupDialog != null) {
				queuePopupDialog.Destroy();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Destroys every dialog in the normal queue below ErrorDialog, whether shown or waiting.
		/// Error dialogs and the priority queue are left alone.
		/// </summary>
		public bool CloseNonPriorityPopupDialogs() {
			if (!loaded) return false;
			bool popupDialogsWereClosed = false;
			foreach (var queuePopupDialog in queueOfPopupDialogs) {
				if (queuePopupDialog.Priority < PriorityOfPopupDialog.ErrorDialog) {
					queuePopupDialog.Destroy();
					popupDialogsWereClosed = true;
				}
			}
			return popupDialogsWereClosed;
		}

		/// <summary>
		/// Destroys only the head of the normal queue, and only if it is shown and below
		/// ErrorDialog.
		/// </summary>
		public bool CloseNonPriorityPopupDialog() {
			if (!loaded) return false;
			var popupDialog = queueOfPopupDialogs.FirstOrDefault();
			if (popupDialog != null && popupDialog.Priority < PriorityOfPopupDialog.ErrorDialog && popupDialog.IsActive) {
				popupDialog.Destroy();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Counts dialogs waiting in either queue as well as the shown ones.
		/// </summary>
		public bool PopupDialogIsDisplayed(PopupType popupType) {
			return queueOfPopupDialogs.Where(p => p.Type.Equals(popupType)).Any() || queueOfPriorityPopupDialogs.Where(p => p.Type.Equals(popupType)).Any(); // и тот, и тот
		}

		/// <summary>
		/// Types allowed only once at a time across both queues; the private InitializeDialog
		/// checks this list.
		/// </summary>
		private PopupType[] MonoPopupDialogs = { PopupType.SimpleDialogOfQuit, PopupType.SimpleDialogOfQuitMatch,  };
	}
}
