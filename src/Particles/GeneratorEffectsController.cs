/*
 * While the smoke plays, fires a randomly chosen effect from listOfEffects at jittered intervals,
 * together with that effect's direct children and a 3D spark sound. Play and Stop control only the
 * smoke, which also gates this timer.
 */
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Tools;

using UnityEngine;

namespace Particles
{
    public class GeneratorEffectsController : MonoBehaviour
    {
        private const float timerValue = 1.5f;
        private const float timerVariation = 0.5f;

        public ParticleSystem smoke;
        public List<ParticleSystem> listOfEffects = new List<ParticleSystem>();

        float timer = timerValue;

        public void Play()
        {
            if (!smoke.isPlaying)
                smoke.Play();
        }

        public void Stop()
        {
            smoke.Stop();
        }

        void Update()
        {
            if (smoke.isPlaying)
            {
                timer -= Time.deltaTime;

                if (timer <= 0)
                {
                    // Random.value lies in 0..1, so the factor is 0.5 to 1.5 and the next interval
                    // is 0.75 to 2.25 seconds.
                    timer = timerValue * (1f + (Random.value * 2 - 1) * timerVariation);

                    var temp = listOfEffects.Random();

                    temp.Play();

                    // Every direct child of the chosen effect must have a ParticleSystem.
                    foreach (var item in temp.transform)
                    {
                        ((Transform) item).GetComponent<ParticleSystem>().Play();
                    }

                    AudioManager.PlayIn3D("game_generator_sparks", transform, 0f, true);
                }
            }
        }
    }
}
