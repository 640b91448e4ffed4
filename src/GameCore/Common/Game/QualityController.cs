/*
 * Switches a scene between quality levels saved in PlayerPrefs under "quality". Awake scans the
 * renderers under Root. It gathers materials that use the transparent shader, and renderers whose
 * material uses one of the ground shaders, keeping each renderer's original material. It then
 * applies the saved level. A level is an index into the three bool arrays, which toggle grass,
 * swap transparent materials to the opaque shader, and replace ground materials with the simple
 * one or restore them. Q or Switch cycles levels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game
{
    public class QualityController : MonoBehaviour
    {
        static QualityController _instance = null;
        public GameObject Root;

        public int levels;
        public GameObject grass;
        public Shader TransparentShader;
        public Shader OpaqueShader;
        public Shader[] groundShaders; 
        public Material GroundSimpleMaterial;
        public bool[] grassVisibility;
        public bool[] transparentShaderMode;
        public bool[] groundShaderMode;

        private List<Material> _transparentMaterials = new List<Material>();
        private bool _transparentShader = true;
        private bool _groundShader = true;
        private Dictionary<Renderer, Material> _groundMapMaterials = new Dictionary<Renderer, Material>();
        private Dictionary<Shader, List<Renderer>> _groundMapRenderers = new Dictionary<Shader, List<Renderer>>();
        public static int quality
        {
            // The getter reads _instance even when nothing is stored, to default to the top level;
            // with levels = 3 that is 2.
            get { return PlayerPrefs.GetInt("quality", _instance.levels - 1); }
            set
            {
                var q = value;
                PlayerPrefs.SetInt("quality", q);
                if(_instance != null)
                    _instance.SetQuality(value);
            }
        }

        void Awake()
        {
            _instance = this;
            var renderers = Root.GetComponentsInChildren<Renderer>();

            foreach (var renderer in renderers)
            {
                if (renderer.material.shader == TransparentShader)
                {
                    if (_transparentMaterials.Contains(renderer.material))
                        continue;
                    _transparentMaterials.Add(renderer.material);
                }
                else
                    foreach (var shader in groundShaders)
                        if (renderer.material.shader == shader)
                        {
                            if (!_groundMapRenderers.ContainsKey(shader))
                                _groundMapRenderers.Add(shader, new List<Renderer>());
                            _groundMapRenderers[shader].Add(renderer);
                            // The break below keeps each renderer in one shader list, and Awake
                            // visits each renderer once, so this Add meets no duplicate key.
                            _groundMapMaterials.Add(renderer, renderer.material);
                            break;
                        }
            }
            // Runs once the materials are collected; both flags start true (the materials as
            // loaded), so only a level whose mode differs from true switches them.
            SetQuality(quality);
        }   

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
                Switch();
        }

        public static void Switch()
        {
            // Wraps past the top level: with levels = 3 and quality 2, (2 + 1) % 3 gives 0. The
            // setter saves this and applies it.
            quality = (quality + 1) % _instance.levels;
        }

        private void SetQuality(int quality)
        {
            var index = quality;
            // The index must be valid in all three arrays, so each needs at least levels entries.
            if (grass != null) grass.SetActiveSafe(grassVisibility[index]);
            // Shaders change only when the level's mode differs from the tracked flag, so repeated
            // calls at one level do nothing.
            if (transparentShaderMode[index] != _transparentShader)
            {
                if (transparentShaderMode[index])
                    foreach (var material in _transparentMaterials)
                        material.shader = TransparentShader;
                else
                    foreach (var material in _transparentMaterials)
                        material.shader = OpaqueShader;

                _transparentShader = transparentShaderMode[index];
            }

            if (groundShaderMode[index] != _groundShader)
            {
                if (!groundShaderMode[index])
                    foreach(var renderers in _groundMapRenderers.Values)
                        foreach (var renderer in renderers)
                            renderer.material = GroundSimpleMaterial;
                else
                    foreach(var materialPair in _groundMapMaterials)
                        materialPair.Key.material = materialPair.Value;

                _groundShader = groundShaderMode[index];
            }
        }


        void OnDestroy()
        {
            // Applies the top level before _instance is cleared, after which the setter only saves
            // the value.
            SetQuality(this.levels - 1);
            _instance = null;
        }
    }
}
