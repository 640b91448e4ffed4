using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's repair item (nippers, tool box), used through UseRepairItemAbility.
    /// </summary>
    public abstract class RepairItem : BaseItem
    {
        protected RepairItem(ItemData data) : base(data)
        {
        }
    }
}
