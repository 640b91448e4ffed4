/*
 * Shows a holy-water fire effect on a character, placing one "effect_HolyWaterFireMain" instance
 * under the pelvis the first time it is activated. The instance is stored per MoveController in a
 * static dictionary. SetParticlesState switches emission on the instance's direct children and
 * writes a duration onto the instance's own HolyWaterFireEffect component. When any emission
 * actually changes, it resets that component's time, which Update then counts up.
 */
using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.UI.Prefab;
using UnityEngine;

public class HolyWaterFireEffect : MonoBehaviour
{
    public static Dictionary<MoveController, Transform> dictOfEffectsMain = new Dictionary<MoveController, Transform>();

    public ParticleSystem particleFire = null;
    public ParticleSystem particleSparks = null;

    float time = 0;
    private float duration = 5f;

    public static void SetEffectState(MoveController chControl, bool isActive)
    {
        if (chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }

        // The duration is 8 when the player has a HolyWaterEffect entry and 1 otherwise.
        var effectDuration = 1f;

        var chId = chControl.playerObject.PlayerEffects.HolyWaterEffect;

        if (chId != null)
        {
            effectDuration = 8f;
        }

        if (!dictOfEffectsMain.ContainsKey(chControl))
        {
            // Deactivating before any instance exists does nothing, because SetParticlesState
            // finds no entry.
            if (isActive)
            {
                var cloneRoot = chControl.GetComponentInChildren<AnimationController>();

                // The instance is created only when handThrow is set. Otherwise no entry is added
                // and a later activation tries again.
                if (cloneRoot.handThrow != null)
                {
                    var effectPrefab = PrefabObject.InstantiatePrefab("effect_HolyWaterFireMain",
                        cloneRoot.pelvis.transform);

                    effectPrefab.transform.localPosition = Vector3.zero;
                    effectPrefab.transform.localEulerAngles = Vector3.zero;
                    effectPrefab.transform.localScale = Vector3.one;

                    dictOfEffectsMain.Add(chControl, effectPrefab.transform);
                }
            }
        }

        SetParticlesState(dictOfEffectsMain, chControl, isActive, effectDuration);
    }

    private static void SetParticlesState(Dictionary<MoveController, Transform> dict, MoveController ch, bool isActive, float durationTime)
    {
        if (dict.ContainsKey(ch))
        {
            var isChanged = false;
            dict[ch].gameObject.SetActiveSafe(true);

            // Enumerating a Transform yields only its direct children, so the root's own
            // ParticleSystem and deeper descendants are not switched.
            foreach (var item in dict[ch])
            {
                var ps = ((Transform)item).GetComponent<ParticleSystem>();
                if (ps != null && ps.enableEmission != isActive)
                {
                    ps.enableEmission = isActive;
                    isChanged = true;
                }

            }

            Debug.LogWarning("DUR TIMER = " + durationTime.ToString());
            // The prefab root must carry a HolyWaterFireEffect component for this to work.
            dict[ch].GetComponent<HolyWaterFireEffect>().duration = durationTime;

            // time restarts only when some emission really changed, so repeated calls with the
            // same state keep the count going.
            if (isChanged)
                dict[ch].GetComponent<HolyWaterFireEffect>().time = 0;
        }
    }
    void Update()
    {
        time += Time.deltaTime;
    }
}
