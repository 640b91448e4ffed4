/*
 * Init subscribes to the player's throw stream. Each throw plays a 3D throw sound and spawns a
 * flying object from the throw info, but only while the animator is active, and the subscription
 * is added to the player's tails.
 */
using GameCore.Data;
using GameCore.Data.Info;
using GameCore.Common.AudioSystem;
using GameCore.Tools.Physic;
using UnityEngine;

namespace GameCore.Common.Game {

    public class ThrowController : MonoBehaviour
    {
        private AnimationController _animator;
        private PlayerObject _player;

        public void Init(AnimationController animator)
        {
            _animator = animator;
            _player = animator.playerObject;
            _player.throwStream.Listen(info =>
            {
                if (!animator.active) return;

                AudioManager.PlayIn3D("game_item_throw", transform);
                FlyingObject.Create(info);
            }).AddTo(_player.tails);
        }
    }
}
