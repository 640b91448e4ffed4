/*
 * Holds two settable integers, a character id and a level.
 */
namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class LevelUpDTO
    {
        public int CharId { get; set; }
        public int Level { get; set; }
    }
}
