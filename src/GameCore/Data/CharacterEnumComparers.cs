/*
 * Registers equality comparers for the two character enums that compare by int value.
 * Comparers.InitAsync finds each class by its ComparerAttribute and creates one instance per enum
 * type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Data {
	[Comparer(typeof(CharacterAttributeEnum))]
	public class CharacterAttributeEnumComparer : Comparers.EnumComp<CharacterAttributeEnum> {
		protected override int ToInt(CharacterAttributeEnum obj) {
			return (int) obj;
		}
	}

	[Comparer(typeof(CharacterPropertyEnum))]
	public class CharacterPropertyEnumComparer : Comparers.EnumComp<CharacterPropertyEnum> {
		protected override int ToInt(CharacterPropertyEnum obj) {
			return (int) obj;
		}
	}
}
