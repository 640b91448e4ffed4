using UnityEngine;

/// <summary>
/// Quits the application when the Escape key is pressed; Unity also reports the Android back key as
/// Escape.
/// </summary>
public class QuitOnEscapeOrBack : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
