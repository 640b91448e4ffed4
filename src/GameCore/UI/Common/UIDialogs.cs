/*
 * Shows two kinds of transient messages. InitPopup spawns a "Popup" prefab child carrying the
 * text, tracks it in a static list and lets its TweenAlpha destroy it when finished.
 * AddMessageToList queues text for the single global label. Update shows queued texts one at a
 * time: it fades each in, holds it, fades it out and deactivates the label, which frees the slot
 * for the next text. ForcedFinish destroys tracked popups, hides the label, empties the queue and
 * records the time, so InitPopup ignores new popups for showTime seconds afterwards.
 */
using System.Collections.Generic;
using GameCore.UI.Prefab;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIDialogs : MonoBehaviour
    {
        public const  string defaultTextColor = "[8F8F8FFF]";
        private const float  fadeTime         = 0.25f;
        private const float  minShowTime      = 1f;   // Минимальное время до начала затухания
        private const float  showTime         = 3f;
        /// <summary>
        /// Holds the real time of the last ForcedFinish. Because it starts at 0, popups are also
        /// blocked during the first showTime seconds after startup.
        /// </summary>
        private static float timeOfClear      = 0f;

        private static UIDialogs instValue;

        /// <summary>
        /// The instance is found lazily with FindObjectOfType and cached. Unity's null comparison
        /// treats a destroyed object as null, so a destroyed instance triggers a new search.
        /// </summary>
        public static UIDialogs inst
        {
            get
            {
                if (instValue == null) instValue = FindObjectOfType<UIDialogs>();
                return instValue;
            }
        }
        private static List<GameObject> listOfPopups   = new List<GameObject>();
        public static List<string>      listOfMessages = new List<string>();
        public              UILabel        labelGlobalMessage;
        private             float          currentTimer;

        public static void InitPopup(string txt)
        {
            // For example, if ForcedFinish ran at 10.0 s real time, every call before 13.0 s
            // returns without creating anything.
            if (Time.realtimeSinceStartup - timeOfClear < showTime) return;

            var obj = NGUITools.AddChild(inst.gameObject, PrefabCollection.GetPrefab("Popup"));
            listOfPopups.Add(obj);
            obj.transform.GetChild(0).GetComponent<UILabel>().text = txt;

            var tws = obj.GetComponent<TweenAlpha>();
            // Clearing onFinished before enabling the tween keeps callbacks already stored on it
            // from running alongside the new one.
            tws.onFinished.Clear();
            tws.enabled = true;
            EventDelegate.Add(tws.onFinished, () =>
            {
                // ForcedFinish may already have cleared the list, so the object is removed only if
                // it is still tracked.
                if (listOfPopups.Contains(obj))
                    listOfPopups.Remove(obj);
                Destroy(obj);
            });
        }

        /// <summary>
        /// Duplicates are dropped only against the last queued text or, when the queue is empty,
        /// against the text currently on screen. The same text can be queued again once a different
        /// one sits between them.
        /// </summary>
        public static void AddMessageToList(string newMessage)
        {
            if (listOfMessages.Count > 0)
            {
                // есть сообщения в стеке
                if (string.Compare(listOfMessages[listOfMessages.Count - 1], newMessage) == 0)
                {
                    return;
                }
            }
            else
            {
                // если активно выводится сообщение, то может сразу отобразить, а может перезапустить таймер
                if (inst.labelGlobalMessage.gameObject.activeSelf && string.Compare(inst.labelGlobalMessage.text, newMessage) == 0)
                {
                    // Repeating the visible text restarts its full-alpha phase without fading in
                    // again. With showTime 3 and fadeTime 0.25, a timer below 2.75 is set to 0.25,
                    // where full alpha begins. A timer already past 2.75 is left alone.
                    if (inst.currentTimer < showTime - fadeTime) inst.currentTimer = fadeTime;
                    return;
                }
            }

            listOfMessages.Add(newMessage);
        }

        private void Awake()
        {
            // Hiding the label at Awake lets Update's first check find it inactive and show the
            // first queued text.
            DeactivateLabel();
        }

        private void Update()
        {
            // A new text starts only while the label is inactive, so at most one is on screen and
            // the queue is served first-in, first-out.
            if (!labelGlobalMessage.gameObject.activeSelf && listOfMessages.Count > 0)
            {
                labelGlobalMessage.text = listOfMessages[0];
                listOfMessages.RemoveAt(0);

                labelGlobalMessage.gameObject.SetActive(true);
                currentTimer = 0f;
            }
            else
            {
                if (labelGlobalMessage.gameObject.activeSelf)
                {
                    // With fadeTime 0.25 and showTime 3, the timer runs through four phases. From
                    // 0 to 0.25 the label fades in, up to 3.25 it stays at full alpha, from 3.25
                    // to 3.5 it fades out, and past 3.5 it is deactivated.
                    if (currentTimer > showTime + fadeTime * 2)
                    {
                        labelGlobalMessage.gameObject.SetActive(false);
                    }
                    else if (currentTimer < fadeTime)
                    {
                        labelGlobalMessage.alpha = currentTimer / fadeTime;
                    }
                    else if (currentTimer > showTime + fadeTime)
                    {
                        // For example, at a timer of 3.375 the alpha is 1 - (3.375 - 0.25 - 3) /
                        // 0.25 = 0.5.
                        labelGlobalMessage.alpha = 1f - (currentTimer - fadeTime - showTime) / fadeTime;
                    }
                    else
                    {
                        labelGlobalMessage.alpha = 1f;
                    }

                    currentTimer += Time.deltaTime;
                    // While more texts wait, the timer is raised to at least 3 + 0.25 - 1 = 2.25.
                    // That leaves the current text about one second of full alpha before its
                    // fade-out, so the next text appears sooner.
                    if (listOfMessages.Count > 0 && currentTimer < showTime + fadeTime - minShowTime)
                    {
                        currentTimer = showTime + fadeTime - minShowTime;   // если есть сообщения в стеке, то укорачиваем выдержку активного
                    }
                }
            }
        }

        public void DeactivateLabel()
        {
            labelGlobalMessage.GetComponent<TweenAlpha>().SetNull();
            labelGlobalMessage.gameObject.SetActive(false);
        }

        public void ForcedFinish()
        {
            timeOfClear = Time.realtimeSinceStartup;

            foreach (var popup in listOfPopups)
            {
                if (popup != null)
                    Destroy(popup);
            }

            listOfPopups.Clear();
            DeactivateLabel();
            listOfMessages.Clear();
        }
    }
}
