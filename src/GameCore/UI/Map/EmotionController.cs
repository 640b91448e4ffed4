/*
 * Drives the emotion panel: a button toggles the list of Emotion choices open and closed with
 * tweens, and an open panel closes itself after timeToClouse seconds. Each registered player's
 * emotion stream is shown as an animated emotion over that player. Players are added with
 * AddPlayer, subscribed by BindPlayers and released by Clear, which also closes the panel. The
 * instance is found lazily on the UIMap object and then reused.
 */
namespace GameCore.UI.Map
{
    using GameCore.Common.Game.Controller;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class EmotionController : MonoBehaviour
    {
        private static EmotionController inst;
        public UIButton btnOpenEmotions;
        public List<Emotion> emotionsData = new List<Emotion>();
        public float timeToClouse = 3f;
        private float timer;

        private List<MoveController> players = new List<MoveController>();

        private ConnectionCollector tails = new ConnectionCollector();

        /// <summary>
        /// Starts true with timer at 0, so the first Update calls OpenEmotion, which reverses every
        /// tween and leaves the panel closed.
        /// </summary>
        bool isOpen = true;

        public static EmotionController Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = UIMap.inst.gameObject.GetComponent<EmotionController>();
                }
                return inst;
            }
        }

        public void Reset()
        {
            btnOpenEmotions.GetComponent<BoxCollider>().enabled = true;
            btnOpenEmotions.GetComponent<UI2DSprite>().color = Color.white;
        }

        private void Awake()
        {
            foreach (Emotion ep in emotionsData)
            {
                ep.gameObject.SetActiveSafe(true);
                EventDelegate.Add(ep.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, ep.OnClick);
            }

            EventDelegate.Add(btnOpenEmotions.onClick, OpenEmotion);
        }

        private void Update()
        {
            // The countdown runs only while open, and OpenEmotion resets timer to timeToClouse, so
            // a closed panel keeps a positive timer and is not toggled here; an open panel with 3
            // seconds closes once they have passed.
            if (isOpen)
            {
                timer -= Time.deltaTime;
            }

            if (timer <= 0)
            {
                OpenEmotion();
            }


        }

        public void AddPlayer(MoveController player)
        {
            players.Add(player);
        }

        public void BindPlayers()
        {
            foreach (MoveController mc in players)
            {
                // Each listener refers to its own player, so the animation appears over the player
                // who sent the emotion; listeners stay in tails until Clear disposes them.
                MoveController currentPlayer = mc;
                mc.playerObject.emotionStream.Listen(id =>
                {
                    Emotion emotion = emotionsData.Find(em => em.emotionId == id);
                    UIMapEmotionAnimation.Instance.InitEmotion(emotion.color, emotion.str, currentPlayer.transform);
                }).AddTo(tails);
            }
        }
        public void Clear()
        {
            if (isOpen)
                OpenEmotion();
            tails.Dispose();
            players.Clear();
        }

        /// <summary>
        /// Toggles rather than opens: a closed panel plays each tween forward, an open one in
        /// reverse, and both restart the auto-close countdown.
        /// </summary>
        public void OpenEmotion()
        {
            timer = timeToClouse;
            foreach (Emotion em in emotionsData)
            {
                em.gameObject.SetActiveSafe(true);

                if (!isOpen)
                {
                    em._TS.PlayForward();
                }
                else
                {
                    em._TS.PlayReverse();
                }
            }
            isOpen = !isOpen;
        }

        public void BlockBnt()
        {
            StartCoroutine(Block(3.0f));
        }

        /// <summary>
        /// Greys out the open button and disables its collider for blockTime seconds, then restores
        /// it; Reset does the same restore at once.
        /// </summary>
        private IEnumerator Block(float blockTime)
        {
            btnOpenEmotions.GetComponent<BoxCollider>().enabled = false;
            btnOpenEmotions.GetComponent<UI2DSprite>().color = Color.gray;
            yield return new WaitForSeconds(blockTime);
            btnOpenEmotions.GetComponent<BoxCollider>().enabled = true;
            btnOpenEmotions.GetComponent<UI2DSprite>().color = Color.white;
        }

        public void SetActive(bool active)
        {
            btnOpenEmotions.gameObject.SetActiveSafe(active);
            if (active)
            {
                Reset();
            }
        }
    }
}
