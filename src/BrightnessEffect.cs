/*
 * Applies brightness and contrast as a full-screen pass. On each rendered frame, OnRenderImage
 * copies both fields into the inherited material and blits the frame through it, so the setters
 * take effect on the next frame, in the editor as well.
 */
using UnityEngine;
using GameCore.UI.ImageEffects;
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Custom/Brightness Effect")]
public class BrightnessEffect : CameraImageEffect
{
    [Range(0.0f, 2f)]
    public float _Brightness = 1f;

    [Range(0.0f, 2f)]
    public float _Contrast = 1f;

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{    
	    mat.SetFloat("_Brightness", _Brightness);
		mat.SetFloat("_Contrast", _Contrast);
        Graphics.Blit(source, destination, mat);        
	}

    public void SetBrightness(float value)
    {
        _Brightness = value;
    }
    public void SetContrast(float value)
    {
        _Contrast = value;
    }
}
