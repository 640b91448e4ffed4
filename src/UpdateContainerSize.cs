/*
 * Resizes the attached UIWidget to SetCanvasBounds.ConteinerSize one physics step after enabling,
 * or clears its border when that size already matches the screen.
 */
using UnityEngine;
using System.Collections;

public class UpdateContainerSize : MonoBehaviour
{
    private UIWidget _widget = null;

    private void OnEnable()
    {
        _widget = GetComponent<UIWidget>();
        var screenSize = SetCanvasBounds.ConteinerSize;
        _widget.Update();
        StartCoroutine(WaitUpdate(screenSize));
    }

    private IEnumerator WaitUpdate(Vector2 screenSize)
    {
        // The comparison waits one fixed update after enabling.
        yield return new WaitForFixedUpdate();
        if (Screen.width == screenSize.x && Screen.height == screenSize.y)
        {
            _widget.border = Vector4.zero;
        }
        else
        {
            _widget.height = (int)screenSize.y;
            _widget.width = (int)screenSize.x;
        }
    }
}
