using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that disguises it as a survivor (AncientMaskEffect) for its duration.
    /// </summary>
    // Rules: no older version; the AncientMaskEffect holds the disguise (charaId).
    public class AncientMask : BaseItem
    {
        public AncientMask(ItemData data) : base(data)
        {
        }
    }
}
