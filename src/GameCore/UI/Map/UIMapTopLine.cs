/*
 * Drives the top strip of the match map. It places one status card per player under anchor, with
 * survivors in a row and the maniac at the origin, and shows the generator counter, which swaps to
 * the exits-opened message at zero. It also runs a timed state line and a queued info line. Init
 * clears everything through Reset, creates cards for every character in
 * LevelController.listOfChars, and subscribes to generatorsLeft. Every subscription goes into
 * tails, which Reset disposes. Update counts down the state line, plays info messages one at a
 * time with fades, and discards the info queue whenever the state line is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Effects;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.UI.Common;
using GameCore.UI.Prefab;

namespace GameCore.UI.Map
{
    public class UIMapTopLine : MonoBehaviour
    {
        /// <summary>
        /// One queued info message: its text, how long it shows in seconds, and the fade length
        /// used at both ends.
        /// </summary>
        public class InfoTextClass
        {
            public string text;
            public float timer;
            public float timerFade = 0.25f;

            public InfoTextClass(string txt, float tmr)
            {
                text = txt;
                timer = tmr;
            }

            /// <summary>
            /// currentTimer is the remaining time, counting down from timer to 0. With timer 3 and
            /// fade 0.25: at 2.9 remaining, 0.1 has elapsed, giving 0.4. Between 2.75 and 0.25
            /// remaining the alpha is 1. At 0.1 remaining it is 0.4, and at 0 or below it is 0.
            /// </summary>
            public float calculateAlpha(float currentTimer)
            {
                if (currentTimer <= 0)
                    return 0;
                if (currentTimer < timerFade)
                    return currentTimer / timerFade;
                float time = timer - currentTimer;
                if (time < timerFade)
                    return time / timerFade;
                return 1;
            }
        }

        /// <summary>
        /// Layout values for survivor cards in anchor-local units; the worked positions are in
        /// AddSurvivor.
        /// </summary>
        private const float divPos = 180;
        private const float divOffset = 155;
        
        public GameObject anchor;
        public UILabel generatorCounter;
        public GameObject exitsOpenedMessage;
        public UILabel labelStateLine;
        public UILabel labelInfoLine;

        /// <summary>
        /// Maps each player to its card; the state callbacks check membership first, so players
        /// cleared by Reset stop updating.
        /// </summary>
        Dictionary<MoveController, UIMapCharacterStatus> dictOfCharacters = new Dictionary<MoveController, UIMapCharacterStatus>();
        /// <summary>
        /// Collects every subscription made in this class so Reset can drop them all at once.
        /// </summary>
        ConnectionCollector tails = new ConnectionCollector();
        /// <summary>
        /// SetInfo ignores messages arriving within 0.5 s of this time.
        /// </summary>
        float timeInited;
        /// <summary>
        /// 1-based index of the next survivor card; Init sets it to 1.
        /// </summary>
        int survivor;
        /// <summary>
        /// Last generator count applied; starting at -1 means a first count of 0 or more is never
        /// skipped as a repeat.
        /// </summary>
        int _last = -1;

        /// <summary>
        /// _time is the seconds left before the state line auto-clears, and 0 means it stays.
        /// _timeInfo is the seconds left for the current info message and is decreased every frame.
        /// </summary>
        float _time, _timeInfo;
        InfoTextClass currentInfo;
        List<InfoTextClass> listOfInfo = new List<InfoTextClass>();

        /// <summary>
        /// Looked up on every access through the panel pool, from the UIMap panel.
        /// </summary>
        public static UIMapTopLine inst => PanelPool.Get<UIMap>().GetComponent<UIMapTopLine>();

        public void Init()
        {
            // Reset must come first: without it, dictOfCharacters.Add would throw for players
            // already carded, and the old subscriptions would stay live.
            Reset();
            timeInited = Time.realtimeSinceStartup;
            survivor = 1;

            LevelController.listOfChars.ForEach((player) =>
            {
                NameBubble nameBub = null;
                PlayerObject playObj = player.playerObject;

                // Name bubbles are created only when the local player is a survivor, and then only
                // for other, non-local survivors.
                if (LevelController.me.playerData.role == Role.Survivor)
                {
                    if (!(playObj as GameInstance).isLocal && playObj.playerData.role == Role.Survivor)
                    {
                        nameBub = UIMapPlayerName.Instance.InitName(playObj.playerData.username, player.transform);
                    }
                }

                AddPlayer(player, nameBub);
            });


            // The initial value goes straight to SetGeneratorsCount, so only later changes reach
            // ChangeGeneratorsCount and post repaired or broken messages.
            SetGeneratorsCount(LevelController.level.generatorsLeft.value);

            LevelController.level.generatorsLeft.ListenUpdates(ChangeGeneratorsCount).AddTo(tails);

            Minimap.UIMinimap.instance.Init(LevelController.instance.characterController.playerObject);
        }

        public void Reset()
        {
            dictOfCharacters.Clear();
            // Removes every card under anchor; Unity performs these destroys at the end of the
            // frame.
            foreach (Transform t in anchor.transform)
                Destroy(t.gameObject);
            SetStatus(string.Empty);
            // Unsubscribes everything Init and the Add methods bound, including the card
            // callbacks.
            tails.Dispose();
            Minimap.UIMinimap.instance.Reset();
        }

        /// <summary>
        /// A survivor gets a survivor card, the maniac a maniac card.
        /// </summary>
        public void AddPlayer(MoveController player, NameBubble bubble = null)
        {
            // Players whose role is neither Survivor nor Maniac get no card.
            if (player.playerData.role == Role.Survivor)
            {
                AddSurvivor(player, bubble);
                return;
            }
            else if (player.playerData.role == Role.Maniac)
            {
                AddMAniac(player);
                return;
            }
        }

        public void AddSurvivor(MoveController survivor, NameBubble bubble = null)
        {
            // The role check repeats here because AddSurvivor is public and can be called without
            // AddPlayer.
            if (survivor.playerData.role != Role.Survivor)
                return;
            GameObject survGO = NGUITools.AddChild(anchor, PrefabCollection.GetPrefab<UIMapCharacterStatus>());
            var survData = survGO.GetComponent<UIMapCharacterStatus>();
            survData.Init(survivor);
            survData.nameBubble = bubble;
            // The first card sits at divPos = 180, and later ones at 155 * index + 25: the second
            // at 335 and the third at 490, so each step is 155.
            float pos = this.survivor != 1 ? divOffset * this.survivor + 25 : divPos;
            survData.transform.localPosition = Vector3.right * pos + Vector3.up * 10;
            this.survivor++;

            // Throws if this survivor already has a card, which is why Init resets first.
            dictOfCharacters.Add(survivor, survData);

            survivor.playerObject.state.Bind(val =>
            {
                // Makes the callback a no-op once Reset has cleared the dictionary, even before
                // tails is disposed.
                if (!dictOfCharacters.ContainsKey(survivor))
                    return;
                dictOfCharacters[survivor].SwitchState(val);
            }).AddTo(tails);

            survivor.playerObject.deathProgress.Bind(val =>
            {
                if (!dictOfCharacters.ContainsKey(survivor))
                    return;
                dictOfCharacters[survivor].UpdateProgress(val);
            }).AddTo(tails);             
        }

        

        /// <summary>
        /// Unlike AddSurvivor, there is no role check; the card goes at x = 0, gets no name bubble,
        /// and does not advance the survivor index.
        /// </summary>
        public void AddMAniac(MoveController player)
        {
            GameObject manyakGO = NGUITools.AddChild(anchor, PrefabCollection.GetPrefab<UIMapCharacterStatus>());
            var survData = manyakGO.GetComponent<UIMapCharacterStatus>();
            survData.Init(player);
            survData.transform.localPosition = Vector3.up * 10;

            dictOfCharacters.Add(player, survData);

            player.playerObject.state.Bind(val => 
            { 
                if (!dictOfCharacters.ContainsKey(player))
                    return;
                // Player states are narrowed to the three maniac card states before being shown.
                dictOfCharacters[player].SwitchManiacState(convertorPlayerStateToManiacState(val)); 
            }).AddTo(tails);

            BaseEffect effect = player.playerObject.PlayerEffects.FuryEffect;

            // ORs the five effect flags into one cell that is true while any of them is active.
            ICell<bool> finalCell = effect.active
                .Merge(player.playerObject.PlayerEffects.MadnessEffect.active, (prev, next) =>
                    prev || next)
                .Merge(player.playerObject.PlayerEffects.AncientMaskEffect.active, (prev, next) =>
                    prev || next)
                .Merge(player.playerObject.PlayerEffects.BrokenHeartEffect.active, (prev, next) =>
                    prev || next)
                .Merge(player.playerObject.PlayerEffects.DrakulaCloakEffect.active, (prev, next) =>
                    prev || next);

            // This binding and the state binding above both write the same card's maniac state, so
            // whichever updates last decides what is shown.
            finalCell.Bind(val => 
            dictOfCharacters[player].SwitchManiacState(val ? ManiacState.Debuff : ManiacState.Normal))
                .AddTo(tails);
        }

        /// <summary>
        /// Maps a player state onto the three maniac card states; any state not listed counts as
        /// Normal.
        /// </summary>
        ManiacState convertorPlayerStateToManiacState(PlayerState survivorState)
        {
            switch (survivorState)
            {
                case PlayerState.Stunned: return ManiacState.Debuff;
                case PlayerState.Normal: return ManiacState.Normal;
                case PlayerState.Disconnected: return ManiacState.Disconnected;

                default: return ManiacState.Normal;
            }
        }

        public void SetGeneratorsCount(int value)
        {
            // Repeated values are ignored, so the tweens below play only on a real change.
            if (_last == value)
                return;
            _last = value;

            // While the counter's container is visible, the tweens restart and the text swap is
            // delayed 0.25 s; otherwise the swap happens at once.
            if (exitsOpenedMessage.transform.parent.gameObject.activeInHierarchy)
            {               
                // Invoke finds the method by its name string, so renaming InvokeSetGeneratorsCount
                // breaks this call at run time, not at compile time.
                Invoke("InvokeSetGeneratorsCount", 0.25f);
                Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(exitsOpenedMessage.transform.parent.GetComponent<TweenScale>());
                Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(generatorCounter.GetComponent<TweenColor>());
            }
            else
            {
                InvokeSetGeneratorsCount();
            }
        }

        void InvokeSetGeneratorsCount()
        {
            // Reads _last when it runs, so after the delay it shows the latest count. At zero or
            // below, an NGUI colour-tagged 0 is shown and the counter is swapped for the
            // exits-opened message.
            if (_last <= 0)
                generatorCounter.text = "[00FF00]0";
            else
                generatorCounter.text = _last.ToString();

            generatorCounter.transform.parent.gameObject.SetActiveSafe(_last > 0);
            exitsOpenedMessage.SetActiveSafe(_last <= 0);
        }

        public void ChangeGeneratorsCount(int value)
        {            
            // Messages are posted only once the level is initialized; the counter updates in any
            // case.
            if (LevelController.instance.inited)
            {
                // Compares against _last before SetGeneratorsCount overwrites it. For example, 3
                // to 2 posts the repaired message and sound, and 2 to 3 posts the broken one.
                // While _last is still -1, any count of 0 or more counts as an increase.
                if (value < _last)
                {
                    var txt = UII2Localize.Inst.GetLocalization("Map_message_repairedGenerate");
                    UIDialogs.AddMessageToList("[A9F688FF]" + txt);
                    AudioManager.Play("game_notification_generator_repaired");                               
                }
                else if (value > _last)
                {
                    var txt = UII2Localize.Inst.GetLocalization("Map_message_maniacBrokeGenerator");
                    UIDialogs.AddMessageToList("[F43D3DFF]" + txt);
                }
            }

            SetGeneratorsCount(value);
        }

        public void SetStatus(string text, float time = 0)
        {
            // Empty text fades the line out but keeps its old text on the label.
            if(!string.IsNullOrEmpty(text))
            {
                labelStateLine.text = text;                
                labelStateLine.GetComponent<TweenAlpha>().PlayForward();
            }
            else
            {                               
                labelStateLine.GetComponent<TweenAlpha>().PlayReverse();
            }             

            // Set even when clearing. Update only counts it down while it is above 0, so time 0
            // keeps the text until SetStatus is called again.
            _time = time;
        }

        public void SetInfo(string text, float time = 3)
        {          
            // Drops the message and hides any info being shown when the object is inactive, within
            // 0.5 s of Init, or when the text is empty.
            if (!gameObject.activeSelf || Time.realtimeSinceStartup - timeInited < 0.5f || string.IsNullOrEmpty(text))
            {
                _timeInfo = 0;
                labelInfoLine.alpha = 0;

                return;
            }
            // Queued behind any messages already waiting; Update shows them in order.
            listOfInfo.Add(new InfoTextClass(text, time));
           
        }

        void Update()
        {          
            if (_time > 0)
            {
                _time -= Time.deltaTime;
                if (_time <= 0)
                {
                    SetStatus(string.Empty);                    
                }
            }

            _timeInfo -= Time.deltaTime;

            // A message takes two expiries. With nothing current, the head of the queue becomes
            // current and gets its full timer. When that runs out, the next frame removes it and
            // clears currentInfo, and the frame after that picks the next message.
            if (_timeInfo <= 0)
            {
                labelInfoLine.alpha = 0;
                if (currentInfo == null)
                {
                    if (listOfInfo.Count > 0)
                    {
                        currentInfo = listOfInfo[0];
                        _timeInfo = currentInfo.timer;
                        labelInfoLine.text = currentInfo.text;
                    }
                }
                else
                {
                    if (listOfInfo.Contains(currentInfo))
                    {
                        listOfInfo.Remove(currentInfo);                       
                    }
                    currentInfo = null;
                }
            }
            else
            {
                // With more messages waiting, the current one is cut to its fade-out length. For
                // example, a 3 s message with 2 s left drops to 0.25 s and fades out.
                if (listOfInfo.Count > 1 && _timeInfo > listOfInfo[0].timerFade)
                {
                    _timeInfo = listOfInfo[0].timerFade;
                }
                if (listOfInfo.Count > 0)
                {
                    // The head of the queue is the current message while one is showing, so its
                    // own fade settings apply.
                    labelInfoLine.alpha = listOfInfo[0].calculateAlpha(_timeInfo);
                }
            }
            // The state line has priority. The info line shows only while the state line is nearly
            // transparent, and a visible state line empties the info queue.
            labelInfoLine.gameObject.SetActiveSafe(labelStateLine.alpha < 0.05f);
            if (labelStateLine.alpha > 0.05f)
            {
                currentInfo = null;
                listOfInfo.Clear();
            }
        }
    }
}
