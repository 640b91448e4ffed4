/*
 * Holds materials that NGUIParticle collects when scanning its hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Animations
{
    public class NGUIParticleMaterial : MonoBehaviour
    {
        public List<Material> listOfMaterials = new List<Material>();
    }
}
