/*
 * Keeps a shared, size-capped list of tagged debug log entries and shows them in a scrollable
 * panel. Any code can call the static Log to append an entry. Log can also echo the entry to the
 * on-screen debug output, but only when the persisted display setting is on. The panel's tag
 * buttons each call Init, which rebuilds the label text from the shared list, filtered by that
 * tag, and then shows the panel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameCore.Common;
using GameCore.UI.Common;
using Galvaro.Tools;

namespace GameCore.UI
{
    public class UILogList: MonoBehaviour, IUIRootNode
    {
        /// <summary>
        /// The value property formats an entry as "[tag] - text", so tag Purchase with text "buy"
        /// gives "[Purchase] - buy".
        /// </summary>
        public class LogClass
        {
            public string text = null;
            public DateTime time;
            public Tag tag = Tag.None;

            /// <summary>
            /// An entry made with this constructor keeps the default tag None.
            /// </summary>
            public LogClass(string txt)
            {
                this.text = txt;
            }

            public LogClass(string txt, Tag newTag)
            {
                this.text = txt;
                this.tag = newTag;
            }

            public string value
            {
                get
                {
                    return "[" + tag + "] - " + text;
                }
            }
        }

        /// <summary>
        /// All acts as a filter in Init that matches every entry, so an entry stored with tag All
        /// appears only under that filter.
        /// </summary>
        public enum Tag
        {
            All,
            None,
            Purchase, // запросы на оплату для отладки
            Request //остальные запросы
        }
        //лист для всех запросов
        static public List<LogClass> listOfLogs = new List<LogClass>();

        public UILabel labelForLogs = null;
        public UIScrollView scroll = null;
        public GalvaroSimpleButton btnBack = null;
        public GalvaroSimpleButton btnTagAll = null;
        public GalvaroSimpleButton btnTagNone = null;
        public GalvaroSimpleButton btnTagPurchase = null;
        public GalvaroSimpleButton btnTagRequests = null;


        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0, so the setting survives restarts.
        /// </summary>
        public static bool isShowLogsOnDisplay
        {
            get { return PlayerPrefs.GetInt("isShowLogsOnDisplay", 0) == 1; }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetInt("isShowLogsOnDisplay", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("isShowLogsOnDisplay", 0);
                }
            }
        }
        //только для отладки
        public static void Log(string textValue, Tag tag, bool isShow = false)
        {
            LogClass logValue = new LogClass(textValue, tag);

            // Echoing needs both the isShow argument and the saved setting; the entry is stored in
            // listOfLogs either way.
            if (isShow)
            {
                if (isShowLogsOnDisplay)
                {
                    NGUIDebug.Log(logValue.value);
                }
            }
            // Drops the oldest entry once the list exceeds 2000, keeping it at about 2001 entries.
            if (listOfLogs.Count > 2000)
            {
                listOfLogs.RemoveAt(0);
            }
            listOfLogs.Add(logValue);
        }

        public static UILogList instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UILogList>();
            }
        }

        private void Awake()
        {
            // The back button only hides the panel, so stored entries survive, and each tag button
            // rebuilds the whole text for its tag.
            EventDelegate.Add(btnBack.onClick, () => gameObject.SetActiveSafe(false));
            EventDelegate.Add(btnTagAll.onClick, () => Init(Tag.All));
            EventDelegate.Add(btnTagNone.onClick, () => Init(Tag.None));
            EventDelegate.Add(btnTagPurchase.onClick, () => Init(Tag.Purchase));
            EventDelegate.Add(btnTagRequests.onClick, () => Init(Tag.Request));
        }

        /// <summary>
        /// Lists newest entries first, each labelled with its index in listOfLogs; stops after 251
        /// matches.
        /// </summary>
        public void Init(Tag tagValue)
        {
            string fullString = string.Empty;
            int quantity = 0;
            for (int i = listOfLogs.Count - 1; i >= 0 ; i--)
            {
                LogClass logValue = listOfLogs[i];
                // All matches every entry; None matches only entries tagged None.
                if (tagValue == Tag.All || logValue.tag == tagValue)
                {
                    quantity++;
                    // The index is the entry's current position in listOfLogs, which shifts down
                    // after old entries are dropped.
                    fullString += "[_" + i + "_] " + logValue.value + "\n\n";
                    if (quantity > 250)
                    {
                        break;
                    }
                }
            }

            // Updating the label before resetting the scroll view lets the scroll position work
            // from the new text size.
            labelForLogs.text = fullString;
            labelForLogs.UpdateNGUIText();
            scroll.ResetPosition();

            // Init also shows the panel, so calling it both fills and opens the list.
            gameObject.SetActiveSafe(true);
        }
    }
}
