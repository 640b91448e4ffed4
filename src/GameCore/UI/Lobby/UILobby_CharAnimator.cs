/*
 * Animates one lobby slot: the character portrait, avatar, player name, character name and shadow.
 * Awake registers every tweener once, with durations and delays divided by speedUpAnimations.
 * InitParams fills the text and images from the player data. PlayFormStart, SetNull and SetFinish
 * drive all registered tweens together. Before playing or finishing, ResetPositionTweeners
 * recomputes how far the avatar slides from the current label widths. While the portrait fades in,
 * a loading sprite fades out against it in Update.
 */
using System.Collections.Generic;
using GameCore.Data;
using I2.Loc;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Lobby
{
    public class UILobby_CharAnimator : MonoBehaviour
    {
        /// <summary>
        /// Divides every duration and delay set in PrepareTween; with 2, a tween of 0.5 s with a 2
        /// s delay becomes 0.25 s with a 1 s delay.
        /// </summary>
        private const float speedUpAnimations = 2.00f; // для настройки скорости всех анимаций в префабе

        public UI2DSprite sprCharacter;

        public UI2DSprite objAvatar;

        public UILabel labelPlayerName;
        public UILabel labelPlayerRank;
        public UILabel labelCharacterName;

        public TweenAlpha taShadow;

        public UI2DSprite sprLoadingChar;

        public PlayerData playerData { get; private set; }

        public CharacterData characterData { get; private set; }

        private bool isAwaked;

        /// <summary>
        /// Filled only in Awake and handed whole to GalvaroTweensAnimator.
        /// </summary>
        private List<UITweener> tweensAnimation = new List<UITweener>();

        /// <summary>
        /// The public animation methods call Awake themselves, and the flag keeps tweens from being
        /// added to the list twice.
        /// </summary>
        void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;
            PrepareTween(sprCharacter.GetComponent<TweenColor>(), 1f, 1f);
            PrepareTween(sprCharacter.GetComponent<TweenAlpha>(), 1f, 0f);

            PrepareTween(objAvatar.GetComponent<TweenScale>(), 0.5f, 2f);
            PrepareTween(objAvatar.GetComponent<TweenPosition>(), 0.5f, 2.5f);

            PrepareTween(labelPlayerName.GetComponent<TweenPosition>(), 0.5f, 2.5f);
            PrepareTween(labelCharacterName.GetComponent<TweenPosition>(), 0.5f, 2.5f);

            PrepareTween(labelPlayerName.GetComponent<TweenAlpha>(), 0.5f, 2.5f);
            PrepareTween(labelCharacterName.GetComponent<TweenAlpha>(), 0.5f, 2.5f);

            PrepareTween(taShadow, 0.5f, 2.5f);
        }

        void Update()
        {
            // Keeps the loading sprite the inverse of the portrait: a portrait at alpha 0.3 leaves
            // the loader at 0.7.
            sprLoadingChar.alpha = 1f - sprCharacter.alpha;
        }

        /// <summary>
        /// Init character data on Lobby screen
        /// </summary>
        /// <param name="playerData">Player data</param>
        public void InitParams(PlayerData playerData)
        {
            this.playerData = playerData;
            // The character config is indexed by the player's characterId.
            characterData = Profile.Inst.value.Config.Characters[playerData.characterId];

            labelCharacterName.text = ResourceCollection.CharacterDescription.GetCharShortNameToId(characterData.id);
            ResourceCollection.MainResourcesCollection.GetCharacterImageHd(playerData.characterId, sprCharacter);

            if (playerData.userId == Profile.Inst.value.UserId.value)
            {
                playerData.username = playerData.username;
            }

            ResourceCollection.MainResourcesCollection.GetCharacterAvatar(playerData.characterId, objAvatar);

            labelPlayerName.text = playerData.username;
            labelPlayerRank.text = string.Empty + playerData.level;
        }

        public void PlayFormStart()
        {
            Awake();
            // Recomputes the avatar slide from the freshly set label text before the tweens play.
            ResetPositionTweeners();
            GalvaroTweensAnimator.PlayFormStart(tweensAnimation);
        }

        public void SetNull()
        {
            Awake();
            GalvaroTweensAnimator.SetNull(tweensAnimation);
        }

        public void SetFinish()
        {
            Awake();
            ResetPositionTweeners();
            GalvaroTweensAnimator.SetFinish(tweensAnimation);
        }

        private void ResetPositionTweeners()
        {
            // Refreshes the labels so their widths reflect the text just set.
            labelPlayerName.UpdateNGUIText();
            labelCharacterName.UpdateNGUIText();
            // Half of the wider label plus 40; with widths 120 and 80 this is (120 + 40) * 0.5 =
            // 80, so the avatar slides 80 units left.
            float widthCenterShift = (Mathf.Max(labelPlayerName.width, labelCharacterName.width) + 40f) * 0.5f;

            objAvatar.GetComponent<TweenPosition>().from = Vector3.zero;
            objAvatar.GetComponent<TweenPosition>().to = Vector3.left * widthCenterShift;
        }

        private void PrepareTween(UITweener t, float duration, float delay)
        {
            t.duration = duration / speedUpAnimations;
            t.delay = delay / speedUpAnimations;
            tweensAnimation.Add(t);
        }
    }
}
