using System.Collections.Generic;
using System.Security.Permissions;
using UnityEngine;
using GameCore.Data;

namespace GameCore.Tools
{
	[UnityEngine.Scripting.Preserve]
	[Comparer(typeof(PlayerState))]
	public class PlayerStateComp : Comparers.EnumComp<PlayerState>
	{
		/// <summary>
		/// Never called; referencing Equals here makes ahead-of-time compilation generate that
		/// generic method for PlayerState.
		/// </summary>
		private void AOTStub()
		{
			new PlayerStateComp().Equals(PlayerState.Adrenaline, PlayerState.Adrenaline);
		}
		protected override int ToInt(PlayerState obj)
		{
			return (int)obj;
		}
	}
}
