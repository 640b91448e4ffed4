using UnityEngine;
using System.Collections.Generic;
using GameCore.UI.Prefab;
using GameCore.Common.Game;

public class ManiakRageEffect : MonoBehaviour {
    #region Variables


    #endregion

    #region Unity

    #endregion

    #region Methods

    /// <summary>
    /// One cached effect per character and hand, so the prefab is instantiated at most once per
    /// hand. Nothing here removes entries.
    /// </summary>
    public static Dictionary<CharController, ParticleSystem> dictOfEffectsLeftHand = new Dictionary<CharController, ParticleSystem>();
    public static Dictionary<CharController, ParticleSystem> dictOfEffectsRightHand = new Dictionary<CharController, ParticleSystem>();

    public static void SetEffectState(GameCore.Common.Game.CharController chControl, bool isActive) {
        if (chControl == null) {
            Debug.LogError("chControl == null");
            return;
        }

        // An effect is created only when switching on and the hand exists. A call with false
        // before any activation does nothing for that hand.
        if (dictOfEffectsLeftHand.ContainsKey(chControl) == false)
            if (isActive)
                if (chControl.GetComponent<GameCore.Common.Game.AnimationController>().handLeft != null) {
                    var obj = PrefabObject.InstantiatePrefab(
                        "effect_ManiakRage",
                        chControl.GetComponent<GameCore.Common.Game.AnimationController>().handLeft.transform
                        );
                    // Reset the transform so the effect sits exactly on the hand, whatever offsets
                    // the prefab stores.
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    // The ParticleSystem is taken from the prefab's first child, so GetChild(0)
                    // throws if the prefab has no children.
                    dictOfEffectsLeftHand.Add(
                        chControl,
                        obj.transform.GetChild(0).GetComponent<ParticleSystem>()
                        );
                }

        // Switching off only stops emission and keeps the object active, so particles already
        // emitted can finish. The prefab root is re-activated on every call.
        if (dictOfEffectsLeftHand.ContainsKey(chControl)) {
            dictOfEffectsLeftHand[chControl].transform.parent.SetActiveSafe(true);
            dictOfEffectsLeftHand[chControl].enableEmission = isActive;
        }

        if (dictOfEffectsRightHand.ContainsKey(chControl) == false)
            if (isActive)
                if (chControl.GetComponent<GameCore.Common.Game.AnimationController>().handRight != null) {
                    var obj = PrefabObject.InstantiatePrefab(
                        "effect_ManiakRage",
                        chControl.GetComponent<GameCore.Common.Game.AnimationController>().handRight.transform
                        );
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    dictOfEffectsRightHand.Add(
                        chControl,
                        obj.transform.GetChild(0).GetComponent<ParticleSystem>()
                        );
                }

        if (dictOfEffectsRightHand.ContainsKey(chControl)) {
            dictOfEffectsRightHand[chControl].transform.parent.SetActiveSafe(true);
            dictOfEffectsRightHand[chControl].enableEmission = isActive;
        }
    }
    #endregion

    #region Events
    #endregion
}
