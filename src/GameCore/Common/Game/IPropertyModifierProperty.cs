using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// Modifies character properties (a factor); null for a property it does not modify.
    /// </summary>
    public interface IPropertyModifierProperty : IPropertyCarrier
    {
        ICell<float> GetPropertyModifier(CharacterPropertyEnum property);
    }
}
