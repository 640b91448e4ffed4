using UnityEngine;

/// <summary>
/// Draws a centred connection overlay each GUI pass and switches itself off once a room is joined.
/// </summary>
public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;

    private void OnGUI()
    {
        if (this.Skin != null)
        {
            GUI.skin = this.Skin;
        }

        float width = 400;
        float height = 100;
        Rect area = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);

        GUILayout.BeginArea(area, GUI.skin.box);
        // The active skin needs at least one custom style, or indexing customStyles fails.
        GUILayout.Label("Connecting" + this.GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);
        GUILayout.EndArea();

        // Disabling the component stops OnGUI, so the overlay disappears for good after joining.
        if (PhotonNetwork.inRoom)
        {
            this.enabled = false;
        }
    }

    private string GetConnectingDots()
    {
        string dots = string.Empty;

        // Cycles through 0 to 3 dots, three steps a second. At 1.0 s, 3 % 4 gives 3 dots. At 1.5
        // s, 4.5 % 4 gives 0.
        int dotCount = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3 % 4);
        for (int i = 0; i < dotCount; i++)
        {
            dots += " .";
        }

        return dots;
    }
}
