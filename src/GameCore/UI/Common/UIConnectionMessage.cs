/*
 * Shows a connection status message on a pooled panel, falling back to a localized default text
 * when no message has been set.
 */
using static GameCore.Common.StateMachine;
using UnityEngine;

namespace GameCore.UI.Common
{
  public class UIConnectionMessage : MonoBehaviour, IUIRootNode
  {
    public UILabel mainLabel;
    private string currentMessage;

    public static UIConnectionMessage inst
    {
      get
      {
        return PanelPool.Get<UIConnectionMessage>();
      }
    }

    private string defaultMessage
    {
      get
      {
        return UII2Localize.Inst.GetLocalization("message_defaultMessage");
      }
    }

    /// <summary>
    /// Refreshing on enable applies a message set while the panel was hidden and re-reads the
    /// default localization.
    /// </summary>
    private void OnEnable()
    {
      this.UpdateText();
    }

    /// <summary>
    /// Passing null returns the label to the default message.
    /// </summary>
    public void Set(string txt)
    {
      this.currentMessage = txt;
      this.UpdateText();
    }

    private void UpdateText()
    {
      if (this.currentMessage != null)
        this.mainLabel.text = this.currentMessage;
      else
        this.mainLabel.text = this.defaultMessage;
    }
  }
}
