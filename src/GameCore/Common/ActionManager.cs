using I2.Loc;
using UnityEngine;

namespace GameCore.Common
{
    /// <summary>
    /// Scene object of the main scene that holds the build's switches (release build, payments,
    /// ads), the chosen language, and runs coroutines for classes that are no MonoBehaviour.
    /// </summary>
    public class ActionManager : MonoBehaviour
    {
        private const string LanguageKey = "Language";

        /// <summary>
        /// What the match view is told by the multiplayer layer.
        /// </summary>
        public enum GameAction
        {
            Start,
            Update,
            End,
            Quit
        }

        private static ActionManager _instance;

        /// <summary>
        /// Set when the object wakes, or found in the scene by whoever asks first.
        /// </summary>
        public static ActionManager Instance
        {
            get { return _instance ?? (_instance = FindObjectOfType<ActionManager>()); }
        }

        /// <summary>
        /// A release build hides the test and admin tools.
        /// </summary>
        public bool isReleaseVersion;

        /// <summary>
        /// Off, a test build's purchases skip the store.
        /// </summary>
        public bool PaymentsOn = true;

        public bool ADSEnabled = true;

        /// <summary>
        /// Code of the interface language; a language set here is kept for the next start.
        /// </summary>
        public static string Language
        {
            get { return LocalizationManager.CurrentLanguageCode; }
            set
            {
                LocalizationManager.CurrentLanguageCode = value;
                PlayerPrefs.SetString(LanguageKey, LocalizationManager.CurrentLanguageCode);
            }
        }

        void Awake()
        {
            _instance = this;
            if (PlayerPrefs.HasKey(LanguageKey))
                LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString(LanguageKey);
        }
    }
}
