using System;
using GameCore.Data;
using UniRx;
using UnityEngine;
using GameCore.Tools;

namespace GameCore.Common.Game.Movement
{
  /// <summary>
  /// OldPosition trails Position. After Delay seconds it moves toward Position at Speed.
  /// </summary>
  public class PositionLine : ICell<PositionLine>
  {
    private float _delayTimer;
    
    public float Speed;
    public float Delay;
    public Point Position { get; private set; }
    public Point OldPosition { get; private set; }
    public short PlayerId;
      
    private EqualityChecker<PositionLine> _eqChecker = new EqualityChecker<PositionLine>();
    private EmptyStream _dirtyStream = new EmptyStream();

    EqualityChecker<PositionLine> ICell<PositionLine>.EqualityChecker => _eqChecker;

    bool ICell<PositionLine>.Active { get; set; }

    PositionLine ICell<PositionLine>.value => this;

    EmptyStream ICell.Dirty => _dirtyStream;

    bool ICell.IsDirty => false;

    int ICell.graphLayer => 0;
    
    public bool IsPoint => Position == OldPosition;

    public void Reset()
    {
      OldPosition = Position;
      _delayTimer = Delay;
    }

    /// <summary>
    /// Moves both ends at once, so there is no easing. MovePosition moves only the target.
    /// </summary>
    public void SetPosition(Point pos)
    {
      Position = pos;
      Reset();
      _dirtyStream.Send();
    }

    public void MovePosition(Point newPos)
    {
      Position = newPos;
      _dirtyStream.Send();
    }

    public void Update(float deltaTime) 
    {
      if(IsPoint) return;
      // A zero Delay or Speed turns easing off and snaps straight to the target.
      if (Delay == 0 || Speed == 0)
      {
        OldPosition = Position;
        _dirtyStream.Send();
      }
      else if(_delayTimer > 0)
      {
        _delayTimer -= deltaTime;
      }
      else
      {
        var direction = (Position - OldPosition).Normalize();
        var predicted = OldPosition + deltaTime * Speed * direction;
        var current = Position - predicted;
        // current runs from predicted to Position, so predicted at or past Position snaps
        // OldPosition onto Position.
        if(Point.Dot(direction, current) <= 0)        
          OldPosition = Position;
        else        
          OldPosition = predicted;

        // Once caught up, the wait is reset so the next move is delayed again.
        if(IsPoint) _delayTimer = Delay;

        _dirtyStream.Send();
      }
    }

    public float GetDistanceTo(Point pos)
    {
      // Also keeps the division below away from a zero-length CA.
      if (IsPoint) return pos.Distance(Position);
      var BA = pos - OldPosition;
      var CA = Position - OldPosition;
      var dot = Point.Dot(BA, CA);
      if (dot <= 0) return BA.Length();

      var dAB = Point.Dot(CA, CA);
      if (dot >= dAB) return pos.Distance(Position);

      return Math.Abs(Point.Cross(CA, BA)) / CA.Length();
    }
    
    IDisposable ICell<PositionLine>.Bind(Action<PositionLine> action, Priority p)
    {
      // Bind variants run the action now and then on every dirty send. Listen variants wait for
      // the next send.
      action(this);
      return _dirtyStream.Listen(() => action(this), Priority.Normal);
    }

    IDisposable ICell<PositionLine>.ListenUpdates(Action<PositionLine> reaction, Priority p)
    {
      return _dirtyStream.Listen(() => reaction(this), Priority.Normal);
    }
    
    IDisposable ICell<PositionLine>.BindGraph(Action<PositionLine> action, Priority p)
    {
      action(this);
      return _dirtyStream.Listen(() => action(this), Priority.Normal);
    }

    IDisposable ICell<PositionLine>.ListenGraphUpdates(Action<PositionLine> reaction, Priority p)
    {
      return _dirtyStream.Listen(() => reaction(this), Priority.Normal);
    }

    IDisposable ICell.OnChanged(Action action, Priority p)
    {
      return _dirtyStream.Listen(action, Priority.Normal);
    }

    void IDisposable.Dispose()
    {
      _dirtyStream.DisposeSafe(ref _dirtyStream);
    }
  }
}
