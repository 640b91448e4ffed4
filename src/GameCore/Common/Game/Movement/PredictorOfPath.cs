using Math = System.Math;
using GameCore.Data;
using System.Collections.Generic;
using UniRx;

namespace GameCore.Common.Game.Movement
{
  public class PredictorOfPath
  {
    public RemotePlayerState? previousRemotePlayerState;

    public float MarginOfAngle = 0;
    public float smoothCoefficient = 0.5f;
    
    private Tuple<Point, short> lastPredicationState;
    private short? smoothingAngle;
    
    private Point? previousVector = null;
    // В векторе смещения по абсолютом осям x и y.

    public Tuple<Point, short> PredictState(RemotePlayerState remotePlayerState, uint? currentRtt = null)
    {
      // The first state has nothing to extrapolate from, so it is stored and returned unchanged.
      if (!previousRemotePlayerState.HasValue)
      {
        previousRemotePlayerState = remotePlayerState;
        lastPredicationState = Tuple.Create(remotePlayerState.Position, remotePlayerState.Direction);
        return lastPredicationState;
      }

      // Stale ticks, repeated ticks and a player standing still all return null and leave the
      // state untouched.
      if (remotePlayerState.TickId <= previousRemotePlayerState.Value.TickId || remotePlayerState.Position == previousRemotePlayerState.Value.Position) 
        return null;

      Point predictPoint;
      if (currentRtt == null)
      {
        predictPoint = GetPredictionPoint(remotePlayerState.Position, previousRemotePlayerState.Value.Position, 
          remotePlayerState.Direction, remotePlayerState.Speed, remotePlayerState.RTT);
      }
      else
      {
        predictPoint = GetPredictionPoint(remotePlayerState.Position, previousRemotePlayerState.Value.Position, 
          remotePlayerState.Direction, remotePlayerState.Speed, currentRtt, remotePlayerState.RTT);
      }
      
      // This needs the old position, so it must come before the overwrite below.
      previousVector = Point.GetVector(previousRemotePlayerState.Value.Position, remotePlayerState.Position);
      CalculateSmoothingAngle(previousVector.Value, Point.GetVector(remotePlayerState.Position, predictPoint));
      previousRemotePlayerState = remotePlayerState;
      lastPredicationState = Tuple.Create(predictPoint, remotePlayerState.Direction);
      return lastPredicationState;
    }

    // возвращает лист состояний локации и направлений, по которым нужно будет строить Predicted Path
    public List<Tuple<Point, short>> PredictedPath(uint predictedPointsCount)
    {
      // Call only after PredictState has stored a state. If the prediction adds no offset, only
      // the prediction is returned.
      var pointsOfPrdictedPath = new List<Tuple<Point, short>>();
      pointsOfPrdictedPath.Add(lastPredicationState);
      
      if(lastPredicationState.Item1 == previousRemotePlayerState.Value.Position)
        return pointsOfPrdictedPath;
      
      for(var i = 1; i < predictedPointsCount; i++)
      {
        Point prevPrevPoint;
        if (i != 1)
          prevPrevPoint = pointsOfPrdictedPath[i - 2].Item1;
        else
          prevPrevPoint = previousRemotePlayerState.Value.Position;

        var prevPoint = pointsOfPrdictedPath[i - 1].Item1;
        // The rotated direction is stored and rotated again on the next step, so the path turns by
        // smoothingAngle at each point.
        var lastAngle = ConvertDirectionToAngle(pointsOfPrdictedPath[i - 1].Item2);
        var newPoint = GetPredictionPoint(prevPoint, prevPrevPoint, lastAngle);
        
        pointsOfPrdictedPath.Add(Tuple.Create(newPoint, lastAngle));
      }

      return pointsOfPrdictedPath;
    }

    private void CalculateSmoothingAngle(Point vectorOne, Point vectorTwo)
    {
      float tmpOne = vectorOne.x * vectorTwo.x + vectorOne.y * vectorTwo.y;
      double tmpTwo = Math.Sqrt(Math.Pow(vectorOne.x, 2) + Math.Pow(vectorOne.y, 2));
      double tmpThree = Math.Sqrt(Math.Pow(vectorTwo.x, 2) + Math.Pow(vectorTwo.y, 2));
      // Math.Acos gives radians in [0, π]. They are converted to degrees before truncating to
      // short.
      smoothingAngle = (short)(smoothCoefficient * (float)Math.Acos(tmpOne / (tmpTwo * tmpThree)) * 180 / Math.PI);

      if (smoothingAngle <= MarginOfAngle) smoothingAngle = null;
    }
    
    // Если playerSpeed и rtt равен null, то предсказывается текущая точка
    private Point GetPredictionPoint(Point point, Point previousPoint, short direction, 
      float? playerSpeed = null, uint? rtt = null, uint? previousRTT = null)
    {
      // The /1000 turns millisecond RTT into seconds. Speed 5, rtt 100 and previousRTT 61 give 5 *
      // (100 + 30) / 1000 = 0.65. Without speed or rtt, the last move's length is repeated.
      double distance;
      if (playerSpeed.HasValue && previousRTT.HasValue)
        distance = playerSpeed.Value * (rtt.Value + previousRTT.Value / 2) / 1000;
      else if (playerSpeed != null && rtt != null && rtt != 0)
        distance = playerSpeed.Value * rtt.Value / 2 / 1000;
      else
        distance =
          Math.Sqrt(Math.Pow(point.x - previousPoint.x, 2) + Math.Pow(point.y - previousPoint.y, 2));
      
      // Direction is in degrees: 0 points along +x and 90 along +y.
      return new Point
      {
        x = point.x + (float) (distance * Math.Cos((direction * Math.PI) / 180)),
        y = point.y + (float) (distance * Math.Sin((direction * Math.PI) / 180))
      };
    }

    private short ConvertDirectionToAngle(short direction)
    {
      if (smoothingAngle == null)
        return direction;
      
      short resultDirection = (short)(direction + smoothingAngle);
      // 350 + 20 gives 10, and -5 gives 355.
      if (resultDirection > 360)
        resultDirection -= 360;
      else if (resultDirection < 0)
        resultDirection += 360;
      
      return resultDirection;
    }
  }
}
