/*
 * Startup loading bar. SetStage maps each loading stage, plus its progress within that stage, to
 * an overall fill. The SetProgress setter fills the bar and moves a gradient sprite to its leading
 * edge. ChangeHint sets the hint label to a random term from the cached list of terms containing
 * "LoadingScreen_hint_". Inst finds the loader in the scene lazily.
 */
using System.Linq;
using GameCore.Tools;
using I2.Loc;
using UnityEngine;

public class UILoader : MonoBehaviour
{
    /// <summary>
    /// Progress order in SetStage is Begin, Reflection, MainSceneLoading, MainSceneAwaking,
    /// LoadingTextures, LoadingPopupsPrefabs, LoadingPrefabs, WaitingProfile, End; popups fill
    /// before prefabs.
    /// </summary>
    public enum Stages
    {
        Begin,
        Reflection,
        MainSceneLoading,
        MainSceneAwaking,
        LoadingTextures,
        LoadingPrefabs,
        LoadingPopupsPrefabs,
        WaitingProfile,
        End
    }

    [SerializeField]
    private UILabel _hintField;

    [SerializeField]
    private UI2DSprite _progres;

    [SerializeField]
    private UI2DSprite _gradient;

    private static UILoader _inst;

    private static string[] _hints;

    #region public

    public static UILoader Inst
    {
        get
        {
            // Searches the scene on first use and whenever the cached reference is null.
            return _inst ?? (_inst = FindObjectOfType<UILoader>());
        }
    }

    public static string[] Hints
    {
        get
        {
            return _hints ?? (_hints = LocalizationManager.GetTermsList().FindAll(str => str.Contains("LoadingScreen_hint_")).ToArray());
        }
    }

    /// <summary>
    /// Change hint label on spec localization key
    /// </summary>
    public void ChangeHint()
    {
        _hintField.GetComponent<Localize>().SetTerm(Hints.Random());
    }

    #endregion

    #region private

    /// <summary>
    /// Write-only: sets the fill, then places the gradient at fill times bar width, keeping its y;
    /// a fill of 0.5 on a 400-wide bar puts it at x = 200.
    /// </summary>
    public float SetProgress
    {
        set
        {
            _progres.fillAmount = value;
            var width = _progres.fillAmount * _progres.width;
            var heigth = _gradient.transform.localPosition.y;
            _gradient.transform.localPosition = new Vector3(width, heigth);
        }
    }

    /// <summary>
    /// Stages with sub-progress scale it into a band: LoadingTextures at 0.5 gives 0.15 + 0.5 *
    /// 0.25 = 0.275, and LoadingPrefabs runs from 0.75 up to about 0.95.
    /// </summary>
    public static void SetStage(Stages stage, float progress = 0f)
    {
        switch (stage)
        {
            case Stages.Begin:
                Inst.SetProgress = 0f;
                break;
            case Stages.Reflection:
                Inst.SetProgress = 0.02f;
                break;
            case Stages.MainSceneLoading:
                Inst.SetProgress = 0.1f;
                break;
            case Stages.MainSceneAwaking:
                Inst.SetProgress = 0.12f;
                break;
            case Stages.LoadingTextures:
                Inst.SetProgress = 0.15f + progress * 0.25f;
                break;
            case Stages.LoadingPopupsPrefabs:
                Inst.SetProgress = 0.4f + progress * 0.35f;
                break;
            case Stages.LoadingPrefabs:
                Inst.SetProgress = 0.75f + progress * 0.19999999f;
                break;
            case Stages.WaitingProfile:
                Inst.SetProgress = 0.95f;
                break;
            case Stages.End:
                Inst.SetProgress = 1f;
                break;
        }
    }

    #endregion
}
