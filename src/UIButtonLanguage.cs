/*
 * Language picker button: Init shows the language name and, on click, stores that language's code
 * in ActionManager and notifies LanguageChange subscribers.
 */
using GameCore.Common;
using UnityEngine;

public class UIButtonLanguage : MonoBehaviour
{
  /// <summary>
  /// Static, so one subscriber list serves every language button; the call is skipped when it is
  /// null.
  /// </summary>
  public static LanguageChangeDelegate LanguageChange;
  public UIButton btn;
  public UILabel languageField;
  public string language;

  public void Init(string language)
  {
    this.language = language;
    this.languageField.text = language;
    // The handler captures the Init argument, so later changes to the language field do not affect
    // it.
    EventDelegate.Add(this.btn.onClick, (EventDelegate.Callback) (() =>
     {
       ActionManager.Language = I2.Loc.LocalizationManager.GetLanguageDataByName(language).Code;
       if (UIButtonLanguage.LanguageChange == null)
         return;
       UIButtonLanguage.LanguageChange();
     }));
  }
}
