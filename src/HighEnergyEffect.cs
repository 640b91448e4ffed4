/*
 * Keeps one "HighEnergyEffect" prefab instance per MoveController, created as its child on the
 * first call and reused afterward. Each call switches emission on or off for every ParticleSystem
 * in that instance. This class never removes entries from the static dictionary.
 */
using System.Collections.Generic;

using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Effects;
using GameCore.UI.Prefab;
using UnityEngine;
public class HighEnergyEffect : MonoBehaviour
{
    public static Dictionary<MoveController, ParticleSystem[]> dictOfEffects = new Dictionary<MoveController, ParticleSystem[]>();

    public static void SetEffectState(MoveController chControl, bool isActive)
    {
        if (chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }
        if (!dictOfEffects.ContainsKey(chControl))
        {
            var effectPrefab = PrefabObject.InstantiatePrefab("HighEnergyEffect", chControl.transform);

            effectPrefab.transform.localPosition = Vector3.zero;
            effectPrefab.transform.localEulerAngles = Vector3.zero;
            effectPrefab.transform.localScale = Vector3.one;

            dictOfEffects.Add(chControl, effectPrefab.transform.GetComponentsInChildren<ParticleSystem>());
        }


        // Each particle and its parent are activated even when isActive is false. Only emission is
        // switched off, so particles already emitted can finish.
        foreach (var particle in dictOfEffects[chControl])
        {
            ((Component) particle.transform.parent).SetActiveSafe(true);
            ((Component) particle).SetActiveSafe(true);
            particle.enableEmission = isActive;
        }
    }
}
