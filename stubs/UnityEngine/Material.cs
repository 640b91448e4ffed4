// Stand-in for the Unity engine (assets): a material, keeping its shader, texture, render queue and the
// values set on it (nothing is drawn here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, float> pair in source.m_Floats)
                m_Floats[pair.Key] = pair.Value;
        }

        Material()
        {
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }

        public int renderQueue { get; set; }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        // Interpolates the float values of two materials into this one (t clamped to 0..1).
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            foreach (KeyValuePair<string, float> pair in end.m_Floats)
            {
                float from;
                if (!start.m_Floats.TryGetValue(pair.Key, out from)) from = pair.Value;
                m_Floats[pair.Key] = from + (pair.Value - from) * t;
            }
        }
    }
}
