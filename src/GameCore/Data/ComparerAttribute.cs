using System;

namespace GameCore.Data
{
    /// <summary>
    /// Marks a Comparers.EnumComp subclass as the comparer of the given enum type;
    /// Comparers.InitAsync registers every marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ComparerAttribute : Attribute
    {
        public readonly Type type;

        public ComparerAttribute(Type type)
        {
            this.type = type;
        }
    }
}
