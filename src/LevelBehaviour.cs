using GameCore.Common.Game;
using GameCore.Prefabs;
using GameCore.UI.Map;
using UnityEngine;

/// <summary>
/// Scene object of a map with the match views' shared settings: the camera's follow behaviour,
/// the footstep marks, the prefab of a dropped item's view and the door opening time.
/// </summary>
public class LevelBehaviour : MonoBehaviour
{
    public FollowPlayerController FollowPlayer;
    public Steps steps;
    public DropView drop;

    /// <summary>
    /// Seconds a door takes to open.
    /// </summary>
    public float doorOpenTime;
}
