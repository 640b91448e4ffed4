using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A caged survivor's item that unlocks its cage (used through UseUnlockItemAbility).
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Common/Game/Items/Lockpick.cs:8 (the older version, on the older BaseItem); port them onto this base.
    public class Lockpick : BaseItem
    {
        public Lockpick(ItemData data) : base(data)
        {
        }
    }
}
