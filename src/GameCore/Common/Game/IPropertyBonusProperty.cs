using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// Adds to character properties; null for a property it does not add to.
    /// </summary>
    public interface IPropertyBonusProperty : IPropertyCarrier
    {
        ICell<float> GetPropertyBonus(CharacterPropertyEnum property);
    }
}
