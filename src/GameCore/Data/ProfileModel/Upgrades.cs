/*
 * Upgrades keyed by group. Server sync updates existing entries in place and adds new ones, and a
 * lookup by group creates an empty upgrade when none exists yet.
 */
using System;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	

	[Serializable]
	public class Upgrades : DictionaryBase<Upgrade, Upgrade, IUpgrade>, IUpgrades
	{

		public Upgrades() {}

		public IUpgrade GetUpgrade(GameCore.Net.Rest.UpgradeGroup group) {
			// Goes through Get, so an unknown group is added as an inactive upgrade with type and
			// data 0.
			return Get((int) group);
		}

		public void OnSync(Google.Protobuf.Collections.MapField<int, GameCore.Net.Rest.StateUpgrade> upgrades) {
			foreach (var kvUpgrade in upgrades) {
				if (Elements.ContainsKey(kvUpgrade.Key)) {
					Elements[kvUpgrade.Key].OnSync(kvUpgrade.Value);
				} else {
					Elements.Add(kvUpgrade.Key, new Upgrade(kvUpgrade.Key, kvUpgrade.Value));
				}
			}
		}
	}
}
