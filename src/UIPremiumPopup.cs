/*
 * Popup that hosts a copy of the premium shop panel. Init creates the UIShop_Premium prefab under
 * itself at 95% scale and binds to the profile's premium status. Once premium is active, it starts
 * the rewards screen's WaitAnim(0.5) if that screen is active and enabled, then closes itself
 * through PopupDialog. The subscription is held in Collector and disposed in OnDestroy.
 */
using ZergRush;
using GameCore.Common;
using UnityEngine;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using GameCore.UI.Rewards;
using GameCore.UI.Shop;

using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager;
using Prime31;

public class UIPremiumPopup : MonoBehaviour, IUIPopUpWindow, IPopupDialogInfo
{
    [SerializeField]
    UIShop_Premium prefab;
    UIShop_Premium _premium;
    public IPopupDialog PopupDialog { private get; set; }
    public object DTO { get; set; }

 
    public ConnectionCollector Collector = new ConnectionCollector();

    void Start()
    {
        Init();
    }

    void Init()
    {

        // The copy's own Start runs its Init, which wires the purchase buttons.
        _premium = NGUITools.AddChild(this.gameObject, prefab.gameObject).GetComponent<UIShop_Premium>();
        gameObject.transform.localScale = Vector3.one;
        _premium.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        Profile.Inst.value.PremiumActive.Bind(ifPremium =>
        {
            if (ifPremium)
            {
                var rewards = UIRewards.instance;
                if (rewards.isActiveAndEnabled)
                    rewards.StartCoroutine(rewards.WaitAnim(.5f));
                PopupDialog.Destroy();
            }
        })
        .AddTo(Collector);
    }

    void OnDestroy()
    {
        Collector.Dispose();
    }
}
