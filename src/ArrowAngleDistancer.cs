/*
 * Positions and rotates an arrow on an ellipse around its parent's origin for an angle given in
 * degrees.
 */
using Galvaro.Tools;
using UnityEngine;

public class ArrowAngleDistancer : MonoBehaviour
{
    public UI2DSprite sprArrowSmall;
    public UI2DSprite sprArrowBig;

    public float arrowVerticalDistance;
    /// <summary>
    /// Shared by all instances; zero means not yet computed, so the aspect ratio is read on the
    /// first SetAngle call and capped at 1.5 (a 16:9 screen gives 1.78, kept as 1.5).
    /// </summary>
    static float screenProportion = 0;

    public void SetAngle(float angle)
    {
        if (screenProportion == 0)
        {
            screenProportion = GalvaroComonTool.screenWidth / (float)GalvaroComonTool.screenHeight;
            if (screenProportion > 1.5f)
            {
                screenProportion = 1.5f;
            }
        }

        transform.localPosition = Vector3.right * Mathf.Cos(AngleToRad(angle)) * arrowVerticalDistance*screenProportion + Vector3.up * Mathf.Sin(AngleToRad(angle)) * arrowVerticalDistance;
        transform.localEulerAngles = Vector3.forward * angle;
    }

    float AngleToRad(float angle)
    {
        return angle / 180 * Mathf.PI;
    }
}
