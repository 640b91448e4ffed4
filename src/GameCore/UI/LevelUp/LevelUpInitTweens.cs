/*
 * Restarts every tweener in the list from its start, in list order, when Init is called.
 */
using System.Collections.Generic;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.LevelUp
{
    public class LevelUpInitTweens : MonoBehaviour
	{
		public List<UITweener> tweeners = new List<UITweener>();

		public void Init()
		{
			foreach (var t in tweeners)
			{
				t.PlayFormStart();
			}
		}
	}
}
