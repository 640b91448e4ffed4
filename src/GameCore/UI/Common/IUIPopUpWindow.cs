namespace GameCore.UI.Common
{
    /// <summary>
    /// Marks a pop-up window's root component, which the PanelPool registers as a pop-up.
    /// </summary>
    public interface IUIPopUpWindow
    {
    }
}
