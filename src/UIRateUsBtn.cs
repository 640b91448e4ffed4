/*
 * One star button of the rate-us popup. UIRateUs assigns StarCount, and SetButton shows the active
 * sprite object while hiding the inactive one, or the reverse.
 */
using UnityEngine;
using Galvaro.Tools;

public class UIRateUsBtn : MonoBehaviour
{
    public int StarCount;

    [SerializeField] private GameObject _activeSpr;
    [SerializeField] private GameObject _disactiveSpr;

    public GalvaroSimpleButton Button;

    public void SetButton(bool isActive)
    {
        _activeSpr.SetActiveSafe(isActive);
        _disactiveSpr.SetActiveSafe(!isActive);
    }
}
