/*
 * Groups a token string with its user id, timestamp and lifetime.
 */
using GameCore;

namespace GameSimulation.Core
{
    struct ReservedToken
    {
        public int timestamp;
        public string token;
        public long userId;
        public int lifetime;
    }
}
