namespace GameSimulation.Core
{
    /// <summary>
    /// A cache of T shared between the host's threads (UsersStatesCache keeps the users' states).
    /// Nothing reads or writes it yet.
    /// </summary>
    public class SynchronizedCache<T>
    {
    }
}
