// Stand-in for NGUI: UIWidgetContainer, the base of NGUI's interactive scripts.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
