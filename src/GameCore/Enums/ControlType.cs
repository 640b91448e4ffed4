namespace GameCore.Enums
{
    /// <summary>
    /// Values follow declaration order; Touch is zero and is the default.
    /// </summary>
    public enum ControlType
    {
        Touch, Joystick
    }
}
