/*
 * Shows a level-up popup for one character and animates it in. Start casts the DTO to LevelUpDTO
 * and passes its character id and level to Init. Init plays a sound, starts the staged tweens and
 * schedules the end of the value effect, then builds the attribute cells and finally fills the
 * portrait and level label. The character's role picks which of the two interface sets is shown
 * and which attribute list comes from config. The close button and OnDestroy each call
 * ActionQueueController.Inst.CallAction. The static InitTween is also used by UILevelUp_Character.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;
using I2.Loc;

namespace GameCore.UI.LevelUp
{
    public class UILevelUp : MonoBehaviour, IUIPopUpWindow, IPopupDialogInfo
    {
        /// <summary>
        /// Per-character portrait layouts, looked up by id in SetOtherValue; a character with no
        /// entry keeps the portrait's current fill, position and flip.
        /// </summary>
        public List<PositionImage> imagesData;

        public LevelUpInitTweens maniacInterface;
        public LevelUpInitTweens survivorInterface;

        public GameObject maniacStaticInterface;
        public GameObject survivorStaticInterface;

        /// <summary>
        /// Used by InitTween: a stage-2 tween with no extra delay waits 0.4 * 2 = 0.8 s, then runs
        /// for 0.45 s.
        /// </summary>
        public const float tweensDuration = 0.45f; 
        public const float tweensDelay = 0.4f;
        public GameObject pref;

        /// <summary>
        /// Cell i is placed at x = 329, y = 52 - 67 * i, so the third cell (i = 2) sits at y = -82.
        /// </summary>
        public const float firstPositionX = 329f;
        public const float firstPositionY = 52f;
        public const float step = 67f;
        public GameObject cellContainer;
        public UILabel lableStamp;

        /// <summary>
        /// Serializable so entries of imagesData can be edited as plain data.
        /// </summary>
        [Serializable]
        public class PositionImage
        {
            public int id;
            public Vector2 position;
            public float fillAmount;
            public bool isFlip;

            public PositionImage(int _id, Vector2 pos, float fill, bool _isFlip)
            {
                id = _id;
                position = pos;
                fillAmount = fill;
                isFlip = _isFlip;
            }
        }

        /// <summary>
        /// Cells spawned so far; later Init calls reuse them by index and only add more when an
        /// attribute list is longer.
        /// </summary>
        List<UICharacterSelection_Parametr_Cell> listCells = new List<UICharacterSelection_Parametr_Cell>();

        /// <summary>
        /// Set in InitParametrsCells; SetOtherValue loads it itself only when it is still null.
        /// </summary>
        ICharacter character;

        public UI2DSprite photoCard;
        public UILabel labelLevel;
        public TweenScale popupTS, buttonTS, valueTS;

        public TweenAlpha leftAnchor, rightAnchor;
        public TweenAlpha survivourLight;

        public UIButton btnClose;

        #region IPopupDialogInfo

        public IPopupDialog PopupDialog { private get; set; }

        /// <summary>
        /// Must hold a LevelUpDTO by the time Start runs, or the cast there throws.
        /// </summary>
        public object DTO { private get; set; }

        #endregion

        void Awake()
        {
            // Registered once per instance: plays the click sound, advances the action queue, then
            // has the popup dialog destroy this window.
            EventDelegate.Add(btnClose.onClick, () =>
                {
                    AudioManager.Play("menu_click");
                    ActionQueueController.Inst.CallAction();
                    PopupDialog.Destroy();
                });


        }

        void OnDestroy()
        {
            ActionQueueController.Inst.CallAction();
        }

        void Start()
        {
            Init(((LevelUpDTO)DTO).CharId, ((LevelUpDTO)DTO).Level);
        }

        /// <summary>
        /// Resets the tweener to its start, then sets the shared duration and a delay that grows
        /// with the stage, so higher stages start later.
        /// </summary>
        public static void InitTween(UITweener tw, int stage, float additionalDelay = 0)
        {
            tw.SetNull();
            tw.duration = tweensDuration;
            tw.delay = tweensDelay * stage + additionalDelay;
            tw.PlayFormStart();
        }


        /// <summary>
        /// Looks up the character, shows only the interface set for its role, then fills one cell
        /// per attribute of that role.
        /// </summary>
        void InitParametrsCells(int charId)
        {
            var i = 0;

            // Both role-specific interfaces are toggled every time, so exactly one set stays
            // visible for a survivor or a maniac.
            character = Profile.Inst.value.Characters.Get(charId);
            survivorInterface.SetActiveSafe(character.Role == Role.Survivor);
            survivorStaticInterface.SetActiveSafe(character.Role == Role.Survivor);

            maniacInterface.SetActiveSafe(character.Role == Role.Maniac);
            maniacStaticInterface.SetActiveSafe(character.Role == Role.Maniac);

            survivourLight.SetActiveSafe(character.Role == Role.Survivor);
            if (character.Role == Role.Survivor)
            {
                survivourLight.PlayFormStart();
                survivorInterface.Init();
            }
            else
            {
                maniacInterface.Init();
            }

            var paramsList = Config.Inst.GetCharacterAttributesByRole(character.Role);
            foreach (var i1 in paramsList)
            {

                // True only when index i is past the last cached cell; a new one is cloned from
                // pref under cellContainer at the row position for i.
                if (listCells.Count - 1 < i)
                {
                    GameObject go = NGUITools.AddChild(cellContainer, pref);
                    go.transform.localPosition = new Vector3(firstPositionX, firstPositionY - step * i);
                    listCells.Add(go.GetComponent<UICharacterSelection_Parametr_Cell>());
                }

                // The last argument alternates by row: true for rows 0, 2, 4 and so on.
                listCells[i].GetComponent<UICharacterSelection_Parametr_Cell>().Init(i1, character, i, (i % 2 == 0));
                i++;
            }
            // Deactivates the template object once all cells are filled.
            pref.SetActiveSafe(false);

        }


        /// <summary>
        /// Applies the per-character portrait layout, the level text and the HD character image.
        /// </summary>
        void SetOtherValue(int charId, int level)
        {
            if (character == null)
            {
                character = Profile.Inst.value.Characters.Get(charId);
            }

            var img_data = imagesData.Find(img => img.id == charId);
            if (img_data != null)
            {
                photoCard.fillAmount = img_data.fillAmount;
                photoCard.transform.localPosition = img_data.position;
                photoCard.flip = img_data.isFlip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
            }

            // Concatenation turns the level number into text.
            labelLevel.text = string.Empty + level;
            MainResourcesCollection.GetCharacterImageHd(character.Id, photoCard);
        }

        /// <summary>
        /// Order matters: InitParametrsCells sets the character field that SetOtherValue then
        /// relies on.
        /// </summary>
        void Init(int charId, int lvl)
        {

            AudioManager.Play("user_new_level", 0.2f);


            InitTween(popupTS, 1);
            InitTween(buttonTS, 2);

            lableStamp.text = Config.Inst.GetCommonProp(CommonProp.StampDescription).ToString();

            valueTS.PlayFormStart();
            leftAnchor.PlayFormStart();
            rightAnchor.PlayFormStart();

            // Called by name after the value tween's delay plus twice its duration; for example, a
            // delay of 0.5 s and a duration of 0.3 s give 1.1 s.
            Invoke("CancleEffect", valueTS.delay + valueTS.duration * 2);

            InitParametrsCells(charId);
            SetOtherValue(charId, lvl);
        }


        /// <summary>
        /// Target of the Invoke in Init; it stops the value scale tween by disabling the tweener.
        /// </summary>
        public void CancleEffect()
        {
            valueTS.enabled = false;
        }
    }
}
