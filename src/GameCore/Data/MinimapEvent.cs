namespace GameCore.Data
{
    /// <summary>
    /// What a minimap notification tells of; Undefined is shown to everyone.
    /// </summary>
    public enum MinimapEvent
    {
        Undefined,
        Door,
        Gate,
        Explode,
        Activation,
        PlayerIsScared,
        PlayerIsTorturing
    }
}
