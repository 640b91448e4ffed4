/*
 * One emotion choice in the emotion panel. Clicks alternate, so the first does nothing and the
 * second sends emotionId through the local player's relay, toggles the panel through
 * EmotionController, blocks the open button for a while and plays a sound.
 */
namespace GameCore.UI.Map
{
    using GameCore.Common.AudioSystem;
    using GameCore.Common.Game.Controller;
    using UnityEngine;

    public class Emotion : MonoBehaviour
    {
        public int emotionId;

        public Sprite sprite;
        public string str;
        public Color color;

        /// <summary>
        /// Cached in Awake; EmotionController plays it forward or in reverse to show or hide this
        /// choice.
        /// </summary>
        [HideInInspector]
        public TweenScale _TS;
        bool firstHit;


        public void OnClick()
        {
            if (firstHit)
            {
                GameCore.Common.Game.Controller.MoveController MC = LevelController.instance.characterController.gameObject.GetComponent<MoveController>();
                MC.playerObject.PlayerRelay.AddEmotionInput(emotionId);
                EmotionController.Inst.OpenEmotion();
                EmotionController.Inst.BlockBnt();
                AudioManager.Play("game_emotion");
            }
            firstHit = !firstHit;
        }

        public void Awake()
        {
            _TS = GetComponent<TweenScale>();
        }
    }
}
