/*
 * Drives one slot in the character selection grid, showing a character's name, level and avatar,
 * and dimming or highlighting the slot by selection and unlock state. Init stores the slot number
 * and character, then calls Awake, which sets up the bindings once, and only after a non-negative
 * slot number exists. Binding Character runs OnCharacterChanged, which ties the character's
 * Unlocked cell to OnCharacterUnlocked through a second collector that is emptied on every
 * character change. Pressing the frame publishes it through
 * UICharacterSelection.characterSelected, and every bound frame then recolors itself as active or
 * inactive.
 */
using GameCore.Common.AudioSystem;
using GameCore.Data;
using I2.Loc;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_CharacterFrame : MonoBehaviour
    {
        public GameObject mainFrame;

        public GameObject mainFrameOverlay;

        public UILabel labelLevel;

        public UILabel labelName;

        public UI2DSprite sprAvatar;

        public GameObject objNameBackgroud;

        private bool _isActive;

        private bool _wasAwaken;

        private readonly ConnectionCollector _connections = new ConnectionCollector();

        /// <summary>
        /// Holds only the bindings that belong to the current character (Unlocked and Level), so
        /// they can be dropped when the character changes without touching the frame's own bindings
        /// in _connections.
        /// </summary>
        private ConnectionCollector _concreteCharConnecitons = new ConnectionCollector();

        public readonly Cell<ICharacter> Character = new Cell<ICharacter>();

        /// <summary>
        /// Stays -1 until Init runs. Awake returns early while it is negative, so Unity's automatic
        /// Awake call before Init sets up nothing.
        /// </summary>
        private int _num = -1;

        public int charId
        {
            get
            {
                // An empty slot yields -1. Callers test charId > 0, so an id of 0 is treated as no
                // character as well.
                if (Character.value == null)
                {
                    return -1;
                }
                return Character.value.Id;
            }
        }

        public void Init(int num, ICharacter character)
        {
            // This runs before Character is assigned, so it colors by the previous character. On
            // the first call Character.value is null and the gray branch of UpdateColorAwatar is
            // taken.
            UpdateColorAwatar(_isActive);
            _num = num;
            Character.value = character;
            Awake();
        }

        private void OnCharacterChanged(ICharacter character)
        {
            // Drops the previous character's Unlocked and Level bindings so that an old character
            // can no longer write into this frame.
            _concreteCharConnecitons.Dispose();
            base.gameObject.name = "CharFrame_" + ((character != null) ? ResourceCollection.CharacterDescription.GetCharShortNameToId(character.Config.id) : "empty");
            if (character == null)
            {
                OnCharacterUnlocked(false);
            }
            else
            {
                character.Unlocked.Bind(OnCharacterUnlocked).AddTo(_concreteCharConnecitons);
            }
        }

        private void OnCharacterUnlocked(bool unlocked)
        {
            Localize component = labelName.GetComponent<Localize>();
            // The Localize component is enabled only when there is a character. For an empty slot
            // the name text is cleared directly instead.
            component.enabled = charId > 0;
            if (charId > 0)
            {
                ResourceCollection.CharacterDescription.SetTearmNameById(charId, component);
            }
            else
            {
                labelName.text = string.Empty;
            }
            if (unlocked)
            {
                ResourceCollection.MainResourcesCollection.GetCharacterAvatar(charId, sprAvatar);
                Character.value.Level.Bind((int val) => {
                    labelLevel.text = val.ToString();
                }).AddTo(_concreteCharConnecitons);
                UpdateColorAwatar(unlocked);
            }
            else
            {
                labelLevel.text = string.Empty;
                // Locked or empty slots show a default avatar chosen by slot number and by whether
                // the current role is Maniac.
                sprAvatar.sprite2D = ResourceCollection.MainResourcesCollection.GetDefaultAvatar(_num, UICharacterSelection.CurrentRole.value == Role.Maniac);
            }
        }

        public void Awake()
        {
            // The guard makes the setup run at most once, and never before Init has given a slot
            // number.
            if (_num < 0 || _wasAwaken) return;
            _wasAwaken = true;
            // Clearing first leaves OnPressAction as the only click handler, even if the button
            // already had handlers attached.
            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, OnPressAction);
            Character.Bind(OnCharacterChanged).AddTo(_connections);
            // Every frame subscribes here, so one selection makes all frames recolor. Only the
            // frame equal to the selected one gets the active look.
            UICharacterSelection.characterSelected.Bind(delegate (UICharacterSelection_CharacterFrame selected) {
                _isActive = selected == this;
                SetActivatedState(selected == this);
            }).AddTo(_connections);
        }

        private void OnPressAction()
        {
            // Selection depends only on charId > 0, not on the unlock state. Empty slots play the
            // blocked sound and show the lock tooltip above the overlay.
            if (charId > 0)
            {
                AudioManager.Play("menu_click", 0f, true);
                UICharacterSelection.characterSelected.value = this;
            }
            else
            {
                AudioManager.Play("menu_blocked", 0f, true);
                string localization = UII2Localize.Inst.GetLocalization("CharacterSelection_Tooltip_LockCharacter");
                TooltipManager.instance.SetSpeachText(mainFrameOverlay, localization, 0f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 35f, false);
            }
        }

        private void SetActivatedState(bool isActive)
        {
            UpdateColorAwatar(isActive);
            UILabel uILabel = labelLevel;
            Color color2 = (!isActive) ? Color.gray : Color.white;
            labelName.color = (color2);
            uILabel.color = (color2);
            UIWidget component = mainFrameOverlay.GetComponent<UIWidget>();
            // An inactive overlay gets 0.4*white + 0.6*black = (0.4, 0.4, 0.4, 1), an opaque dark
            // gray.
            Color color = (!isActive) ? (Color.white * 0.4f + Color.black * 0.6f) : Color.white;
            component.color = (color);
        }

        private void OnDestroy()
        {
            _connections.Dispose();
            _concreteCharConnecitons.Dispose();
        }

        public void UpdateColorAwatar(bool isActive)
        {
            ICharacter value = Character.value;
            if (value != null && Config.Inst.Characters.ContainsValue(value.Config))
            {
                // A character that is both locked and above the profile's current level gets a
                // fixed dark tint, whatever the selection state.
                if (!value.Unlocked.value && value.Config.unlockLevel > Profile.Inst.value.Level.value)
                {
                    sprAvatar.color = new Color(0.25f, 0.25f, 0.25f, 1f);
                    return;
                }
                // Inactive avatars get 0.9*white + 0.1*black = (0.9, 0.9, 0.9, 1), slightly
                // dimmed.
                Color color = ((!isActive) ? (Color.white * 0.9f + Color.black * 0.1f) : Color.white);
                sprAvatar.color = color;
            }
            else
            {
                // This branch covers a null character or one whose config is not in
                // Config.Inst.Characters. Color.gray is (0.5, 0.5, 0.5, 1), so active gives
                // 0.8*0.5 + 0.2*1 = 0.6 per channel and inactive stays at 0.5.
                Color color2 = (!isActive) ? Color.gray : (Color.gray * 0.8f + Color.white * 0.2f);
                sprAvatar.color = color2;
            }
        }
    }
}
