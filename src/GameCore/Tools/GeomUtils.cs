/*
 * Bridges 2D map Points and Unity's top-down world, where map y becomes negative world z. Ground
 * height is taken from the nearest A* graph node. Visibility calls go from IsTargetVisible through
 * VisibilityRaycast, which applies the optional range limit, to BasicRaycast. BasicRaycast lifts
 * Point endpoints to a fixed height above the ground and reports true when Physics.Raycast hits
 * nothing on the given layers. MoveTo steps a position toward a target and snaps to it once the
 * step would reach or pass it.
 */
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Data;
using GameCore.Data.MapObjects;
using Pathfinding;
using UnityEngine;

namespace GameCore.Tools
{
  public static class GeomUtils
  {
    /// <summary>
    /// Project layers that code sets by number (the user layers run from 8 to 31).
    /// </summary>
    public enum CollisionLayers
    {
      pathfindingObstacle = 31,
    }

    public static Vector3 Convert2DToTopDown(this Point input, float y = 0.0f)
    {
      // An empty Point maps to the world origin instead of to its coordinates.
      if (input.empty)
        return Vector3.zero;
      // For example, (3, 4) becomes (3, y, -4); ConvertTopDownTo2D undoes this exactly.
      return new Vector3(input.x, y, -input.y);
    }

    public static Point ConvertTopDownTo2D(this Vector3 input)
    {
      return new Point(input.x, -input.z);
    }

    public static Vector3 HeightRaycast(this Point position, Point heightOverride = default(Point))
    {
      NNInfo nnInfo;
      Vector3 worldPosition;
      // A default Point means no override, so the nearest node's position is returned as is, and
      // its x/z may also differ from the input. Otherwise the input's x/z is kept and only the
      // height comes from the node nearest heightOverride.
      if (heightOverride == new Point())
      {
        nnInfo = AstarPath.active.GetNearest(GeomUtils.Convert2DToTopDown(position));
        return nnInfo.position;
      }
      float y = AstarPath.active.GetNearest(GeomUtils.Convert2DToTopDown(heightOverride)).position.y;
      worldPosition = GeomUtils.Convert2DToTopDown(position);
      worldPosition.y = y;
      return worldPosition;
    }

    public static bool MoveRaycast(Point from, Point to)
    {
      // Endpoints are lifted 0.25 above the ground; true means the straight segment crosses none
      // of the four layers.
      return GeomUtils.BasicRaycast(from, to, 0.25f, "Walls", "Doors", "Obstacles", "Objects");
    }

    public static bool IsTargetVisible(GameInstance player, GameInstance target, float distanceLimit = -1f, params string[] layers)
    {
      // Players are traced head to head, and a missing head gives false here with no fallback.
      // Other targets use ground positions lifted by VisibilityRaycast.
      if (target is PlayerObject)
      {
        Transform head1 = AnimationController.GetHead(player);
        Transform head2 = AnimationController.GetHead(target);
        return head1 != null && head2 != null && GeomUtils.VisibilityRaycast(head1.transform.position, head2.transform.position, distanceLimit, layers);
      }
      return GeomUtils.VisibilityRaycast(player.GetPosition(), target.GetPosition(), distanceLimit, layers);
    }

    public static bool IsTargetVisible(
      int playerId,
      int targetId,
      Level level,
      LayerMask layerMask,
      float distanceLimit = -1f)
    {
      return GeomUtils.IsTargetVisible(level.GetTarget(playerId), level.GetTarget(targetId), layerMask, distanceLimit);
    }

    public static bool IsTargetVisible(
      GameInstance player,
      GameInstance target,
      LayerMask layerMask,
      float distanceLimit = -1f)
    {
      // Unlike the string-layer overload, this one tolerates null instances, and a failed head
      // test still falls back to the position raycast below.
      if (player == null || target == null)
        return false;
      if (target is PlayerObject)
      {
        Transform head1 = AnimationController.GetHead(player);
        Transform head2 = AnimationController.GetHead(target);
        if (head1 != null && head2 != null && GeomUtils.VisibilityRaycast(head1.transform.position, head2.transform.position, layerMask, distanceLimit))
          return true;
      }
      return GeomUtils.VisibilityRaycast(player.GetPosition(), target.GetPosition(), layerMask, distanceLimit);
    }

    public static bool VisibilityRaycast(
      Point from,
      Point to,
      float distanceLimit = -1f,
      params string[] layers)
    {
      // A limit of zero or less disables the range check; with limit 10 and points 12 apart, the
      // result is false without any raycast.
      return (double) distanceLimit <= 0.0 || (double) from.Distance(to) <= (double) distanceLimit ? GeomUtils.BasicRaycast(from, to, 1.5f, layers) : false;
    }

    public static bool VisibilityRaycast(Point from, Point to, LayerMask layerMask, float distanceLimit = -1f)
    {
      return (double) distanceLimit <= 0.0 || (double) from.Distance(to) <= (double) distanceLimit ? GeomUtils.BasicRaycast(from, to, 1.5f, layerMask) : false;
    }

    public static bool VisibilityRaycast(Vector3 from, Vector3 to, float distanceLimit = -1f, params string[] layers)
    {
      // The Vector3 overloads trace between the given positions exactly, with no ground height or
      // lift added.
      return (double) distanceLimit <= 0.0 || (double) (to - from).magnitude <= (double) distanceLimit ? GeomUtils.BasicRaycast(from, to, layers) : false;
    }

    public static bool VisibilityRaycast(Vector3 from, Vector3 to, LayerMask layerMask, float distanceLimit = -1f)
    {
      return (double) distanceLimit <= 0.0 || (double) (to - from).magnitude <= (double) distanceLimit ? GeomUtils.BasicRaycast(from, to, layerMask) : false;
    }

    private static bool BasicRaycast(Point from, Point to, float height, params string[] layers)
    {
      // An empty layer list means nothing can block, so the line counts as clear even before the
      // endpoints are checked.
      if (layers.Length == 0)
        return true;
      // Empty points fail here instead of being traced from the world origin that
      // Convert2DToTopDown would produce.
      if (from.empty || to.empty)
        return false;
      Vector3 origin = GeomUtils.HeightRaycast(from) + Vector3.up * height;
      Vector3 target = GeomUtils.HeightRaycast(to) + Vector3.up * height;
      return GeomUtils.BasicRaycast(origin, target, layers);
    }

    private static bool BasicRaycast(Point from, Point to, float height, LayerMask layerMask)
    {
      Vector3 origin = GeomUtils.HeightRaycast(from) + Vector3.up * height;
      Vector3 target = GeomUtils.HeightRaycast(to) + Vector3.up * height;
      return GeomUtils.BasicRaycast(origin, target, layerMask);
    }

    private static bool BasicRaycast(Vector3 from, Vector3 to, params string[] layers)
    {
      if (layers.Length == 0)
        return true;
      Vector3 direction = to - from;
      // The ray length equals the segment length, so colliders beyond the target are ignored.
      return !Physics.Raycast(new Ray(from, direction), direction.magnitude, LayerMask.GetMask(layers));
    }

    private static bool BasicRaycast(Vector3 from, Vector3 to, LayerMask layerMask)
    {
      Vector3 direction = to - from;
      return !Physics.Raycast(new Ray(from, direction), direction.magnitude, (int) layerMask);
    }

    public static Point MoveTo(Point from, Point to, float delta)
    {
      bool reachedTarget;
      return GeomUtils.MoveTo(from, to, delta, out reachedTarget);
    }

    public static Point MoveTo(Point from, Point to, float delta, out bool reachedTarget)
    {
      // Point x/y are used directly as a plane, with no top-down conversion.
      Vector2 result = GeomUtils.MoveTo(new Vector2(from.x, from.y), new Vector2(to.x, to.y), delta, out reachedTarget);
      return new Point(result.x, result.y);
    }

    public static Vector3 MoveTo(Vector3 from, Vector3 to, float delta)
    {
      bool reachedTarget;
      return GeomUtils.MoveTo(from, to, delta, out reachedTarget);
    }

    /// <summary>
    /// Steps delta units toward to. For example, from x=0 to x=1 with delta 0.3, the result is 0.3
    /// and not reached. With delta 1.5, remaining is -0.5 along the direction, the dot product is
    /// negative, and the result snaps to 1 with reached true.
    /// </summary>
    public static Vector3 MoveTo(Vector3 from, Vector3 to, float delta, out bool reachedTarget)
    {
      // Equal points would give a zero direction, so they count as reached at once.
      if (from == to)
      {
        reachedTarget = true;
        return to;
      }
      Vector3 normalized = (to - from).normalized;
      Vector3 next = from + normalized * delta;
      Vector3 remaining = to - next;
      bool reached;
      if (!(next == to))
        reached = (double) Vector3.Dot(remaining, normalized) < 0.0;
      else
        reached = true;
      reachedTarget = reached;
      return reachedTarget ? to : next;
    }

    public static Vector2 MoveTo(Vector2 from, Vector2 to, float delta)
    {
      bool reachedTarget;
      return GeomUtils.MoveTo(from, to, delta, out reachedTarget);
    }

    public static Vector2 MoveTo(Vector2 from, Vector2 to, float delta, out bool reachedTarget)
    {
      if (from == to)
      {
        reachedTarget = true;
        return to;
      }
      Vector2 normalized = (to - from).normalized;
      Vector2 next = from + normalized * delta;
      Vector2 remaining = to - next;
      bool reached;
      if (!(next == to))
        reached = (double) Vector2.Dot(remaining, normalized) < 0.0;
      else
        reached = true;
      reachedTarget = reached;
      return reachedTarget ? to : next;
    }
  }
}
