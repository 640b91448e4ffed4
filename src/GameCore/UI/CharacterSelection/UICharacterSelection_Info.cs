/*
 * Fills the character info panel for whichever frame is currently selected. OnEnable subscribes to
 * the selected frame. Each new frame replaces the previous binding with one on that frame's
 * Character cell, so Init reruns whenever the selection or the frame's character changes. Init
 * sets the role background, the photo card, and the localized header, name and description, and
 * fills the profession only for non-maniac characters.
 */
using GameCore.Data;
using I2.Loc;
using ResourceCollection;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Info : MonoBehaviour
    {
        public UI2DSprite photoCard;

        public UILabel title;

        public UILabel name;

        public UILabel profession;

        public UILabel description;

        public UISlider scrollBar;

        public UI2DSprite background;

        [SerializeField]
        private Sprite sprSurvivor;

        [SerializeField]
        private Sprite sprManiac;

        private ICharacter character;

        private CharacterDescription.DescriptionChar charDescription;

        private ConnectionCollector _charFrameConnections = new ConnectionCollector();

        private ConnectionCollector _characterConnections = new ConnectionCollector();

        private void OnEnable()
        {
            // Bound on every enable and released on disable, so only one binding is active at a time.
            UICharacterSelection.characterSelected.Bind(OnCharacterFrameChanged).AddTo(_charFrameConnections);
        }

        private void OnDisable()
        {
            _charFrameConnections.Dispose();
            _characterConnections.Dispose();
        }

        private void OnCharacterFrameChanged(UICharacterSelection_CharacterFrame frame)
        {
            // Releases the binding to the previously selected frame first, so only the latest
            // frame can call Init.
            _characterConnections.Dispose();
            frame.Character.Bind(Init).AddTo(_characterConnections);
        }

        public void Init(ICharacter character)
        {
            this.character = character;
            bool isManiac = character.Role == Role.Maniac;
            background.sprite2D = ((!isManiac) ? sprSurvivor : sprManiac);
            MainResourcesCollection.GetCharacterPhotoCard(character.Id, photoCard);
            charDescription = CharacterDescription.Instance.GetCharInfoToId(character.Id);
            // The header format receives the raw config id, not a localized name.
            title.text = string.Format(UII2Localize.Inst.GetLocalization("CharacterSelection_Info_header"), character.Config.id);
            description.text = UII2Localize.Inst.GetLocalization(charDescription.tagDescription);
            string nameFormat = UII2Localize.Inst.GetLocalization("CharactreSelection_Info_name");
            string fullName = UII2Localize.Inst.GetLocalization(charDescription.tagFullName);
            name.text = string.Format(nameFormat, fullName);
            // Maniacs skip the profession text. The label is hidden just below, so any text left
            // over from an earlier survivor is not seen.
            if (!isManiac)
            {
                string professionFormat = UII2Localize.Inst.GetLocalization("CharactreSelection_Info_nProfession");
                string professionName = UII2Localize.Inst.GetLocalization(charDescription.tagProfession);
                profession.text = string.Format(professionFormat, professionName);
            }
            ReactiveUI.SetActiveSafe(profession, !isManiac);
            scrollBar.Set(0.01f, true);
        }
    }
}
