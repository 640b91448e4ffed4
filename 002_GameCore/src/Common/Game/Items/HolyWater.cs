using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's flask thrown at the maniac (used through UseHolyWaterAbility); it starts the HolyWaterEffect.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Items/HolyWater.cs:9 (the older version, on the older ConsumableItemAutocast); port them onto this base.
    public class HolyWater : BaseItem
    {
        public HolyWater(ItemData data) : base(data)
        {
        }
    }
}
