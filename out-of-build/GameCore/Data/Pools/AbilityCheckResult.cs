/*
 * A pooled record of one ability check: the ability, its target and its status.
 */
using GameCore.Common.Game.Abilities;

namespace GameCore.Data.Pools {
	public class AbilityCheckResult : PoolObject<AbilityCheckResult> {
		public BaseAbility ability;
		public IMapObject target;
		public AbilityStatus status;
	}
}
