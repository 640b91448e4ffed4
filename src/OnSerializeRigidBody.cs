/// <summary>Defines which aspects of Rigidbody synchronization are used.</summary>
/// 
/// <remarks>
/// Choose between synchronizing velocity, angular velocity or both.
/// </remarks>
/// 
/// \ingroup publicApi
public enum OnSerializeRigidBody
{
    /// <summary>Synchronize only the velocity.</summary>
    /// <remarks>
    /// In some cases, the Velocity.magnitude may indicate speed, too.
    /// </remarks>
    OnlyVelocity = 0,

    /// <summary>Synchronize only the angularVelocity.</summary>
    /// <remarks>
    /// The same as for velocity applies here: Angular Velocity should be used for things that
    /// keep spinning and don't stop easily.
    /// </remarks>
    OnlyAngularVelocity = 1,

    /// <summary>Synchronize velocity and angularVelocity.</summary>
    All = 2
}
