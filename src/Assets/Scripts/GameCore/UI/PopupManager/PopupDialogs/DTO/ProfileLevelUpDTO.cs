/*
 * Holds one settable integer level and has no behaviour.
 */
namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class ProfileLevelUpDTO
    {
        public int Level { get; set; }
    }
}
