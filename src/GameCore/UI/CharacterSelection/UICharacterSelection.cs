/*
 * Shows one role's characters (survivor or maniac) in a row of seven frames and lets the player
 * unlock one with fragments or gold, select it and go on to the lobby. InitScreen stores the role
 * in the static ChosenRole cell and fills the frames, first with owned characters and then with
 * configured ones the player does not own. It then selects the profile's current character for
 * that role. Selection runs through a chain of reactive cells: characterSelected feeds
 * OnSelectedCharacterFrameChanged, which binds the frame's Character cell to OnCharacterChanged,
 * which rebuilds the buttons, labels and portrait. Each link in the chain has its own
 * ConnectionCollector, and it is disposed before rebinding so only the latest role, frame and
 * character stay subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;


namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection : MonoBehaviour, IUIRootNode
	{
		/// <summary>
		/// Number of frames on screen. InitFramesElements clones the template until this many
		/// exist, and InitScreen indexes listOfCharFrames up to this count.
		/// </summary>
		private const int framesCharacterCount = 7;

		private const string colorGrayName = "[8d8d8b]";


		/// <summary>
		/// Largest distance at which ChecknearDistance counts two transforms as near. Both
		/// positions are measured relative to this panel's transform.
		/// </summary>
		public const float nearDistance = 100f;
		
		public UIButton btnBack;

		public UIButton btnStartGame;

		public UIWidget wgtFrameSelection;

		public UILabel labelTitleText;

		public UI2DSprite sprCharacter;

		public UIButton btnUnlockCharacter;

		public UIButton btnUnlockForGold;

		public UILabel LockLabel;

		public Sprite activeBnt;

		public Sprite disactiveBnt;

		public UICharacterSelection_Rating ratingSurvivor;

		public UICharacterSelection_Rating ratingManiac;

		[Header(" == АДМИНСКИЕ КНОПКИ == ", order = 1)]
		public GalvaroSimpleButton btnAdminLevelUp;

		public GalvaroSimpleButton btnAdminCharReset;

		public GalvaroSimpleButton btnAdminInventoryClear;

		public GalvaroSimpleButton btnAdminRankUp;

		public GalvaroSimpleButton btnAdminRankDown;

		public GalvaroSimpleButton btnAdminUpgradeSkill;

		public GalvaroSimpleButton btnAdminResetSkill;

		public GalvaroSimpleButton btnAdminSwitchBotLevelS;

		public GalvaroSimpleButton btnAdminSwitchBotLevelM;

		public GalvaroSimpleButton btnAdminDynamicBotLevel;

		/// <summary>
		/// Static, so the last chosen role survives between openings of the screen; the
		/// parameterless InitScreen reuses it. Outside code reads it only through CurrentRole.
		/// </summary>
		private static readonly Cell<Role> ChosenRole = new Cell<Role>();

		/// <summary>
		/// Frame currently selected, shared statically. OnRoleChanged binds to it, and
		/// SelectCharacter and InitScreen write it.
		/// </summary>
		public static readonly Cell<UICharacterSelection_CharacterFrame> characterSelected = new Cell<UICharacterSelection_CharacterFrame>();

		/// <summary>
		/// Bounds for the admin offline bot level buttons: incrementing past 9 wraps back to 1.
		/// </summary>
		private const int maxBotLevel = 9;

		private const int minBotLevel = 1;

		[Header(" == Переменные для экрана инвентаря == ", order = 1)]
		public GameObject objItemFrameElement;

		[Header(" == Префабы == ", order = 1)]
		public GameObject objPrefabItemElement;

		public Color SkillItemCounterColor;

		public Color ItemCounterColor;

		public Color ActiveBtn;

		public Color DisactiveBtn;
		[Header("Координаты персонажей")]
		public List<PositionImage> imagesData;

		/// <summary>
		/// Static list filled once by InitFramesElements. Index 0 is the template widget itself and
		/// the rest are its clones, in left-to-right order.
		/// </summary>
		private static List<UICharacterSelection_CharacterFrame> listOfCharFrames = new List<UICharacterSelection_CharacterFrame>();

		private ICharacter _character;

		private bool isAwaked;

		/// <summary>
		/// Disposed only in OnDestroy. The three collectors below are each disposed and refilled
		/// whenever their level of the selection chain changes.
		/// </summary>
		private ConnectionCollector _connections = new ConnectionCollector();

		private ConnectionCollector _concreteRoleConnections = new ConnectionCollector();

		private ConnectionCollector _selectedCharacterFrameConnections = new ConnectionCollector();

		private ConnectionCollector _characterConnections = new ConnectionCollector();

		public List<ParticleSystem> particleSystems = new List<ParticleSystem>();

		[Serializable]
		public class PositionImage
		{
			public int id;
			public Vector2 position = new Vector2(497, 0);
			public float fillAmount = 1;

			public PositionImage(int _id, Vector2 pos, float fill)
			{
				id = _id;
				position = pos;
				fillAmount = fill;
			}
		}

		/// <summary>
		/// Cell handed to the standby popup. The admin buttons set it to false before opening the
		/// popup and set it to true later.
		/// </summary>
		private Cell<bool> closeStandbyScreen = new Cell<bool>();

		private bool isItemsInited;

		public static UICharacterSelection instance
		{
			get
			{
				// Resolved from the panel pool on each access rather than kept as a field, so the
				// static helpers below depend on the pool holding this panel.
				return StateMachine.PanelPool.Get<UICharacterSelection>();
			}
		}

		public static ICell<Role> CurrentRole
		{
			get
			{
				return ChosenRole;
			}
		}

		public static Vector3 GetRelativeLocalPosition(Transform item)
		{
			// Expresses the item's position in the screen root's local space, so distances between
			// items under different parents can be compared.
			return GalvaroComonTool.GetRelativeLocalPosition(item, instance.transform);
		}

		public static bool ChecknearDistance(Transform item_1, Transform item_2)
		{
			float dist = Vector3.Distance(GetRelativeLocalPosition(item_1), GetRelativeLocalPosition(item_2));
			return Vector3.Distance(GetRelativeLocalPosition(item_1), GetRelativeLocalPosition(item_2)) <= nearDistance;
		}
		public Shader shaderColored
		{
			get
			{
				return ShadersCollection.inst.shaderColored;
			}
		}

		public Shader shaderGray
		{
			get
			{
				return ShadersCollection.inst.shaderGray;
			}
		}

		/// <summary>
		/// The isAwaked guard lets InitScreen call Awake itself without building the frames and
		/// button handlers twice when Unity also calls it.
		/// </summary>
		private void Awake()
		{
			if (isAwaked)
			{
				return;
			}
			isAwaked = true;
			InitFramesElements();
			InitButtons();
		}

		private void OnRoleChanged(Role role)
		{
			// Drops the previous role's subscription to characterSelected before binding a new
			// one, so frame changes reach only one handler.
			_concreteRoleConnections.Dispose();

			UICharacterSelection_InventoryElement.SelectElement(null);

			// Adding (-x + 500) to the position sets x to exactly 500 while keeping y and z. For
			// example, x = 460 becomes 460 + 40 = 500. Maniacs sit at 500 and survivors at 460,
			// and imagesData may override either in OnCharacterChanged.
			if (ChosenRole.value == Role.Maniac)
			{
				sprCharacter.transform.localPosition += Vector3.right * (-sprCharacter.transform.localPosition.x + 500);
			}
			else
			{
				sprCharacter.transform.localPosition += Vector3.right * (-sprCharacter.transform.localPosition.x + 460);
			}

			characterSelected.Bind(OnSelectedCharacterFrameChanged).AddTo(_concreteRoleConnections);

			// The profile's stored choice for this role. When it is null, no frame is selected
			// here.
			var character = (role == Role.Maniac) ? Profile.Inst.value.Characters.SelectedManiac.value:
				Profile.Inst.value.Characters.SelectedSurvivor.value;
			if (character != null)
			{
				SelectCharacter(character.Id);
			}
		}

		private void OnSelectedCharacterFrameChanged(UICharacterSelection_CharacterFrame charFrame)
		{
			// Ends the binding to the previous frame's Character cell. A null frame leaves nothing
			// bound.
			_selectedCharacterFrameConnections.Dispose();

			if (charFrame == null)
			{
				return;
			}
			charFrame.Character.Bind(OnCharacterChanged).AddTo(_selectedCharacterFrameConnections);
		}

		private void Update()
		{
		    if (Input.GetKeyUp(KeyCode.A)) // анимация первичного анлока перса
			{
				foreach (var particleSystem in particleSystems)
				{
					particleSystem.gameObject.SetActiveSafe(true);
					particleSystem.Play();
				}
				sprCharacter.GetComponent<TweenScale>().PlayFormStart();
				sprCharacter.GetComponent<TweenColor>().PlayFormStart();
			}
		}

		private void OnCharacterChanged(ICharacter character)
		{
			// Removes every subscription made for the previous character before the new one's
			// buttons and labels are wired.
			_characterConnections.Dispose();

			UICharacterSelection_ItemAnchor.SelectElement(null);

			// A frame with no character blanks the title and portrait. _character keeps its
			// previous value.
			if (character == null)
			{
				this.labelTitleText.text = string.Empty;
				this.sprCharacter.sprite2D = null;
				return;
			}
			_character = character;
			this.ratingSurvivor.gameObject.SetActiveSafe(character.Role == Role.Survivor);
			this.ratingManiac.gameObject.SetActiveSafe(character.Role == Role.Maniac);
			if (!character.Unlocked.value)
				UICharacterSelection_CategorySwitcher.instance.SetStateForLockCharacter();

			// Handlers are cleared before one is added, so repeated selections don't stack several
			// unlock actions on the button.
			btnUnlockCharacter.onClick.Clear();
			btnUnlockCharacter.onClick.Add(new EventDelegate(() =>
			{
				if (!character.Unlocked.value)
				{
					// The level requirement is checked before fragments. For example, with
					// unlockLevel 5 and player level 3, the level tooltip shows even if the player
					// has enough fragments.
					if (Profile.Inst.value.Level.value < character.Config.unlockLevel)
					{
						AudioManager.Play("menu_blocked");
						var localText = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_Tooltip_LevelRequired");
						var digit = character.Config.unlockLevel;
						localText = string.Format(localText, digit);
						TooltipManager.instance.SetSpeachText(btnUnlockCharacter.gameObject, localText);
					}
					else if (Profile.Inst.value.Fragments.value >= character.Config.fragments)
					{
						AudioManager.Play("menu_click");
						// The second argument is false here and true in the gold purchase path
						// below. The particles play right after the request is sent.
						RestClient.Inst.CallUnlockCharacter(character.Id, false);

						foreach (var particleSystem in particleSystems)
						{
							particleSystem.gameObject.SetActiveSafe(true);
							particleSystem.Play();
						}
					} else
					{
						AudioManager.Play("menu_blocked");
						var localText = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_Tooltip_StampRequired");
						TooltipManager.instance.SetSpeachText(btnUnlockCharacter.gameObject, localText);
					}
				}
			}));

			// Read once per character change. The visibility callback below uses this snapshot,
			// not the live cell.
			var canUnlockForGold = Profile.Inst.value.CanUnlockForGold.value;
			if (canUnlockForGold)
			{
				btnUnlockForGold.onClick.Clear();
				btnUnlockForGold.onClick.Add(new EventDelegate(() =>
				{
					if (!character.Unlocked.value)
					{
						// The price comes from the GFD_gold common property. The unlock request
						// and particles run only inside the callback passed to PurchaseForGold.
						PurchaseController.Inst.PurchaseForGold(Config.Inst.GetCommonProp(CommonProp.GFD_gold),
							() =>
							{
								AudioManager.Play("menu_click");
								RestClient.Inst.CallUnlockCharacter(character.Id, true);

								foreach (var particleSystem in particleSystems)
								{
									particleSystem.gameObject.SetActiveSafe(true);
									particleSystem.Play();
								}
							});
					}
				}));
			}

			var btnLabels = btnUnlockCharacter.GetComponent<UIUniversalButton>();
			// The callback restyles both unlock buttons whenever Available or Unlocked changes,
			// and its return value is ignored by the empty Bind. The subscription goes into
			// _characterConnections, so it ends when another character is shown.
			character.Available.Merge(character.Unlocked, (available, unlocked) =>
			{
				// The gold button appears only when the character is locked, gold unlocking is
				// allowed, its config is marked ready and it is not available.
				btnUnlockForGold.gameObject.SetActiveSafe(!unlocked && canUnlockForGold
					&& character.Config.ready && !available);
				// isActiveAndEnabled is also false when a parent object is hidden, and then the
				// price label is not refreshed.
				if (btnUnlockForGold.isActiveAndEnabled)
				{
					var builder = "" + Config.Inst.GetCommonProp(CommonProp.GFD_gold);
					var btnBuy = btnUnlockForGold.GetComponent<UIUniversalButton>();
					btnBuy.SetContent("Test_BuyNow", builder);
				}

				var localText = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_LevelRequired");
				localText = string.Format(localText, character.Config.unlockLevel);
				// Availability picks the sprite and the label. When available, the button shows
				// the fragment cost; otherwise it shows the formatted level requirement.
				btnUnlockCharacter.normalSprite2D = available ? activeBnt : disactiveBnt;
				if (available)
				{
					btnLabels.SetContent("CharacterSelection_OpenPlayer", "" + character.Config.fragments);
				}
				else
				{
					btnLabels.SetContent(localText);
				}
				return true;
			}).Bind(val => { }).AddTo(_characterConnections);


			var loc = UII2Localize.Inst.GetLocalization("CharacterSelection_Char");
			LockLabel.text = string.Format(loc, _character.Config.unlockLevel);
			// Keeps the start button, unlock button, title and ratings in step with the unlock
			// state. The locked branch returns early.
			character.Unlocked.Bind(value =>
			{
				if (!value)
				{
					btnStartGame.defaultColor = Color.gray;
					btnStartGame.transform.GetChild(0).GetComponent<UILabel>().color = DisactiveBtn;
					this.btnUnlockCharacter.gameObject.SetActiveSafe(true);
					this.labelTitleText.gameObject.SetActiveSafe(false);
					this.ratingSurvivor.HideAll();
					this.ratingManiac.HideAll();
					// When gold unlocking is allowed but the player's level is below unlockLevel,
					// the fragment button is hidden.
					if (Profile.Inst.value.CanUnlockForGold.value && Profile.Inst.value.Level.value < character.Config.unlockLevel)
					{
						btnUnlockCharacter.gameObject.SetActiveSafe(false);
					}
					return;
				}

				btnStartGame.defaultColor = Color.white;
				btnStartGame.transform.GetChild(0).GetComponent<UILabel>().color = ActiveBtn;
				this.btnUnlockCharacter.gameObject.SetActiveSafe(false);
				this.labelTitleText.gameObject.SetActiveSafe(true);
				this.ratingSurvivor.ShowAll();
				this.ratingManiac.ShowAll();
			}).AddTo(_characterConnections);

			// The choice is written to the profile both per role and as the overall selection.
			if (character.Role == Role.Maniac)
			{
				Profile.Inst.value.SelectManiac(character);
			}
			else
			{
				Profile.Inst.value.SelectSurvivor(character);
			}
			Profile.Inst.value.Characters.SelectCharacter(character);
			this.labelTitleText.text = CharacterDescription.GetCharShortNameToId(character.Id);
			MainResourcesCollection.GetCharacterImageHd(character.Id, this.sprCharacter);
			UICharacterSelection_CategorySwitcher.instance.PrepareText();
			// Runs last, so an imagesData entry overrides the role-based x set in OnRoleChanged.
			PositionImage item = imagesData.Find(img => img.id == character.Id);
			if (item != null)
			{
				sprCharacter.transform.localPosition = item.position;
                sprCharacter.fillAmount = item.fillAmount;
			}
 		}

		private void OnDestroy()
		{
			_connections.Dispose();
		}

		public void InitScreen()
		{
			InitScreen(ChosenRole.value);
		}

		public void InitScreen(Role role)
		{
			// Called directly so the frames exist even if Unity has not yet awakened this object.
			Awake();

			ChosenRole.value = role;

			// Owned characters of the role, sorted by id. notAddedChars keeps the configured
			// characters of the role whose id is not among them, sorted by ascending id and queued
			// to fill the remaining frames.
			var characters = Profile.Inst.value.Characters.GetAllSortedById(c => c.Role == role);
			var notAddedChars = new List<CharacterData>(Profile.Inst.value.Config.Characters.Values);
			notAddedChars.RemoveAll(data => data.role != role || characters.FirstMatch(c => c.Id == data.id) != null);
			notAddedChars.Sort((d1, d2) => d1.id - d2.id);
			var notAddedCharsSortedQueue = new Queue<CharacterData>(notAddedChars);

			// Expects a selected character for the role. If that value is null, reading Id throws.
			var selectedId = (role == Role.Maniac) ? Profile.Inst.value.Characters.SelectedManiac.value.Id:
				Profile.Inst.value.Characters.SelectedSurvivor.value.Id;

			// Example: 4 owned plus 5 unowned characters. Frames 0–3 get the owned ones and frames
			// 4–6 the three lowest unowned ids; the other two are not shown. Frames left over once
			// both are used up get null.
			for (int i = 0; i < framesCharacterCount; i++)
			{
				var charInfo = (i >= characters.Count) ? 
					((notAddedCharsSortedQueue.Count>0)? Profile.Inst.value.Characters.Get(notAddedCharsSortedQueue.Dequeue().id) : null) : characters[i];
				listOfCharFrames[i].Init(i, charInfo);
				if (charInfo != null)
				{
					listOfCharFrames[i].UpdateColorAwatar(selectedId == charInfo.Id);

					if (selectedId == charInfo.Id)
					{
						characterSelected.value = listOfCharFrames[i];
					}
				}
			}

			// Selects the frame here, then OnRoleChanged rebinds to characterSelected and selects
			// again from the profile.
			if (role == Role.Maniac)
			{
				SelectCharacter(Profile.Inst.value.Characters.SelectedManiac.value.Id);
			}
			else
			{
				SelectCharacter(Profile.Inst.value.Characters.SelectedSurvivor.value.Id);
			}
			OnRoleChanged(ChosenRole.value);

			StateMachine.State = StateMachine.GameState.CharacterSelection;

			UICharacterSelection_CategorySwitcher.instance.PrepareButtons();

			PrepareInventoryFrame();
		}

		public void SelectCharacter(int selectedTag)
		{
			// Linear search by charId. An unknown id falls back to frame 0, so some frame is
			// always selected when the list is not empty.
			for (var i = 0; i < listOfCharFrames.Count; ++i)
			{
				if (listOfCharFrames[i].charId == selectedTag)
				{
					characterSelected.value = listOfCharFrames[i];
					return;
				}
			}
			characterSelected.value = listOfCharFrames[0];
		}

		private void InitFramesElements()
		{
			// Frame 0 reuses the template widget. Each other frame is cloned under the same parent
			// and shifted right by i × width; with width 150, frame 3 sits 450 to the right of the
			// template.
			for (var i = 0; i < framesCharacterCount; ++i)
			{
				var go = wgtFrameSelection;
				if (i != 0)
				{
					go = NGUITools.AddChild(wgtFrameSelection.transform.parent.gameObject, wgtFrameSelection.gameObject).GetComponent<UIWidget>();
					go.transform.localPosition = wgtFrameSelection.transform.localPosition + Vector3.right * (i * wgtFrameSelection.width);
				}
				var c = go.GetComponent<UICharacterSelection_CharacterFrame>();
				// Called directly so each frame is ready before InitScreen calls Init on it.
				c.Awake();
				listOfCharFrames.Add(c);
			}
		}

		public static void BackButtonAction()
		{
			StateMachine.State = StateMachine.GameState.MainMenu;
		}

		private void InitButtons()
		{
			btnBack.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play("menu_click");
				BackButtonAction();
			}));

			btnStartGame.onClick.Add(new EventDelegate(() =>
			{
				// Reads _character, which is set only after a non-null character has been shown.
				if (_character.Unlocked.value)
				{
					AudioManager.Play("menu_action");

					// The per-role choice is committed as the overall selection before the lobby
					// opens.
					var character = (ChosenRole.value == Role.Maniac) ?
						Profile.Inst.value.Characters.SelectedManiac.value :
						Profile.Inst.value.Characters.SelectedSurvivor.value;
					Profile.Inst.value.Characters.SelectCharacter(character);

					UILobby.instance.InitScreen();
				}
				else
				{
					var localText = UII2Localize.Inst.GetLocalization("CharacterSelection_Tooltip_characterLock");
					TooltipManager.instance.SetSpeachText(btnStartGame.gameObject, localText, 0f,
						TooltipManager.BubbleDir.Up_HorizontalAuto, new Vector2(0f, 80f));
				}
			}));

			// Each admin button is optional and wired only when assigned. Most of them act on the
			// charId of the currently selected frame.
			if (btnAdminLevelUp != null)
			{
				btnAdminLevelUp.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminLevelUp(characterSelected.value.charId);
				}));
			}

			if (btnAdminCharReset != null)
			{
				btnAdminCharReset.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminResetLevel(characterSelected.value.charId);
				}));
			}

			if (btnAdminInventoryClear != null)
			{
				btnAdminInventoryClear.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminClearInventory();
				}));
			}

			if (btnAdminRankUp != null)
			{
				btnAdminRankUp.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminRankUp(characterSelected.value.charId);
				}));
			}

			if (btnAdminRankDown != null)
			{
				btnAdminRankDown.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminRankDown(characterSelected.value.charId);
				}));
			}

			if (btnAdminUpgradeSkill != null)
			{
				btnAdminUpgradeSkill.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminUpgradeSkill(characterSelected.value.charId);
				}));
			}

			if (btnAdminResetSkill != null)
			{
				btnAdminResetSkill.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					RestClient.Inst.CallAdminResetSkill(characterSelected.value.charId);
				}));
			}

			if (btnAdminSwitchBotLevelS != null)
			{
				btnAdminSwitchBotLevelS.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					// Prefix increment, then wrap: a level of 9 becomes 10, which is reset to 1.
					if (++Profile.Inst.value.OfflineBotLevelSurvivor > maxBotLevel)
					{
						Profile.Inst.value.OfflineBotLevelSurvivor = minBotLevel;
					}
					UpdateAdminSwitchBotLevelLabel(btnAdminSwitchBotLevelS, "Switch BotLevelS: ", false);
				}));
			}

			if (btnAdminSwitchBotLevelM != null)
			{
				btnAdminSwitchBotLevelM.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					if (++Profile.Inst.value.OfflineBotLevelManiac > maxBotLevel)
					{
						Profile.Inst.value.OfflineBotLevelManiac = minBotLevel;
					}
					UpdateAdminSwitchBotLevelLabel(btnAdminSwitchBotLevelM, "Switch BotLevelM: ", true);
					closeStandbyScreen.value = true;
					PopupManager.Instance.InitializeErrorDialog(PopupType.Error, null, null,
						null, PriorityOfPopupDialog.ErrorDialog);
				}));
			}

			if (btnAdminDynamicBotLevel != null)
			{
				btnAdminDynamicBotLevel.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play("menu_click");
					Profile.Inst.value.IsDynamicBotLevel = !Profile.Inst.value.IsDynamicBotLevel;

					UpdateAdminDynamicBotLevelLabel();

					closeStandbyScreen.value = false;
					PopupManager.Instance.InitializeStandbyScreen(PopupType.Standby, closeStandbyScreen);
				}));
			}

			// Sets the admin labels once at setup. The bindings below refresh the dynamic label
			// whenever either bot level changes.
			UpdateAdminSwitchBotLevelLabel(btnAdminSwitchBotLevelS, "Switch BotLevelS: ", false);
			UpdateAdminSwitchBotLevelLabel(btnAdminSwitchBotLevelM, "Switch BotLevelM: ", true);
			UpdateAdminDynamicBotLevelLabel();
			Profile.Inst.value.BotLevelSurvivor.Bind(val => { UpdateAdminDynamicBotLevelLabel(); });
			Profile.Inst.value.BotLevelManiac.Bind(val => { UpdateAdminDynamicBotLevelLabel(); });
		}

		private void UpdateAdminSwitchBotLevelLabel(GalvaroSimpleButton button, string title, bool isSwitchManiacButton)
		{
			// The button may be unassigned, and then no label is written.
			if (button == null) return;
			var lvl = isSwitchManiacButton ? Profile.Inst.value.OfflineBotLevelManiac : Profile.Inst.value.OfflineBotLevelSurvivor;
			button.GetComponentInChildren<UILabel>().text = title + lvl;
		}

		private void UpdateAdminDynamicBotLevelLabel()
		{
			if (btnAdminDynamicBotLevel == null) return;
			var txt = Profile.Inst.value.IsDynamicBotLevel ? "Вкл." : "Выкл";
			// Appends both current bot levels, survivor first; for example, levels 3 and 5 give ":
			// 3/5".
			txt += string.Format(": {0}/{1}", Profile.Inst.value.BotLevelSurvivor.value, Profile.Inst.value.BotLevelManiac.value);
			btnAdminDynamicBotLevel.GetComponentInChildren<UILabel>().text = txt;
		}

		public void PrepareInventoryFrame()
		{
			// The 4×4 grid is built only once per component instance.
			if (isItemsInited) return;
			isItemsInited = true;
			for (var i = 0; i < 4; ++i)
			{
				for (var j = 0; j < 4; ++j)
				{
					// Skips i = j = 0, because the existing objItemFrameElement is slot 0. The 15
					// clones get number i × 4 + j; for example, i = 2 and j = 3 gives slot 11.
					if (i + j > 0)
					{
						var go = NGUITools.AddChild(objItemFrameElement.transform.parent.gameObject, objItemFrameElement);
						go.GetComponent<UICharacterSelection_InventoryElement>().InitByNum(i * 4 + j);
					}

				}
			}
			objItemFrameElement.GetComponent<UICharacterSelection_InventoryElement>().InitByNum(0);
		}
	}
}
