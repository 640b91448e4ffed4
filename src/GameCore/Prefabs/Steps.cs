/*
 * Shows footprint sprites from pooled objects and removes them when their step runs out.
 * CreateStep places a pooled sprite above the ground point under the step's position, lifted by
 * hightSpawn. It sets rotation, sprite and flip and keeps the object in steps. Update removes
 * every step whose time has reached zero, and Clear removes all of them at once. The step's time
 * is read each frame but not changed here.
 */
using System.Collections.Generic;
using UnityEngine;

using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Data.Pools;

using GS = GameCore.Tools.GeomUtils;

namespace GameCore.Prefabs
{
    public class Steps : MonoBehaviour
    {
        public GameObject prefab;
        public Sprite step_green;
        public Sprite step_red;

        public Transform parent;

        public float hightSpawn = 0.15f;
        
        private List<StepPoolObject> _clearList = new List<StepPoolObject>();

        private List<StepPoolObject> steps = new List<StepPoolObject>();

        public void CreateStep(Step stepObj)
        {
            // Steps with no time left are never shown.
            if (stepObj.time <= 0)
                return; 

            // Steps of wounded players use the red sprite and all others the green one.
            var isInvert = stepObj.state == PlayerState.Wounded;

            var stepPool = PoolObject<StepPoolObject>.FromPool();
            var go = stepPool.gameObject;
            go.transform.position = GS.HeightRaycast(stepObj.position) + Vector3.up * hightSpawn;
            go.transform.rotation = Quaternion.AngleAxis(stepObj.rotation, Vector3.up);
            stepPool.step = stepObj;
            stepPool.sprite.sprite = isInvert ? step_red : step_green;
            stepPool.sprite.flipX = stepObj.flip;
            steps.Add(stepPool);
            // Locked here and unlocked in Clear; alpha starts fully opaque.
            stepPool.Lock();
            stepPool.SetAlpha(1f);
        }

        public void CheckVisibility()
        {
            for (int i = 0, iMax = steps.Count; i < iMax; i++ )
            {
                steps[i].CheckVisibility();
            }
        }

        public void Clear()
        {
            foreach (var step in steps)
            {
                step.gameObject.SetActive(false);
                step.Unlock();
            }
            steps.Clear();
        }

        void Update()
        {
            // Works in two passes. Expired steps are gathered into _clearList first, because
            // removing from steps inside the indexed loop would shift items and run past the
            // cached count. _clearList is a field reused each frame.
            _clearList.Clear();
            StepPoolObject step;
            for (int i = 0, iMax = steps.Count; i < iMax; i++)
            {
                step = steps[i];

                if (step.step.time > 0)
                    continue;

                _clearList.Add(step);
            }

            for (int i=0, iMax = _clearList.Count; i < iMax; i++)
            {
                step = _clearList[i];
                step.Hide();
                steps.Remove(step);
            }
        }
    }
}
