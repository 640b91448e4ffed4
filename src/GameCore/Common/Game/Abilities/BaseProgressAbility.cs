using System.Collections;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;

namespace GameCore.Common.Game.Abilities
{
	public abstract class BaseProgressAbility : BaseAbility
	{
		public override bool needReturnAfterTriggerAnotherAbility { get { return true; } }

		public override bool mayReturnAfterTriggerThisAbility { get { return false; } }

		protected override ICell<bool> Check_IsInCooldown()
		{
			// Progress abilities never report a cooldown.
			return StaticCell<bool>.Intern(false);
		}

		public BaseProgressAbility(AbilityData data) : base(data)
		{
		}
        
		protected override IEnumerator Process()
		{
			// Plain clients idle here forever. Only the server and bots run the loop and call Done
			// or Cancel.
			if (!isServer && !isBot)
			{
				while (true) yield return carrier.level.scheduler.WaitUpdate();
			}

			var done = CurrentTargetStatus.value.IsDone.value;
			var canTrigger = CurrentTargetStatus.value.CanTrigger.value; 
			// Runs ProcessInner repeatedly, waiting one update between passes. Status is read only
			// after each pass, so changes during a pass take effect afterwards.
			while(canTrigger && !done)
			{
				innerCoro = level.scheduler.StartCoroutine(ProcessInner());
				yield return innerCoro;
				yield return carrier.level.scheduler.WaitUpdate();
				canTrigger = CurrentTargetStatus.value.CanTrigger.value;
				done = CurrentTargetStatus.value.IsDone.value;
			}

			// Done wins whenever the target finished, even if triggering also stopped being
			// possible.
			if (done)
			{
				Done(CurrentTargetStatus.value.Target);
			}
			else
			{
				Cancel(false);
			}
        }

		protected override void OnTriggered(GameInstance target)
		{
			// Paired with OnStopped, which removes the same actor under the same Property.
			target.AddActor(carrier, Property);
		}

		protected override void OnStopped(GameInstance target)
		{
			target.RemoveActor(carrier, Property);
		}

		public override void Dispose()
		{
			if (Disposed) return;
			base.Dispose();
		}
	}
}
