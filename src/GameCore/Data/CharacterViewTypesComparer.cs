/*
 * Registers a comparer for CharacterViewTypes whose only override hands each value's underlying
 * integer to the EnumComp base.
 */
using System;
using System.Collections.Generic;
using ZergRush;
using Object=System.Object;

namespace GameCore.Data
{
    [Comparer(typeof(CharacterViewTypes))]
    public class CharacterViewTypesComparer : Comparers.EnumComp<CharacterViewTypes>
    {
        protected override int ToInt(CharacterViewTypes obj)
        {
            return (int) obj;
        }
    }
}
