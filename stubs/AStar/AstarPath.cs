// Stand-in for the A* Pathfinding Project's AstarPath: holds the graphs (data) and answers queries on the first
// one; paths are calculated at once, on the calling thread. Made with AddComponent, it becomes AstarPath.active
// (Awake); its graph is loaded with data.DeserializeGraphs(bytes of the graph file, see AstarData.cs).
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData data = new AstarData();
    /// <summary>The caller's profiler, kept for it; nothing here reads it.</summary>
    public object Profiler;

    void Awake()
    {
        active = this;
    }

    void OnDestroy()
    {
        if (ReferenceEquals(active, this))
            active = null;
    }

    /// <summary>Calculates the path on the active AstarPath and calls its callbacks before returning.</summary>
    public static void StartPath(Path p, bool pushToFront = false)
    {
        p.Run(active, null);
    }

    public NNInfo GetNearest(Vector3 position)
    {
        return data.graphs.Length == 0 ? new NNInfo(null, position) : data.graphs[0].GetNearest(position);
    }

    public void UpdateGraphs(GraphUpdateObject update)
    {
        foreach (var graph in data.graphs)
            graph.UpdateGraph(update);
    }

    /// <summary>Recomputes which walkable nodes reach which, after nodes or links were changed by hand.</summary>
    public void FloodFill(GridNode seed)
    {
        foreach (var graph in data.graphs)
            graph.FloodFill();
    }
}
