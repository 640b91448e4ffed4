/*
 * Handles the Escape key once per frame. After a click sound, a press is ignored while either ad
 * view is shown; otherwise it closes an open tooltip, or else a non-priority popup. Only when
 * neither closes does it hand control to StateMachine.BackButtonAction.
 */
using GameCore.Common;
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager;
using GameCore.Common.AudioSystem;

/// <summary>
/// Перехватывать кнопку escape и назад на android устройства, и имитировать, и передает управление в конкретный AppState
/// </summary>
public class BackButtonAction : MonoBehaviour
{
    private float lastClick;

    void Update()
    {
        // Presses less than 0.25 s of real time after the last handled one are dropped;
        // realtimeSinceStartup keeps counting even when timeScale is zero.
        if (Input.GetKeyDown(KeyCode.Escape) && Time.realtimeSinceStartup - lastClick > 0.25f)
        {
            lastClick = Time.realtimeSinceStartup;
            AudioManager.Play(AudioList.MenuClick);
            if(AdsController.inst.videoPlayer.gameObject.activeInHierarchy || AdsController.inst.cardHeroesAd.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Cards ads showing");
            }
            else if (TooltipManager.isActive)
            {
                TooltipManager.instance.CloseBubble();
            }
            else if (!PopupManager.Instance.CloseNonPriorityPopupDialog())
            {
                StateMachine.BackButtonAction();
            }
        }
    }
}
