namespace GameCore.Common.Game
{
    /// <summary>
    /// A generator the carrier repairs does not explode.
    /// </summary>
    public interface INoGeneratorExplosionProperty : IPropertyCarrier
    {
    }
}
