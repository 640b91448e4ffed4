using GameCore.Net.Rest.Server;

namespace GameSimulation.Core
{
    /// <summary>
    /// One process-wide instance, created when the type is first initialised.
    /// </summary>
    public class UsersStatesCache : SynchronizedCache<StateUser>
    {
        public static readonly UsersStatesCache Inst = new UsersStatesCache();
    }
}
