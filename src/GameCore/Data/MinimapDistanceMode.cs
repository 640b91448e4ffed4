namespace GameCore.Data
{
    /// <summary>
    /// How a minimap notification shows its distance: not at all, as a distance band, or in units.
    /// </summary>
    public enum MinimapDistanceMode
    {
        NoDistance,
        MinimapDistance,
        DistanceInUnits
    }
}
