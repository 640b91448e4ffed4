using GameCore.Data;
using UniRx;
using UnityEngine;

namespace GameCore.Common.Game.Movement
{
  /// <summary>
  /// Draws only when Debug.isDebugBuild is false. Each tuple holds the previous point, the latest
  /// point and the line colour.
  /// </summary>
  public static class DebugDrawingOfPath
  {
    public static float HeightOfDrawnPath = 1f;
    public static float Duration = 1000000;
    
    public static bool Tumbler = true;

    public static Tuple<Vector3?, Vector3?, Color> PointsOfServerPath = Tuple.Create((Vector3?)Vector3.zero, (Vector3?)Vector3.zero, Color.blue);
    public static Tuple<Vector3?, Vector3?, Color> PointsOfTraveledPath = Tuple.Create((Vector3?)Vector3.zero, (Vector3?)Vector3.zero, Color.yellow);
    public static Tuple<Vector3?, Vector3?, Color> PointsOfFirstSegmentOfPredictedPath = Tuple.Create((Vector3?)null, (Vector3?)null, Color.black);
    public static Tuple<Vector3?, Vector3?, Color> PointsOfPredictedPath = Tuple.Create((Vector3?)null, (Vector3?)null, Color.white);

    public static void AddPoint(ref Tuple<Vector3?, Vector3?, Color> points, Point point)
    {
      if (Debug.isDebugBuild) return;
      var reconcilCoeff = Tumbler ? -1 : 1;
      // Point.x maps to world x, and point.y maps to world z, negated while Tumbler is set.
      var newPoint = new Vector3(point.x, HeightOfDrawnPath, point.y * reconcilCoeff);
      points = Tuple.Create(points.Item2, (Vector3?)newPoint, points.Item3);
      // A segment is drawn only once both of its ends are set.
      if (points.Item1 != null && points.Item2 != null) DrawLine(points);
    }

    public static void RemovePoints(ref Tuple<Vector3?, Vector3?, Color> points)
    {
      if (Debug.isDebugBuild) return;
      points = Tuple.Create((Vector3?)null, (Vector3?)null, points.Item3);
    }

    private static void DrawLine(Tuple<Vector3?, Vector3?, Color> points)
    {
      Debug.DrawLine(points.Item1.Value, points.Item2.Value, points.Item3, Duration);
    }
  }
}
