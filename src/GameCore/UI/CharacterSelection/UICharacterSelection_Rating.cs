/*
 * Shows the level, league and rating stars of the character selected on the selection screen, and
 * opens level and rank help popups for that character. Like the parameters panel, it follows
 * characterSelected to the frame and the frame's Character, resetting per-frame and per-character
 * bindings on each change. Here the bindings are made in Awake and released in OnDestroy, so they
 * stay live while the object is disabled.
 */
using GameCore.Data;
using GameCore.UI.Common;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Rating : MonoBehaviour
    {
        public GameObject levelGm;
        public GameObject ratingGm;
        public UIButton levelBtn, rankBtn;
        public UILabel level, rank, rating;
        public UIRatingStars stars;
        ICharacter _character;
        ConnectionCollector _connections = new ConnectionCollector();
        ConnectionCollector _charFrameConnections = new ConnectionCollector();
        ConnectionCollector _characterConnections = new ConnectionCollector();

        void Awake()
        {
            // Both handlers pass _character at click time, so the popup gets whichever character
            // is current.
            levelBtn.onClick.Add(new EventDelegate(() =>
            {
                Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UIHelpReference>(
                    Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.HelpOfLevel, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal,
                null,
                new Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO.HelpReferenceDTO() { Character = _character });
                GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
            }));

            rankBtn.onClick.Add(new EventDelegate(() =>
            {
                Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UIHelpReference>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.HelpOfRank, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal,
null,
                new Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO.HelpReferenceDTO() { Character = _character });
                GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
            }));

            UICharacterSelection.characterSelected.Bind(OnCharacterFrameChanged).AddTo(_connections);
        }

        void OnCharacterFrameChanged(UICharacterSelection_CharacterFrame frame)
        {
            _charFrameConnections.Dispose();
            // A null frame only clears the frame binding; the labels keep showing the last
            // character.
            if (frame == null)
            {
                return;
            }
            frame.Character.Bind(OnCharacterChanged).AddTo(_charFrameConnections);
        }

        public void HideAll()
        {
            levelGm.SetActiveSafe(false);
            ratingGm.SetActiveSafe(false);
        }

        public void ShowAll()
        {
            levelGm.SetActiveSafe(true);
            ratingGm.SetActiveSafe(true);
        }

        void OnCharacterChanged(ICharacter character)
        {
            // Drops the old character's level, league and rating bindings before binding the new
            // one.
            _characterConnections.Dispose();
            _character = character;
            int nextLevelExp = 0;
            character.Level.Bind(lvl =>
            {
                level.text = string.Empty + lvl;

                nextLevelExp = Profile.Inst.value.Config.LevelExperience.ContainsKey(character.Level.value)
                               ? Profile.Inst.value.Config.LevelExperience[lvl].experience
                               : 0;
            }).AddTo(_characterConnections);

            // League is shown as plain text; rating drives the star widget.
            character.League.Bind(r => { rank.text = string.Empty + r; }).AddTo(_characterConnections);
            character.Rating.Bind(r =>
            {
                stars.UpdateStars(r);
            }).AddTo(_characterConnections);
        }

        private void OnDestroy()
        {
            _connections.Dispose();
            _charFrameConnections.Dispose();
            _characterConnections.Dispose();
        }
    }
}
