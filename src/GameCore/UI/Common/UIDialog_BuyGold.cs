/*
 * Popup that offers the gold pack needed to cover a shortfall. DTO and PopupDialog are set before
 * Start. Start reads a NeededGoldDTO from DTO and fills localized title, text and button caption.
 * InitDialog then wires buy and cancel buttons, and both close the popup through PopupDialog.
 */
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using Prime31;
using Galvaro.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Common
{
  public class UIDialog_BuyGold : MonoBehaviour, IPopupDialogInfo
  {
    [Header(" == ДИАЛОГ ПОКУПКИ ЗОЛОТА == ", order = 1)]
    public UILabel title;
    public UILabel text;
    public GalvaroSimpleButton btnMain;
    public GalvaroSimpleButton btnSecond;

    public IPopupDialog PopupDialog { private get; set; }

    public object DTO { private get; set; }

    private void Start()
    {
      string header = UII2Localize.Inst.GetLocalization("DialogWindow_Header_BuyGold");
      string message = UII2Localize.Inst.GetLocalization("DialogWindow_Text_BuyGold");
      string buttonText = UII2Localize.Inst.GetLocalization("DialogWindow_ButtonYes_BuyGold");
      this.InitDialog(((NeededGoldDTO) this.DTO).NeedGold, header, message, buttonText, ((NeededGoldDTO) this.DTO).OnSuccess);
    }

    /// <summary>
    /// Takes the first GoldShop pack in list order whose goldCount parses to at least neededGold;
    /// e.g. packs 100, 500 and 1200 with 300 needed pick 500. int.Parse throws on a non-numeric
    /// goldCount.
    /// </summary>
    private void InitDialog(int neededGold, string strTitle, string strText, string btnMainText = null, System.Action actionSecond = null)
    {
      PurchaseDataCollector.ProductDataShop currentProductDataShop = null;
      using (List<PurchaseDataCollector.ProductDataShop>.Enumerator enumerator = PurchaseDataCollector.GoldShop.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          PurchaseDataCollector.ProductDataShop current = enumerator.Current;
          if (int.Parse(current.goldCount) >= neededGold)
          {
            currentProductDataShop = current;
            break;
          }
        }
      }
      this.title.text = strTitle;
      // The text format receives the chosen pack's gold count, not the needed amount.
      this.text.text = string.Format(strText, currentProductDataShop.goldCount);
      if (!string.IsNullOrEmpty(btnMainText))
      {
        this.btnMain.gameObject.SetActiveSafe(true);
        // Clearing the handlers first keeps a repeated InitDialog from stacking duplicate click
        // handlers.
        this.btnMain.onClick.Clear();
        UIUniversalButton button = this.btnMain.GetComponent<UIUniversalButton>();
        PurchaseDataCollector.ProductData data = PurchaseDataCollector.GetData(currentProductDataShop.id);
        // A price is shown only when a currency code is known and the product has a nonzero price;
        // otherwise the caption gets an empty string.
        string currencyVal = !string.IsNullOrEmpty(PurchaseDataCollector.ProductData.currency_code) && (data != null && (double) data.price != 0.0) ? data.GetPrice(1f) : string.Empty;
        btnMainText = string.Format(btnMainText, currencyVal);
        button.SetContent(btnMainText, null, null);
        // On buy: start the store purchase for the chosen pack, run the DTO's success callback
        // right after that call returns, then close the popup.
        EventDelegate.Add(this.btnMain.onClick, () =>
         {
           if (currentProductDataShop == null)
             return;
           UILogList.Log("BUY = " + currentProductDataShop.id, UILogList.Tag.Purchase, true);
           AudioManager.Play("menu_click", 0.0f, true);
           IAPModule_v02.PurchaseProduct(currentProductDataShop.id, string.Empty, !ActionManager.Instance.PaymentsOn);
           if (actionSecond != null)
             actionSecond();
           this.PopupDialog.Destroy();
         });
        this.btnSecond.gameObject.SetActiveSafe(true);
        this.btnSecond.onClick.Clear();
        EventDelegate.Add(this.btnSecond.onClick, () =>
         {
           AudioManager.Play("menu_click", 0.0f, true);
           this.PopupDialog.Destroy();
         });
      }
      else
      {
        // Without a main caption both buttons are hidden.
        this.btnMain.gameObject.SetActiveSafe(false);
        this.btnSecond.gameObject.SetActiveSafe(false);
      }
    }
  }
}
