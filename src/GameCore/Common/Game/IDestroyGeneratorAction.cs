namespace GameCore.Common.Game
{
    /// <summary>
    /// Destroying a generator (DestroyGenerator), allowed through IAllowProperty.
    /// </summary>
    public interface IDestroyGeneratorAction
    {
    }
}
