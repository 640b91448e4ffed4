/*
 * Shows the level-up popup for the level in its ProfileLevelUpDTO: the level number, gold and
 * silver rewards and, when the level unlocks characters or items, a scrolling list of them. Start
 * passes the DTO level to Init, which clears earlier entries, picks the Normal or Small layout
 * through PreparePopup and clones prefabUnlockFeature once per unlock. Each clone is placed below
 * the previous one by the running offset and tracked in _connectUnlock so ClearPopup can destroy
 * it. The Next button calls the next queued action and then destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using GameCore.Data;
using GameCore.Common.Game.Items;
using Galvaro.Tools;

namespace GameCore.UI.PlayerProfile
{
    public class UIProfileLevelUP : MonoBehaviour, IUIRootNode, IPopupDialogInfo
    {
        #region Верстка (переключение между большим и маленьким окном)

        private enum StateProfileLevelUp { Small, Normal } // Для состояния верстки

        [Header("Верстка (переключение между большим и маленьким окном)", order = 1)]
        [SerializeField] private UI2DSprite backStamp; // Задний фон окна
        [SerializeField] private UI2DSprite border; // Отступы по сторонам
        [SerializeField] private GameObject windows; // Общее место, где расположины объекты
        [SerializeField] private GameObject separator; // Черта, отделяющая наполнение окна от информационной части
        [SerializeField] private UIScrollView scrollView; // Скролл с иконками 
        [SerializeField] private UISlider scrollBar; // Полоска прокрутки скролла

        #endregion

        #region Текстовые поля

        [Header("Текстовые поля", order = 1)]
        [SerializeField] private UILabel header; // Информация (заголовок)
        [SerializeField] private UILabel gold; // Награда в виде золота
        [SerializeField] private UILabel silver; // Награда в виде серебра
        [SerializeField] private UIButton btnNext;
        [SerializeField] private TweenScale tweenScale;

        #endregion

        #region Префабы

        [Header("Префабы", order = 1)]
        [SerializeField] private UIProfileUnlockFeature prefabUnlockFeature;

        #endregion

        /// <summary>
        /// Running vertical distance for the next unlock entry; it grows by each entry's sizeX and
        /// is reset to 0 after the list is built.
        /// </summary>
        private float offset;
        /// <summary>
        /// Clones made by AddCharacter and AddItem, destroyed by ClearPopup.
        /// </summary>
        private List<UIProfileUnlockFeature> _connectUnlock = new List<UIProfileUnlockFeature>();
        
        public IPopupDialog PopupDialog { private get; set; }

        public object DTO { private get; set; }

        public void Awake()
        {
            EventDelegate.Add(btnNext.onClick, () => {
                AudioManager.Play("menu_click");
                ActionQueueController.Inst.CallAction();
                PopupDialog.Destroy();
            });
        }

        private void Start()
        {
            // DTO must be a ProfileLevelUpDTO; another type throws InvalidCastException here, and
            // null throws NullReferenceException.
            Init(((ProfileLevelUpDTO)DTO).Level);
        }

        private void Init(int level)
        {
            // Removes entries from an earlier Init, so unlocks do not pile up if Init runs again.
            ClearPopup();

            AudioManager.Play("menu_new_level", .2f);
            gameObject.SetActiveSafe(true);

            GalvaroTweensAnimator.PlayFormStart(tweenScale);

            ProfileLevelUpReward data = Config.Inst.GetRewardForProfileLevelUp(level);
            bool isUnlockPrizes = data.OpenedCharacters.Count > 0 || data.OpenedItems.Count > 0; // Разблокировано ли что либо

            // Попап нужно расширить
            if (isUnlockPrizes) 
            {
                PreparePopup(StateProfileLevelUp.Normal);
                // The template is switched on after PreparePopup, which deactivates it, so the
                // clones made below start active; it is switched off again once they exist.
                prefabUnlockFeature.gameObject.SetActiveSafe(true);

                for (int i = 0; i < data.OpenedCharacters.Count; i++) 
                {
                    // Unlock ids index Config.Inst.Characters and Config.Inst.Items; characters
                    // are listed before items.
                    AddCharacter(Config.Inst.Characters[data.OpenedCharacters[i]]);
                }
                for (int i = 0; i < data.OpenedItems.Count; i++) 
                {
                    AddItem(Config.Inst.Items[data.OpenedItems[i]]);
                }

                prefabUnlockFeature.gameObject.SetActiveSafe(false);
                offset = 0;
            }
            // Попап нужно сделать компактнее
            else 
            {
                PreparePopup(StateProfileLevelUp.Small);
            }

            // Adding string.Empty turns the numbers into text, e.g. level 7 becomes "7".
            header.text = level + string.Empty;
            gold.text = data.CurrencyReward.gold + string.Empty;
            silver.text = data.CurrencyReward.silver + string.Empty;

            UIUniversalButton btnLabel = btnNext.GetComponent<UIUniversalButton>();
            btnLabel.SetContent("LevelUp_Button_next");

        }

        private void AddCharacter(CharacterData character) 
        {
            // Clones the template as a child of the scroll view, so the entry scrolls with it.
            GameObject newProfileUnlock = NGUITools.AddChild(scrollView.gameObject, prefabUnlockFeature.gameObject);
            UIProfileUnlockFeature profileUnlock = newProfileUnlock.GetComponent<UIProfileUnlockFeature>();

            // Перемещаем позицию вниз
            newProfileUnlock.gameObject.transform.localPosition += Vector3.down * offset;       

            profileUnlock.Init(character);
            _connectUnlock.Add(profileUnlock);

            // offset grows after Init, so the step uses the sizeX this entry computed; e.g.
            // entries with sizeX 395 and 250 put the third one 645 units below the first.
            offset += profileUnlock.sizeX;
        }

        private void AddItem(ItemData item) 
        {
            GameObject newProfileUnlock = NGUITools.AddChild(scrollView.gameObject, prefabUnlockFeature.gameObject);
            UIProfileUnlockFeature profileUnlock = newProfileUnlock.GetComponent<UIProfileUnlockFeature>();

            // Перемещаем позицию вниз
            newProfileUnlock.gameObject.transform.localPosition += Vector3.down * offset;
            offset += profileUnlock.sizeX;

            profileUnlock.Init(item);
            _connectUnlock.Add(profileUnlock);
        }

        /// <summary>
        /// Sets window position, background fill, border height, separator and scroll bar for the
        /// chosen layout; the Small layout shifts the window 70 units down and shortens the border
        /// from 600 to 430.
        /// </summary>
        private void PreparePopup(StateProfileLevelUp state) 
        {
            switch (state) 
            {
                // Нормальное состояние - показываем награды с соответствующими размерами
                case StateProfileLevelUp.Normal:
                    {
                        windows.transform.localPosition = new Vector3(0, 0, 0);
                        backStamp.fillAmount = 1f;
                        border.height = 600;
                        separator.SetActiveSafe(true);
                        scrollBar.enabled = true;
                        // Start is called directly so the slider is set up before Set(0f) moves it
                        // and the thumb is placed at y 225.
                        scrollBar.Start();
                        scrollBar.Set(0f);

                        scrollBar.thumb.transform.localPosition = new Vector3(0, 225, 0);
                        break;
                    }
                // Маленькое - не показываем награды
                case StateProfileLevelUp.Small:
                    {
                        windows.transform.localPosition = new Vector3(0, -70, 0);
                        backStamp.fillAmount = 0.725f;
                        border.height = 430;
                        separator.SetActiveSafe(false);
                        scrollBar.Set(0.3f);
                        scrollBar.UpdateAsObservable();
                        break;
                    }
            }
            // Both layouts leave the template inactive, so only its clones are visible.
            prefabUnlockFeature.gameObject.SetActiveSafe(false);
        }

        private void ClearPopup() 
        {
            // Nothing to destroy on the first Init.
            if (_connectUnlock.Count == 0) return;
            foreach (UIProfileUnlockFeature profileUnlock in _connectUnlock)
            {
                Destroy(profileUnlock.gameObject);
            }
            _connectUnlock.Clear();
        }
    }
}
