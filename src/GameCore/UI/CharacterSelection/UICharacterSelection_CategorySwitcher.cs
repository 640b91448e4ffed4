/*
 * Drives the four tabs of the character selection screen (items, parameters, skills, info) through
 * one private state property. Button clicks wired in Awake, PrepareButtons and
 * SetStateForLockCharacter all set that property. Its setter hides every tab's object list, clears
 * the header, shows the chosen list, writes the header and restyles the tab buttons. The
 * Parameters header shows the selected character's name and level through a live binding kept in
 * _selectedCharFrameConnections. That binding is dropped whenever the tab or the selected
 * character frame changes, and PrepareText rebuilds it. Items is entered only when the selected
 * character is unlocked.
 */
using GameCore.UI;
using I2.Loc;
using ResourceCollection;
using Galvaro.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
  public class UICharacterSelection_CategorySwitcher : MonoBehaviour
  {
    [Header(" == Кнопки категорий == ", order = 1)]
    public GalvaroSimpleButton btnItems;
    public GalvaroSimpleButton btnParameters;
    public GalvaroSimpleButton btnSkills;
    public GalvaroSimpleButton btnInfo;
    /// <summary>
    /// Tab buttons listed here keep their look: SetBtnState returns early for them, so their
    /// sprite, icons and label colour are never switched.
    /// </summary>
    public List<GalvaroSimpleButton> btnsDontChangeColor = new List<GalvaroSimpleButton>();
    /// <summary>
    /// Shared header for all tabs; the setter clears both its localisation term and its text before
    /// each tab writes its own.
    /// </summary>
    public UILabel headerLabel;
    [Header(" == Спрайты == ", order = 1)]
    public UI2DSprite sprFolderActive;
    public UI2DSprite sprFolderDisactive;
    private const string colorBlueName = "#889ab0";
    /// <summary>
    /// Label colour of unselected tabs, parsed in Awake from the hex literal; the selected tab uses
    /// white.
    /// </summary>
    private Color color;
    /// <summary>
    /// Holds the characterSelected subscription for the object's whole life; it is disposed only in
    /// OnDestroy.
    /// </summary>
    private ConnectionCollector _connections = new ConnectionCollector();
    /// <summary>
    /// Holds only the Parameters header's level binding, so it can be dropped on every tab or
    /// character change without touching the other subscription.
    /// </summary>
    private ConnectionCollector _selectedCharFrameConnections = new ConnectionCollector();
    /// <summary>
    /// Starts at None, so the first real tab assignment always differs and runs the full setter.
    /// </summary>
    private UICharacterSelection_CategorySwitcher.States stateValue = UICharacterSelection_CategorySwitcher.States.None;
    [Header(" == Списки элементов инвенторя == ", order = 1)]
    public List<GameObject> listElementsItems = new List<GameObject>();
    [Header(" == Списки элементов параметров == ", order = 1)]
    public List<GameObject> listElementsParametrs = new List<GameObject>();
    [Header(" == Списки элементов скилов == ", order = 1)]
    public List<GameObject> listElementsSkills = new List<GameObject>();
    [Header(" == Списки элементов скилов == ", order = 1)]
    public List<GameObject> listElementsInfo = new List<GameObject>();

    /// <summary>
    /// Looked up on every access from the main selection screen's GameObject, so this component
    /// must sit on that same object.
    /// </summary>
    public static UICharacterSelection_CategorySwitcher instance
    {
      get
      {
        return UICharacterSelection.instance.GetComponent<UICharacterSelection_CategorySwitcher>();
      }
    }

    /// <summary>
    /// Shows the items tab button (its parent object) and opens Items for an unlocked character,
    /// Parameters otherwise. If the chosen tab is already current, the setter returns early and
    /// neither lists nor header are refreshed.
    /// </summary>
    public void PrepareButtons()
    {
      GameCore.Data.ICharacter soloCharacter = GameCore.Data.Profile.Inst.value.Characters.SelectedCharacter.value;
      this.GetBtnObj(this.btnItems).SetActiveSafe(true);
      if (soloCharacter.Unlocked.value)
        this.state = UICharacterSelection_CategorySwitcher.States.Items;
      else
        this.state = UICharacterSelection_CategorySwitcher.States.Parameters;
    }

    public void SwitchStateToParametrs()
    {
      this.state = UICharacterSelection_CategorySwitcher.States.Skills;
    }

    private void Awake()
    {
      // Locked characters cannot open Items: the click shows a localized tooltip 30 units above
      // the button and plays the blocked sound instead of changing tab.
      EventDelegate.Add(this.btnItems.onClick, () =>
       {
         GameCore.Data.ICharacter soloCharacter = GameCore.Data.Profile.Inst.value.Characters.SelectedCharacter.value;
         if (soloCharacter.Unlocked.value)
         {
           GameCore.Common.AudioSystem.AudioManager.Play("menu_click", 0.0f, true);
           this.state = UICharacterSelection_CategorySwitcher.States.Items;
         }
         else
         {
           string localization = UII2Localize.Inst.GetLocalization("CharacterSelection_Tooltip_ItemsLock");
           TooltipManager.instance.SetSpeachText(this.btnItems.gameObject, localization, 0.0f, TooltipManager.BubbleDir.Up_HorizontalAuto, new Vector3(0.0f, 30f), false);
           GameCore.Common.AudioSystem.AudioManager.Play("menu_blocked", 0.0f, true);
         }
       });
      EventDelegate.Add(this.btnParameters.onClick, () =>
       {
         GameCore.Common.AudioSystem.AudioManager.Play("menu_click", 0.0f, true);
         this.state = UICharacterSelection_CategorySwitcher.States.Parameters;
       });
      EventDelegate.Add(this.btnSkills.onClick, () =>
       {
         GameCore.Common.AudioSystem.AudioManager.Play("menu_click", 0.0f, true);
         this.state = UICharacterSelection_CategorySwitcher.States.Skills;
       });
      EventDelegate.Add(this.btnInfo.onClick, () =>
       {
         GameCore.Common.AudioSystem.AudioManager.Play("menu_click", 0.0f, true);
         this.state = UICharacterSelection_CategorySwitcher.States.Info;
       });
      ColorUtility.TryParseHtmlString("#889ab0", out this.color);
      // Registered with High priority and kept in _connections until OnDestroy.
      UICharacterSelection.characterSelected.Bind<UICharacterSelection_CharacterFrame>(this.OnCharacterFrameChanged, Priority.High).AddTo(this._connections);
    }

    /// <summary>
    /// Drops the previous character's level binding first, so the header never keeps following the
    /// old character; a new binding is made only while Parameters is open.
    /// </summary>
    private void OnCharacterFrameChanged(UICharacterSelection_CharacterFrame frame)
    {
      this._selectedCharFrameConnections.Dispose();
      if (this.state != UICharacterSelection_CategorySwitcher.States.Parameters)
        return;
      this.PrepareText();
    }

    private UICharacterSelection_CategorySwitcher.States state
    {
      get
      {
        return this.stateValue;
      }
      set
      {
        // Assigning the current value returns at once, so reselecting the open tab neither repeats
        // the hide/show work nor rebinds the header.
        if (value == this.stateValue)
          return;
        // stateValue must be written before the switch: the Parameters case calls PrepareText,
        // which checks state and would otherwise return without binding.
        this.stateValue = value;
        this._selectedCharFrameConnections.Dispose();
        // Every tab's objects are hidden first; only the chosen tab's list is shown again below.
        using (List<GameObject>.Enumerator enumerator = this.listElementsItems.GetEnumerator())
        {
          while (enumerator.MoveNext())
            enumerator.Current.SetActiveSafe(false);
        }
        using (List<GameObject>.Enumerator enumerator = this.listElementsParametrs.GetEnumerator())
        {
          while (enumerator.MoveNext())
            enumerator.Current.SetActiveSafe(false);
        }
        using (List<GameObject>.Enumerator enumerator = this.listElementsSkills.GetEnumerator())
        {
          while (enumerator.MoveNext())
            enumerator.Current.SetActiveSafe(false);
        }
        using (List<GameObject>.Enumerator enumerator = this.listElementsInfo.GetEnumerator())
        {
          while (enumerator.MoveNext())
            enumerator.Current.SetActiveSafe(false);
        }
        // Term and text are both cleared, so a tab that sets neither, such as Info, shows an empty
        // header.
        this.headerLabel.GetComponent<Localize>().SetTerm((string) null);
        this.headerLabel.text = string.Empty;
        switch (this.stateValue)
        {
          case UICharacterSelection_CategorySwitcher.States.Items:
            this.headerLabel.GetComponent<Localize>().SetTerm("CharcaterSelection_Tab_Stock");
            using (List<GameObject>.Enumerator enumerator = this.listElementsItems.GetEnumerator())
            {
              while (enumerator.MoveNext())
                enumerator.Current.SetActiveSafe(true);
              break;
            }
          case UICharacterSelection_CategorySwitcher.States.Parameters:
            this.PrepareText();
            using (List<GameObject>.Enumerator enumerator = this.listElementsParametrs.GetEnumerator())
            {
              while (enumerator.MoveNext())
                enumerator.Current.SetActiveSafe(true);
              break;
            }
          case UICharacterSelection_CategorySwitcher.States.Skills:
            this.headerLabel.GetComponent<Localize>().SetTerm("CharcaterSelection_Tab_Skills");
            using (List<GameObject>.Enumerator enumerator = this.listElementsSkills.GetEnumerator())
            {
              while (enumerator.MoveNext())
              {
                GameObject current = enumerator.Current;
                current.SetActive(true);
                UICharacterSelection_Skills component = current.GetComponent<UICharacterSelection_Skills>();
                // Only skill components whose popup is currently open get UpdatePopup, so an open
                // popup reflects the current character.
                if ((Object) component != (Object) null && component.popup.gameObject.activeSelf)
                  component.UpdatePopup();
              }
            }
            // Requires a non-empty skills list whose first object carries a
            // UICharacterSelection_Skills component, otherwise this line throws.
            this.listElementsSkills[0].GetComponent<UICharacterSelection_Skills>().ForceUpdateTree();
            break;
          case UICharacterSelection_CategorySwitcher.States.Info:
            this.headerLabel.text = string.Empty;
            using (List<GameObject>.Enumerator enumerator = this.listElementsInfo.GetEnumerator())
            {
              while (enumerator.MoveNext())
                enumerator.Current.SetActive(true);
              break;
            }
        }
        // Exactly one tab button gets the active look; if state becomes None, all four get the
        // inactive look.
        this.SetBtnState(this.btnItems, this.stateValue == UICharacterSelection_CategorySwitcher.States.Items);
        this.SetBtnState(this.btnSkills, this.stateValue == UICharacterSelection_CategorySwitcher.States.Skills);
        this.SetBtnState(this.btnParameters, this.stateValue == UICharacterSelection_CategorySwitcher.States.Parameters);
        this.SetBtnState(this.btnInfo, this.stateValue == UICharacterSelection_CategorySwitcher.States.Info);
      }
    }

    /// <summary>
    /// Tab buttons sit under a parent object that carries the folder sprite and icons; that parent
    /// is what gets shown or hidden.
    /// </summary>
    private GameObject GetBtnObj(GalvaroSimpleButton btn)
    {
      return btn.transform.parent.gameObject;
    }

    /// <summary>
    /// Refreshes the header (which only takes effect on Parameters) and moves away from Items, the
    /// tab a locked character may not use.
    /// </summary>
    public void SetStateForLockCharacter()
    {
      this.PrepareText();
      if (this.state != UICharacterSelection_CategorySwitcher.States.Items)
        return;
      this.state = UICharacterSelection_CategorySwitcher.States.Parameters;
    }

    /// <summary>
    /// Builds the header as the localized short name, a comma and the localized level format filled
    /// with the current level; e.g. name X, format "Level {0}" and level 3 give "X, Level 3". The
    /// binding rewrites the header on each Level change. It is disposed first, so only one such
    /// binding exists at a time.
    /// </summary>
    public void PrepareText()
    {
      if (this.state != UICharacterSelection_CategorySwitcher.States.Parameters)
        return;
      this._selectedCharFrameConnections.Dispose();
      GameCore.Data.ICharacter character = GameCore.Data.Profile.Inst.value.Characters.SelectedCharacter.value;
      CharacterDescription.DescriptionChar charInfoToId = ResourceCollection.CharacterDescription.Instance.GetCharInfoToId(character.Id);
      string name = UII2Localize.Inst.GetLocalization(charInfoToId.tagShortName);
      string level = UII2Localize.Inst.GetLocalization("UIBlockResearch_upgradeLevel");
      character.Level.Bind(
        val =>
        {
          string str = string.Format(level, val);
          this.headerLabel.text = name + ", " + str;
        }, Priority.High).AddTo(this._selectedCharFrameConnections);
    }

    /// <summary>
    /// Expects the button's parent to have a UI2DSprite and children named EnableIco, DisableIco
    /// and Label. Active shows EnableIco and a white label; inactive shows DisableIco and the
    /// colour parsed in Awake.
    /// </summary>
    private void SetBtnState(GalvaroSimpleButton btn, bool isActive)
    {
      if (this.btnsDontChangeColor.Contains(btn))
        return;
      btn.transform.parent.GetComponent<UI2DSprite>().sprite2D = !isActive ? this.sprFolderDisactive.sprite2D : this.sprFolderActive.sprite2D;
      btn.transform.parent.Find("EnableIco").gameObject.SetActiveSafe(isActive);
      btn.transform.parent.Find("DisableIco").gameObject.SetActiveSafe(!isActive);
      btn.transform.parent.Find("Label").GetComponent<UILabel>().color = !isActive ? this.color : Color.white;
    }

    /// <summary>
    /// Both collectors are disposed so neither the selection subscription nor a level binding
    /// outlives this object.
    /// </summary>
    private void OnDestroy()
    {
      this._connections.Dispose();
      this._selectedCharFrameConnections.Dispose();
    }

    private enum States
    {
      None,
      Items,
      Parameters,
      Skills,
      Shop,
      Info,
    }
  }
}
