using GameCore.Data;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// Checks a player's move for a frame against the world (walls, steps) and returns the move
    /// that is possible; apply also moves the player's view. The form with controllerRef keeps the
    /// physics controller it looked up between calls.
    /// </summary>
    public interface IMovementValidator
    {
        Point ValidateMovement(PlayerObject player, Point movement, float deltaTime, bool apply);

        Point ValidateMovement(PlayerObject player, Point movement, float deltaTime, bool apply, ref object controllerRef);
    }
}
