namespace GameCore.UI.Common
{
    /// <summary>
    /// Marks a screen's root component, which the PanelPool registers and switches as a panel.
    /// </summary>
    public interface IUIRootNode
    {
    }
}
