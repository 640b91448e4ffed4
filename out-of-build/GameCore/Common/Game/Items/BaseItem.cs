/*
 * Base lifecycle for inventory items held by a PlayerObject. Prepare subscribes to amount and then
 * calls the AddItem hook, and Remove drops those subscriptions before calling RemoveItem. Trigger
 * toggles between Apply and Cancel. ApplyInner restarts the cooldown, which a listener set up in
 * the constructor counts down with each difference reported by the game timer.
 */
using UniRx;

using GameCore.Data;

using GameCore.Server.Database;
using GameCore.Common.Game.Effects;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.Common.Game.Items
{
	public class BaseItem
	{
		public ItemData item;
		public PlayerObject carrier;
		/// <summary>
		/// Starts at 1. After Prepare, a drop to zero or below removes the item through
		/// CheckResource.
		/// </summary>
		public FloatCell amount;
		public BoolCell active = new BoolCell();

		public bool isNotDroppedOnStun = false;
		public float cooldown;
		private FloatCell _cooldown;

		protected ConnectionCollector connections = new ConnectionCollector();
		protected ConnectionCollector useConnections = new ConnectionCollector();

		public BaseItem(ItemData data)
		{
			this.item = data;
			amount = new FloatCell( 1f );

			_cooldown = new FloatCell( cooldown );
			GameLogic.gameTimer.time.diff.Listen(delegate( float val )
			{
				_cooldown.value -= val;
			}).AddTo(connections);
		}

		/// <summary>
		/// Remaining cooldown as a fraction: a cooldown of 10 with 5 left gives 0.5. The counter is
		/// not clamped, so the ratio goes negative once the cooldown has run out.
		/// </summary>
		public virtual ICell<float> GetCooldown
		{
			get
			{
				return _cooldown.Select( val => val / cooldown );
			}
		}

		private void CheckResource( float value )
		{
			if( value <= 0)
				ItemProcessor.RemoveItem( carrier, this );
		}

		public void Prepare()
		{
			amount.ListenUpdates( CheckResource ).AddTo( connections );
			AddItem();
		}

		public void Remove()
		{
			// Disposed before RemoveItem, so the timer and amount listeners have stopped before
			// the subclass teardown runs.
			connections.Dispose();
			RemoveItem();
		}

		public void Trigger()
		{
			if( active.value )
				Cancel();
			else
				Apply();
		}

		public void Apply()
		{
			if( active.value )
				return;

			ApplyInner();
		}

		protected virtual void ApplyInner()
		{
			_cooldown.value = cooldown;

			// Only autocast items stay active after use, and they stop other items of the same
			// kind.
			if( this is ConsumableItemAutocast )
			{
				active.value = true;
				ItemProcessor.StopUsingOtherSameItems( carrier, this );
			}
		}

		public virtual void Cancel()
		{
			active.value = false;
			useConnections.Dispose();
		}

		public virtual bool AnalizeAbility()
		{
			return true;
		}

		protected virtual void AddItem()
		{
		}

		protected virtual void RemoveItem()
		{
		}

		protected virtual bool CheckUsable()
		{
			bool res = _cooldown.value <= 0;

			return res;
		}
	}



}
