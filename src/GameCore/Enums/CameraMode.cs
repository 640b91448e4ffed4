namespace GameCore.Enums
{
    /// <summary>
    /// Values follow declaration order; TopDown is zero and is the default.
    /// </summary>
    public enum CameraMode
    {
        TopDown, ThirdPerson, FirstPerson
    }
}
