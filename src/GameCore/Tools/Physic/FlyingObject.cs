/*
 * Launches a thrown item prefab at a target instance and moves it there each frame.
 * Create(ThrowInfo) picks presets, instantiates the prefab, plays a start sound at the thrower,
 * applies scale and rotation and starts any flight particle. Only when the thrower is a
 * PlayerObject does Create call Init, which sets the start at the throwing hand and the target.
 * Update then flies the object along a small arc, and on arrival it sends damage to a player
 * target, spawns the hit effect, detaches the particle and destroys itself. OnDestroy plays the
 * hit sound at the target.
 */
using System.Linq;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Data.Info;
using GameCore.Data.MapObjects;
using GameCore.UI.Prefab;
using UnityEngine;
using AnimationController = GameCore.Common.Game.AnimationController;

namespace GameCore.Tools.Physic {
	public class FlyingObject : MonoBehaviour {
		private GameObject flyParticle;
		private string soundTag;
        private ItemAnimateController itemAnimateController;
        private GameInstance _to;
        private float _speed;
        private Vector3 _realSpeed;
        private bool _finished;
        private float distance;
        private float speedObjectPerFrame;

        //motion simulation
        private AnimationController _animController;
        public float localY = 0;
        private float localDistance;


        public static void Create(ThrowInfo info)
        {
            // Explosive items start at the hand, scaled 0.8 and pitched -90 degrees. Other items
            // start 10% of the way toward the target at scale 0.4.
            if (info.explosion)
                FlyingObject.Create(info.prefab, info.from, info.to, 12f, 0, 0.8f, -90f);
            else FlyingObject.Create(info.prefab, info.from, info.to, 12f, 0.1f, 0.4f, 0f);
        }

		public static void Create(
      string objectName,
      GameInstance from,
      GameInstance to,
      float speed,
      float startDistancePoint = 0f,
      float prefabScale = 0.4f,
      float startRotation = 0f)
		{
            var thing = PrefabObject.InstantiatePrefab(objectName, null);

            string snd = "";
            // The key feeds both game_item_{snd}_hit_start here and game_item_{snd}_hit in
            // OnDestroy; any name other than "ThrowingKnife" is simply lower-cased.
            switch (objectName)
            {
                case "ThrowingKnife":
                    snd = "knife";
                    break;
                default:
                    snd = objectName.ToLower();
                    break;
            }

            MoveController move = LevelController.GetMoveController(from.instanceId);
            if (move != null)
                AudioManager.PlayIn3D($"game_item_{snd}_hit_start", move.transform, 0, true);
            // The final scale is prefabScale times 1.4, for example 0.4 gives 0.56.
            thing.transform.localScale = Vector3.one * prefabScale * 1.4f;
			thing.transform.localEulerAngles += Vector3.right * startRotation;

			var flyingObject = thing.AddComponent<FlyingObject>();
            var anim = thing.GetComponent<ItemAnimateController>();

            // Particle System
            if (anim != null && !string.IsNullOrEmpty(anim.FlyingEffectId))
            {
			    flyingObject.flyParticle = anim.InitFlyingAnimation();
			}

            var player = from as PlayerObject;

            // Without Init, _to and soundTag stay null, so Update returns at once and OnDestroy
            // plays no sound.
            if (player == null)
				return;
			var attacker = LevelController.instance.characters[player];
			var hand =
			  attacker.ViewsController
				.CurrentView.AnimationController.handThrow;
			flyingObject.Init(anim, hand.position, to, speed, startDistancePoint, snd);
            // This runs after Init, so the first frame starts facing the attacker's direction
            // before Update's LookAt takes over.
            flyingObject.transform.localEulerAngles = attacker.transform.localEulerAngles;
        }

        /// <summary>
        /// Иницилизация летающего объекта
        /// </summary>
        /// <param name="animateController">Контроллер анимации объекта</param>
        /// <param name="from">Позиция с которой запущен объект </param>
        /// <param name="to">Позиция объекта, куда он близиться</param>
        /// <param name="speed">Скорость объекта</param>
        /// <param name="startDistancePoint">Точка смещения позиции в момент старта от позиции игрока</param>
        public void Init(ItemAnimateController animateController, Vector3 from, GameInstance to, float speed, float startDistancePoint, string snd) {
			var toPos = GeomUtils.Convert2DToTopDown(to.GetPosition());
			var player = to as PlayerObject;
			_animController = null;
			if (player != null)
			{
				var playerMoveController = LevelController.GetMoveController(player.instanceId);
				_animController = playerMoveController.ViewsController.CurrentView.AnimationController;
				// Player targets are aimed at the midpoint between head and pelvis; other targets
				// use their ground position.
				toPos = (_animController.head.position + _animController.pelvis.position) / 2f;
            }

			if (startDistancePoint > 0)
				from = from * (1 - startDistancePoint) + toPos * startDistancePoint;
			_speed = speed;
			this.transform.position = from;
			_to = to;
			itemAnimateController = animateController;
			soundTag = snd;

			distance = Vector3.Distance(from, toPos);
			// Update overwrites this before reading it, so this value is never used.
			speedObjectPerFrame = distance / speed;
			// localDistance counts down by speed times deltaTime and only drives the arc, not the
			// arrival test.
			localDistance = distance;
		}

		private void Update() {
			if (_finished || _to == null)
				return;

			speedObjectPerFrame = _speed * Time.deltaTime;
			localDistance -= speedObjectPerFrame;
			var toPos = GeomUtils.Convert2DToTopDown(_to.GetPosition());
			if (_animController != null)
			{
				toPos = (_animController.head.position + _animController.pelvis.position) / 2f;
            } else
				toPos.y = this.transform.position.y;

			//simulate parabola motion
			if (distance * 2f / 3f < localDistance)
				localY += 0.01f;
			else if (localY > 0f)
				localY -= 0.005f;
			// With smoothTime equal to deltaTime and maxSpeed _speed, each frame moves at most
			// about _speed times deltaTime toward the aim.
			Vector3 toHeadPos = Vector3.SmoothDamp(this.transform.position, toPos, ref _realSpeed, Time.deltaTime, _speed, Time.deltaTime);
			transform.LookAt(toPos);
            // The lift is part of transform.position, which becomes next frame's SmoothDamp start.
            transform.position = toHeadPos + Vector3.up * localY / 5f;

            var localPosition = toHeadPos;
            localPosition.y = 0;
            var localToPosition = toPos;
            localToPosition.y = 0;
            // Arrival compares only the horizontal distance, so it triggers within about 0.45
            // units (the square root of 0.2) whatever the height difference.
            if ((localPosition - localToPosition).sqrMagnitude <= 0.2f) {
				var player = _to as PlayerObject;

                if (player != null)
                    player.damageStream.Send(itemAnimateController != null ? itemAnimateController.damageType : DamageType.Blood);
				if (itemAnimateController != null && !string.IsNullOrEmpty(itemAnimateController.HitEffectId))
				{
                    var instantiatedHitObject = itemAnimateController.InitHitAnimation();
                    instantiatedHitObject.gameObject.transform.SetParent(this.gameObject.transform.parent);
				}
				if (flyParticle != null)
				{
					// The particle is detached so destroying this object does not take it along; a
					// GalvaroTimerDelete with timer 1 is then attached to it.
					flyParticle.transform.SetParent(this.gameObject.transform.parent);
					flyParticle.AddComponent<GalvaroTimerDelete>().timer = 1f;
				}
				// This stops further Update work on this object before Destroy takes effect.
				_finished = true;
				Destroy(gameObject);
			}
		}

		private void OnDestroy() {
			// soundTag is set only by Init, and Init dereferences its target, so _to is set
			// whenever this branch runs.
			if (soundTag != null) {
				var mc = LevelController.GetMoveController(_to.instanceId);
				if (mc == null) return;

				AudioManager.PlayIn3D ($"game_item_{ soundTag }_hit", mc.transform, 0, true);
			}

			_to = null;
            _animController = null;
        }
	}
}
