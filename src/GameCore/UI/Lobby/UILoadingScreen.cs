/*
 * Loading-screen panel fetched from the panel pool. Prepare takes a map index and applies that
 * map's background, title and colours from MapDatas. It always shows a random localized hint,
 * whose term is taken from the cached list of terms containing "LoadingScreen_hint_". Show and
 * Hide only toggle the object.
 */
using System.Linq;

using GameCore.Common;
using GameCore.Tools;
using GameCore.UI.Common;
using I2.Loc;
using UnityEngine;

namespace GameCore.UI.Lobby
{
    public class UILoadingScreen : MonoBehaviour, IUIRootNode
    {
        /// <summary>
        /// Filled on the first read of Hints and kept for later calls.
        /// </summary>
        private static string[] _hints;

        public UILabel labelLevelname;
        public UILabel labelDescription;
        public UILabel labelLoading;

        public UI2DSprite sprBackLocation;
        public UI2DSprite sprLoadingCircle;
        public UI2DSprite sprTitleBg;

        public Sprite[] sprLocations;
        public string[] nameLocations;
        public LoadSceneData[] MapDatas;

        public static string[] Hints
        {
            get
            {
                // Scans the localization terms only once, on the first call.
                return _hints ?? (_hints = LocalizationManager.GetTermsList().FindAll(str => str.Contains("LoadingScreen_hint_")).ToArray());
            }
        }

        /// <summary>
        /// Picks a random hint term and returns its localized text.
        /// </summary>
        public static string GetRandomHints()
        {
            return UII2Localize.Inst.GetLocalization(Hints.Random());
        }

        public static UILoadingScreen instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UILoadingScreen>();
            }
        }

        public void Prepare(int map)
        {
            // An index past the end of MapDatas leaves the visuals as they were, but the hint
            // below is still replaced.
            if (MapDatas.Length > map)
            {
                LoadSceneData data = MapDatas[map];
                sprBackLocation.sprite2D = data.sprLocation;

                // The "[b]" prefix is NGUI bold markup added before the localized map name.
                labelLevelname.text = "[b]" + UII2Localize.Inst.GetLocalization(data.tagNameLocation);
                labelLevelname.color = data.colorText;
                labelLoading.color = data.colorText;

                sprLoadingCircle.color = data.colorLoadCircle;
                sprTitleBg.color = data.colorTitle;
            }
            labelDescription.text = GetRandomHints();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One map's loading visuals: background sprite, localization term for its name, and colours
    /// for the loading circle, the text and the title background.
    /// </summary>
    [System.Serializable]
    public class LoadSceneData
    {
        public string name;
        public Sprite sprLocation;
        public string tagNameLocation;
        public Color colorLoadCircle, colorText, colorTitle;

        public LoadSceneData(string name, Sprite sprLocation, string tagNameLocation, Color colorLoadCircle, Color colorText, Color colorTitle)
        {
            this.name = name;
            this.sprLocation = sprLocation;
            this.tagNameLocation = tagNameLocation;
            this.colorLoadCircle = colorLoadCircle;
            this.colorText = colorText;
            this.colorTitle = colorTitle;
        }
    }

}
