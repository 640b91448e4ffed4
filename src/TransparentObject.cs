/*
 * Fades an object's materials toward targetAlpha. AddRenderer records each material along with its
 * original shader. SetAlpha swaps in the level's alpha shader below 0.97 and restores the original
 * shader at or above it. A coroutine started in Start lerps currentAlpha toward targetAlpha every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using GameSimulation;
using UnityEngine;

public class TransparentObject : MonoBehaviour
{
    private struct MaterialInfo
    {
        public Material Material;
        public Shader DefaultShader;
    }

    List<Renderer> renderers = new List<Renderer>();
    List<MaterialInfo> materials = new List<MaterialInfo>();
    Material _mat;

    public float alphaDamping = 8f;

    public float currentAlpha = 1f;

    public float targetAlpha;
    public bool disable;
    public bool started = false;

    public void Init(Renderer rend = null)
    {
        if (rend != null)
        {
            AddRenderer(rend);
        }
        SetAlpha(1);
    }

    public void AddRenderer(Renderer rend)
    {
        renderers.Add(rend);
        // Renderer.materials returns per-renderer instances, so shader changes here do not touch
        // shared assets.
        var mats = rend.materials;
        for (int j = 0, jmax = mats.Length; j < jmax; j++)
        {
            materials.Add(new MaterialInfo()
            {
                Material = mats[j],
                DefaultShader = mats[j].shader
            });
        }
    }

    public void SetAlpha(float alpha)
    {
        currentAlpha = alpha;

        for (int i = 0, imax = materials.Count; i < imax; i++)
        {
            _mat = materials[i].Material;
            _mat.shader = (alpha < 0.97f) ?
                LevelController.instance.mobileDiffuseAlpha : materials[i].DefaultShader;
            if (alpha < 0.97f)
                _mat.SetFloat("_Alpha", currentAlpha);

        }
        if (disable)
        {
            for (int i = 0, imax = renderers.Count; i < imax; i++)
                renderers[i].enabled = (alpha > 0.1f);
        }

    }

    void Start()
    {
        started = true;
        StartCoroutine(CheckVisibility());
    }

    IEnumerator CheckVisibility()
    {
        while (started)
        {
            if (Mathf.Abs(targetAlpha - currentAlpha) > float.Epsilon)
                SetAlpha(Mathf.Lerp(currentAlpha, targetAlpha, alphaDamping * Time.deltaTime));
            yield return new WaitForEndOfFrame();
        }
    }
}
