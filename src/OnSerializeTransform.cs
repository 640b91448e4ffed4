/// <summary>Defines exactly which "area" of <see cref="UnityEngine.Transform"/> synchronization is used.</summary>
/// <remarks>
/// Choose between synchronizing Position, Rotation and scale or any combination of those three.
/// </remarks>
/// \ingroup publicApi
public enum OnSerializeTransform
{
    /// <summary>Synchronize only the position: <i>transform.position</i>.</summary>
    OnlyPosition = 0,

    /// <summary>Synchronize only the rotation: <i>transform.rotation</i>.</summary>
    OnlyRotation = 1,

    /// <summary>Synchronize only the scale: <i>transform.localScale</i>.</summary>
    OnlyScale = 2,

    /// <summary>Synchronize Position and Rotation, as commonly used for cameras and characters. No localScale.</summary>
    PositionAndRotation = 3,

    /// <summary>Synchronize position, rotation and scale.</summary>
    All = 4
}
