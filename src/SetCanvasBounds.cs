/*
 * Computes the pixel size of the full-screen area and publishes it through the static
 * ConteinerSize. GetSafeArea returns the whole screen from origin 0,0. Start applies it once if it
 * differs from the last applied rect. ApplySafeArea turns the rect into 0..1 anchors and
 * multiplies their span back by the screen size, so the full screen on a 1920×1080 display gives
 * (1920, 1080).
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{

    /// <summary>
    /// Static and shared by all instances; it stays zero until some instance applies an area.
    /// </summary>
    public static Vector2 ConteinerSize = Vector2.zero;
    /// <summary>
    /// Starts as a zero rect, so the first Start applies the area unless the screen is 0×0.
    /// </summary>
    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    Rect GetSafeArea()
    {
        float realHeight = 0;
        float realWidth = 0;
        return new Rect(realHeight, realWidth, Screen.width, Screen.height);
    }

    void Start()
    {
        var SafeArea = GetSafeArea();
        if (SafeArea != lastSafeArea)
            ApplySafeArea(SafeArea);
    }

    /// <summary>
    /// Dividing by the screen size and multiplying back gives the rect's size. A rect at (100, 0)
    /// of size 800×600 on a 1000×600 screen gives anchors (0.1, 0) to (0.9, 1) and a size of (800,
    /// 600).
    /// </summary>
    public void ApplySafeArea(Rect area)
    {
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        Vector2 sizeRange = anchorMax - anchorMin;
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        ConteinerSize = new Vector2(sizeRange.x * screenSize.x, sizeRange.y * screenSize.y);
        lastSafeArea = area;
    }
}
