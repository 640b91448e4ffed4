// Stand-in for the A* Pathfinding Project's Seeker: the component a unit asks for paths.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    /// <summary>Calculates the path on the active AstarPath and calls the callbacks before returning.</summary>
    public Path StartPath(Path p, OnPathDelegate callback = null)
    {
        p.Run(AstarPath.active, callback);
        return p;
    }
}
