/*
 * Keeps a particle effect's render queue in step with an NGUI widget so it draws in the widget's
 * order. Start hooks the widget's render callback. It then either clones the particle renderer's
 * material or, when parseMaterials is set, collects materials from NGUIParticleMaterial components
 * in the hierarchy. OnRenderCall copies the widget material's renderQueue onto them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Animations
{
    public class NGUIParticle : MonoBehaviour
    {
        private UIWidget widget;
        private Material material;
        public bool parseMaterials;
        public List<Material> materialsInParticle = new List<Material>();

        private void Start()
        {
            widget = gameObject.GetComponent<UIWidget>();
            if (widget != null)
            {
                // Plain assignment replaces any callbacks already on the widget.
                widget.onChange = OnChangeCall;
                widget.onRender = OnRenderCall;
            }
            var sys = GetComponent<ParticleSystemRenderer>();
            if (sys != null && sys.material != null)
            {
                // The copy is changed instead of the shared material, so other users of that
                // material keep their queue.
                material = new Material(sys.material);
                sys.material = material;
            }
            else
            {
                if (parseMaterials)
                    ParseMaterials(transform);
            }
        }

        private void ParseMaterials(Transform tr)
        {
            // search materials mask
            NGUIParticleMaterial maskmaterial = tr.GetComponent<NGUIParticleMaterial>();
            if (maskmaterial != null)
            {
                foreach (var material in maskmaterial.listOfMaterials)
                {
                    materialsInParticle.Add(material);
                }
            }

            // parse children
            foreach (Transform t in tr)
            {
                // Recurses through every descendant, collecting from each NGUIParticleMaterial it
                // finds.
                ParseMaterials(t);
            }
        }

        private void OnChangeCall()
        {
        }

        private void OnRenderCall(Material mat)
        {
            if (mat != null && material != null)
            {
                material.renderQueue = mat.renderQueue;
            }
            else if (mat != null && materialsInParticle.Count > 0)
            {
                for (var i = 0; i < materialsInParticle.Count; ++i)
                    materialsInParticle[i].renderQueue = mat.renderQueue;
            }
        }
    }
}
