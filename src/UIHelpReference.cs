/*
 * Help popup that explains either a character's rank (league) or level, chosen by
 * PopupDialog.Type. Start reads the character from a HelpReferenceDTO. Init picks an icon by role
 * and type, builds localized text, sizes the background, positions the frame and sets the header
 * and number. It then starts a coroutine that resets the scroll view once layout settles.
 * PopupDialog must be assigned before Start because Init reads its Type.
 */
using System.Collections;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Data;
using GameCore.UI;
using UnityEngine;

public class UIHelpReference : MonoBehaviour, GameCore.UI.Common.IUIPopUpWindow, IPopupDialogInfo
{
    [SerializeField] private UILabel labelDescription;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private TweenScale tweenScaler;

    [SerializeField] private UILabel header;
    [SerializeField] private UILabel headerLevel;
    [SerializeField] private UIButton btnClouse;

    [Header("Cпрайты", order = 1)] [SerializeField] private GameObject levelIconSurvivor;
    [SerializeField] private GameObject       levelIconManiac;
    [SerializeField] private GameObject       rangIconSurvivor;
    [SerializeField] private GameObject       rangIconManiac;

    [SerializeField] private Transform  newFrame;
    [SerializeField] private UI2DSprite bgSprite;

    public IPopupDialog PopupDialog { private get; set; }
    public object DTO { private get; set; }
    private void Start()
    {
        Init(((HelpReferenceDTO)DTO).Character);
    }

    private void Init(ICharacter character)
    {
        var role = character.Role;

        var lvlOrRang = 0;
        var str = string.Empty;
        var headerText = string.Empty;


        // At most one icon is active, since each needs its own role and type pair; any other type
        // hides all four.
        levelIconSurvivor.SetActiveSafe(
            role == Role.Survivor && PopupDialog.Type == PopupType.HelpOfLevel);
        levelIconManiac.SetActiveSafe(
            role == Role.Maniac && PopupDialog.Type == PopupType.HelpOfLevel);
        rangIconSurvivor.SetActiveSafe(
            role == Role.Survivor && PopupDialog.Type == PopupType.HelpOfRank);
        rangIconManiac.SetActiveSafe(
            role == Role.Maniac && PopupDialog.Type == PopupType.HelpOfRank);

        switch (PopupDialog.Type)
        {
            case PopupType.HelpOfRank:

                // The league value indexes Config.Inst.Leagues directly, so it must be a valid
                // index into that collection.
                lvlOrRang = character.League.value;

                var league = Config.Inst.Leagues[lvlOrRang];

                var description = UII2Localize.Inst.GetLocalization("HelpReference_Rang_Description1");
                // The first rank paragraph is a template filled with the league's incExp, inc2Exp
                // and decExp. Three more paragraphs follow, each after a blank line.
                str =                  string.Format(description, league.incExp, league.inc2Exp, league.decExp);
                str += "\n \n" + UII2Localize.Inst.GetLocalization("HelpReference_Rang_Description2");
                str += "\n \n" + UII2Localize.Inst.GetLocalization("HelpReference_Rang_Description3");
                str += "\n \n" + UII2Localize.Inst.GetLocalization("HelpReference_Rang_Description4");

                headerText            = "HelpReference_Rang";
                // The rank layout is 100 units taller than the level layout (663 vs 563), and its
                // frame sits 50 units higher (49 vs -1).
                bgSprite.width        = 1239;
                bgSprite.height       = 663;
                newFrame.localPosition = new Vector3(0, 49);

                break;

            case PopupType.HelpOfLevel:

                lvlOrRang = character.Level.value;

                str = UII2Localize.Inst.GetLocalization("HelpReference_Level_Description");

                headerText             = "HelpReference_Level";
                bgSprite.width         = 1239;
                bgSprite.height        = 563;
                newFrame.localPosition = new Vector3(0, -1);

                break;
        }

        labelDescription.text = str;
        header.text           = UII2Localize.Inst.GetLocalization(headerText);

        // Shows the league number for rank help and the level for level help.
        headerLevel.text = lvlOrRang + string.Empty;

        StartCoroutine(WaitScroll());
    }

    /// <summary>
    /// Waits two frames so labels and layout update before resetting the scroll view and scrollbar,
    /// then two more before setting the scrollbar to value 0.
    /// </summary>
    private IEnumerator WaitScroll()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        scrollView.ResetPosition();
        scrollView.verticalScrollBar.Start();
        scrollView.GetComponent<Galvaro.Tools.Fixers.Galvaro_ScrollHelper>().UpdateTransform();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        scrollView.verticalScrollBar.Set(0f, true);
    }
}
