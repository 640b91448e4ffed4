namespace GameCore.Common.AudioSystem
{
    /// <summary>
    /// Bonfire is the only member, so it is also the default value.
    /// </summary>
    public enum SoundPlaceholderEnum
    {
        Bonfire,
    }
}
