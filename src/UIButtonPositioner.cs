/*
 * Lays out a main label, an icon and a second label in one row centred across a button, and
 * recomputes the layout whenever any of the three widgets changes.
 */
using UnityEngine;

public class UIButtonPositioner : MonoBehaviour
{
    public float offsetIcon;
    [SerializeField]
    UIWidget mainText;
    [SerializeField]
    UIWidget icon;
    [SerializeField]
    UIWidget secondText;
    [SerializeField]
    UIWidget button;

    Vector2 offset;
    float xOffset;
    public float offsetYIcon = 20;
    float yOffset;
    void Awake() {
        // Bottom-left pivots make each localPosition the widget's bottom-left corner, which the
        // offsets below rely on.
        mainText.pivot = UIWidget.Pivot.BottomLeft;
        icon.pivot = UIWidget.Pivot.BottomLeft;
        secondText.pivot = UIWidget.Pivot.BottomLeft;
        mainText.onChange = UpdatePositionLabel;
        icon.onChange = UpdatePositionLabel;
        secondText.onChange = UpdatePositionLabel;
    }

    void UpdatePositionLabel()
    {
        // Takes the width the row leaves free, halves it and shifts it left by half the button
        // width. A button 200 wide with widths 60, 20 and 40 and offsetIcon 10 gives x = 70/2 -
        // 100 = -65, so the row spans -65 to 65.
        float x = button.width - (mainText.width + icon.width + secondText.width + offsetIcon);
        x = x/2 - button.width/2;
        float y = -mainText.height/2;
        offset = new Vector2(x,y);
        mainText.transform.localPosition = offset;
        xOffset = mainText.width + offsetIcon;
        // The icon is lowered by offsetYIcon from the text's bottom line.
        icon.transform.localPosition = offset + Vector2.right * xOffset + Vector2.down* offsetYIcon;
        xOffset += icon.width;
        secondText.transform.localPosition = offset + Vector2.right * xOffset;
    }
}
