using System;

/// <summary>Flags for the types of properties (game and/or actor properties).</summary>

[FlagsAttribute]
public enum PropertyTypeFlag : byte
{
    /// <summary>
    /// No Property-type flag set.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// Flag for Game-Properties.
    /// </summary>
    Game = 1 << 0,

    /// <summary>
    /// Flag for Actor-Properties (Players).
    /// </summary>
    Actor = 1 << 1,

    /// <summary>
    /// Flag for Game- and Actor-Properties (Players).
    /// </summary>
    GameAndActor = Game | Actor
}
