/*
 * Offers game settings as properties backed by PlayerPrefs, reached through an instance found
 * lazily under the /StateMachine object. Several getters also read
 * ActionManager.Instance.isReleaseVersion. In a release build, bots always read as on, offline
 * mode follows the profile's IsNewbie flag, and the astral setting reads false whatever is stored.
 * These keys carry no player prefix, and the setters do not call PlayerPrefs.Save.
 */
using GameCore.Common.Game.Items;
using GameCore.Data;
using UnityEngine;
using ResourceCollection;
using System.Text;
using GameCore.Enums;

namespace GameCore.Common
{
    public class SettingsController : MonoBehaviour
    {
        private static SettingsController instanceValue;
        public static SettingsController instance
        {
            get
            {
                // The instance is cached after the first lookup that finds it; while the field is
                // still null, the search runs again on the next access.
                if (instanceValue == null)
                {
                    instanceValue = GameObject.Find("/StateMachine").GetComponentInChildren<SettingsController>();
                }
                return instanceValue;
            }
        }
        
        public ControlType controlType
        {
            get
            {
                // Stored as 1 for Joystick and 0 for Touch. A missing key reads as 1, so Joystick
                // is the default.
                return PlayerPrefs.GetInt("ControlType_Joystick", 1) == 1 ? ControlType.Joystick : ControlType.Touch;
            }
            set
            {
                int state = 0;
                if (value == ControlType.Joystick)
                    state = 1;
                PlayerPrefs.SetInt("ControlType_Joystick", state);
            }
        }
        
        //Ветка ботов без матча
        public bool isBotsOn
        {
            get { return ActionManager.Instance.isReleaseVersion || (PlayerPrefs.GetInt("isBotsOn", 1) == 1); }
            set { PlayerPrefs.SetInt("isBotsOn", value ? 1 : 0); }
        }
        
        //Фонарик ночью
        public bool EnableFlashLight
        {
            // This one is held only in memory, unlike the other settings, so it starts as false
            // each time the component is created.
            get;
            set;
        }
        
        //оффлайн баттл
        public bool isOffline
        {
            get { return ActionManager.Instance.isReleaseVersion ? Profile.Inst.value.IsNewbie.value : (PlayerPrefs.GetInt("isOffline", 1) == 1); }
            set { PlayerPrefs.SetInt("isOffline", value ? 1 : 0); }
        }
        
        //Ветка астрала
        public bool showAstralBody
        {
            get { return PlayerPrefs.GetInt("showAstralBody", 0) == 1 && !ActionManager.Instance.isReleaseVersion; }
            set { PlayerPrefs.SetInt("showAstralBody", value ? 1 : 0); }
        }

        //Язык
        public string locale
        {
            // With no locale saved yet, the getter returns "Russian".
            get { return PlayerPrefs.GetString("locale", "Russian"); }
            set { PlayerPrefs.SetString("locale", value); }
        }
    }
}
