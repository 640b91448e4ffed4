using System.Collections.Generic;
using System.Linq;

namespace GameCore.Tools
{
    public static class EnumUtil
    {
        /// <summary>
        /// T must be an enum type, otherwise Enum.GetValues throws ArgumentException.
        /// </summary>
        public static IEnumerable<T> GetValues<T>()
        {
            return System.Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
