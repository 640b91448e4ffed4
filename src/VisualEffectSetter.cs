/*
 * Tracks effect instances per prefab id and MoveController in nested static dictionaries and
 * toggles their particle emission. An instance is created under the controller only the first time
 * it is activated. Deactivating a controller that has no instance does nothing. SetParticlesState
 * sets emission on particle systems found on the instance's direct children, not on its root.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Controller;
using GameCore.UI.Prefab;
using UnityEngine;

public class VisualEffectSetter : MonoBehaviour
{
    public class EffectSetter
    {
        public Dictionary<MoveController, Transform> dictOfEffectsMain = new Dictionary<MoveController, Transform>();
    }

    public static Dictionary<string, EffectSetter> dictOfEffects = new Dictionary<string, EffectSetter>();

    public static void SetEffectState(string prefabId, MoveController chControl, bool isActive)
    {
        if (chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }
        if (!dictOfEffects.ContainsKey(prefabId))
        {
            dictOfEffects.Add(prefabId, new EffectSetter());
        }
        // Instances are created only when activating, so turning an effect off never spawns one.
        if (!dictOfEffects[prefabId].dictOfEffectsMain.ContainsKey(chControl) && isActive)
        {
            GameObject gameObject = PrefabObject.InstantiatePrefabTransfromPrepare(prefabId, chControl.transform);
            dictOfEffects[prefabId].dictOfEffectsMain.Add(chControl, gameObject.transform);
        }
        SetParticlesState(dictOfEffects[prefabId].dictOfEffectsMain, chControl, isActive);
    }

    private static void SetParticlesState(Dictionary<MoveController, Transform> dict, MoveController ch, bool isActive)
    {
        if (!dict.ContainsKey(ch))
        {
            return;
        }
        // The instance object is activated even when turning the effect off. Stopping is done
        // through emission, so particles already emitted can finish.
        ReactiveUI.SetActiveSafe(dict[ch].gameObject, true);
        foreach (Transform item in dict[ch])
        {
            ParticleSystem component = item.GetComponent<ParticleSystem>();
            if (component != null)
            {
                component.enableEmission = isActive;
            }
        }
    }
}
