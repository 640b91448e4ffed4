/*
 * Keeps one reusable particle effect instance per MoveController and prefab tag in a static
 * two-key dictionary, creating it on first use either under the controller or under its parent.
 * SetEffectState sets emission on all listed particle systems and arms a 0.2 s timer. Update turns
 * emission off when the timer runs out, so callers must keep calling SetEffectState to keep an
 * effect emitting. EffectForceDisable schedules ForceDisable, which deactivates the looping
 * systems.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Controller;
using GameCore.UI.Prefab;
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
    private float timeToFinish;

    public List<ParticleSystem> listOfEffects = new List<ParticleSystem>();

    public static TwoKeyDictionary<MoveController, string, ParticleEffect> d = new TwoKeyDictionary<MoveController, string, ParticleEffect>();

    public static void SetEffectState(MoveController chControl, string prefabTag, bool isActive, bool setAsCharChild = true)
    {
        if (chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }
        // An instance is created only when the controller has no entry for this tag. Later calls
        // reuse it.
        if (!d.ContainsKey(chControl) || !d[chControl].ContainsKey(prefabTag))
        {
            GameObject gameObject = null;
            if (setAsCharChild)
            {
                gameObject = PrefabObject.InstantiatePrefab(prefabTag, chControl.transform);
            }
            else
            {
                gameObject = PrefabObject.InstantiatePrefab(prefabTag, chControl.transform.parent);
            }
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localEulerAngles = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            if (!d.ContainsKey(chControl))
            {
                d.Add(chControl, new Dictionary<string, ParticleEffect>());
            }
            // The prefab's root must carry a ParticleEffect, because that component is what gets
            // stored and used afterwards.
            d[chControl].Add(prefabTag, gameObject.transform.GetComponent<ParticleEffect>());
        }
        ReactiveUI.SetActiveSafe(d[chControl][prefabTag].gameObject, true);
        if (!setAsCharChild)
        {
            // An instance placed under the parent does not follow the controller. Its position is
            // copied from the controller on each call instead.
            d[chControl][prefabTag].transform.localPosition = chControl.transform.localPosition;
        }
        foreach (ParticleSystem listOfEffect in d[chControl][prefabTag].listOfEffects)
        {
            if (isActive)
            {
                ReactiveUI.SetActiveSafe(listOfEffect.gameObject, true);
                // A system is restarted if it has stopped or its emission was turned off, which
                // resumes it after a timeout from Update.
                if (!listOfEffect.isPlaying || !listOfEffect.enableEmission)
                {
                    listOfEffect.Play();
                }
            }
            listOfEffect.enableEmission = isActive;
        }
        // The timer is rearmed even when turning the effect off. In that case Update only repeats
        // the emission-off step.
        d[chControl][prefabTag].timeToFinish = 0.2f;
    }

    public static void EffectForceDisable(MoveController chControl, string prefabTag, float timer = 0f)
    {
        if (d.ContainsKey(chControl) && d[chControl].ContainsKey(prefabTag))
        {
            d[chControl][prefabTag].Invoke("ForceDisable", timer);
        }
    }

    private void Update()
    {
        if (!(timeToFinish > 0f))
        {
            return;
        }
        timeToFinish -= Time.deltaTime;
        // At a deltaTime of 0.016 s, the 0.2 s timer runs out after about 13 frames without a
        // refresh.
        if (timeToFinish <= 0f)
        {
            foreach (ParticleSystem listOfEffect in listOfEffects)
            {
                listOfEffect.enableEmission = false;
            }
        }
    }

    private void ForceDisable()
    {
        foreach (ParticleSystem listOfEffect in listOfEffects)
        {
            // Only looping systems are deactivated. Other systems are left to finish on their own.
            if (listOfEffect.loop)
            {
                ReactiveUI.SetActiveSafe(listOfEffect.gameObject, false);
            }
        }
    }
}
