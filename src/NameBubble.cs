/*
 * Shows a player's name with a tail that follows a target, and fades the label and tail colors
 * with two tweens. InitBubble sets the text, shows the bubble and resets both colors to
 * startColor; SetColor and DisableName set the tweens' colors and restart them from the start.
 */
using Galvaro.Tools;
using UnityEngine;
using GameCore.UI.Common.Gizmos;

public class NameBubble : MonoBehaviour
{
    public UI2DSprite tail;
    public UILabel label;
    public Color startColor;
    public Color disableColor;
    [HideInInspector]
    public UIFollowTarget followTarget;

    [Header(" == Tweens == ", order = 1)]
    public TweenColor textColor;
    public TweenColor tailColor;

    public void InitBubble(string name, Transform target)
    {
        label.text = name;
        ReactiveUI.SetActiveSafe(gameObject, true);
        SetTarget(target);

        label.color = startColor;
        tail.color = startColor;
    }

    public void SetTarget(Transform targetPosition)
    {
        if (followTarget == null)
        {
            followTarget = GetComponent<UIFollowTarget>();
        }
        followTarget.target = targetPosition;
    }

    public void SetColor(Color from, Color to)
    {
        textColor.to = to;
        tailColor.to = to;

        textColor.from = from;
        tailColor.from = from;

        GalvaroTweensAnimator.PlayFormStart(textColor, tailColor);
    }

    public void DisableName()
    {
        // The text fades from the tail's previous target color, while the tail's own start color
        // stays as the last SetColor left it.
        textColor.from = tailColor.to;

        textColor.to = disableColor;
        tailColor.to = disableColor;

        GalvaroTweensAnimator.PlayFormStart(textColor, tailColor);
    }
}
