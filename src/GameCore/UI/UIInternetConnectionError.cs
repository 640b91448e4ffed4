/*
 * Popup for a lost internet connection, fetched from the panel pool on each access to instance.
 * Its retry button hides the form and sets timerForm to timerHideForm. CheckVersion records the
 * server's minimum version. On the character selection, loading or settings screens, it shows a
 * standard dialog whose button goes to the market when that version is newer than the client's.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using Net;
using Galvaro.Tools;
using UnityEngine;


namespace GameCore.UI {
    public class UIInternetConnectionError : MonoBehaviour, IUIPopUpWindow {
        public GameObject objBackground;
        public GameObject objForm;
        public GalvaroSimpleButton btnRetry;

        const float timerHideForm = 2.0f;
        float timerForm = 5f;

        /// <summary>
        /// The last minimum version passed to CheckVersion, or -1 until one arrives.
        /// </summary>
        int lastVersion = -1;
        int errorCounter = 0;
        public static UIInternetConnectionError instance {
            get { return StateMachine.PanelPool.GetPopup<UIInternetConnectionError>(); }
        }

        public void Show() 
        {
            gameObject.SetActiveSafe(true);
        }

        void Awake()
        {
            EventDelegate.Add(btnRetry.onClick, () =>
            {
                gameObject.SetActiveSafe(false);
                timerForm = timerHideForm;
                AudioManager.Play("menu_click");
            });
        }

        void CheckVersion(int minVersion)
        {
            lastVersion = minVersion;

            if (StateMachine.State == StateMachine.GameState.CharacterSelection
                || StateMachine.State == StateMachine.GameState.Loading
                || StateMachine.State == StateMachine.GameState.Settings)
                if (minVersion > RestClient.Inst.version)
                {
                    var title = UII2Localize.Inst.GetLocalization("StateMachine_NewVersion_Header");
                    var text = UII2Localize.Inst.GetLocalization("StateMachine_NewVersion_Body");
                    var goToMarketBtn = UII2Localize.Inst.GetLocalization("StateMachine_NewVersion_Button");
                    UIDialogs_Standart.inst.InitDialog(title, text, goToMarketBtn,
                        () => NetSystem.GoToMarket(false));
  
                    // Set after InitDialog, which resets it to true. Pressing the button therefore
                    // leaves the dialog open, and dismissing it through isActiveted quits the
                    // application.
                    UIDialogs_Standart.isDeactivateOnPress = false;
                }
        }
        
    }
}
