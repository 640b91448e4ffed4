/*
 * Creates an item's flying and hit effects on demand from prefab ids. Each is instantiated once
 * under this object, activated and placed at its local origin, then cached so later calls return
 * the same object.
 */
using System.CodeDom;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.Common.Game.Objects
{
    public class ItemAnimateController : MonoBehaviour
    {
        public string FlyingEffectId;
        public string HitEffectId;
        public Data.DamageType damageType;
        GameObject flyAnim;
        GameObject hitAnim;

        public GameObject InitFlyingAnimation()
        {
            if (flyAnim != null) return flyAnim;

            flyAnim = InitAnim(FlyingEffectId);
            return flyAnim;
        }

        public GameObject InitHitAnimation()
        {
            if (hitAnim != null) return hitAnim;

            hitAnim = InitAnim(HitEffectId);
            return hitAnim;
        }

        GameObject InitAnim(string id)
        {
            var anim = PrefabObject.InstantiatePrefab(id);
            anim.transform.parent = transform;
            anim.SetActiveSafe(true);
            // Set after parenting, so zero is this object's own position rather than the world
            // origin.
            anim.transform.localPosition = Vector3.zero;
            return anim;
        }
    }
}
