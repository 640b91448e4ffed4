using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// Adds to character attributes; null for an attribute it does not add to.
    /// </summary>
    public interface IAttributeBonusProperty : IPropertyCarrier
    {
        ICell<int> GetAttributeBonus(CharacterAttributeEnum attribute);
    }
}
