using System.Collections.Generic;

namespace GameCore.Data
{
	/// <summary>
	/// What is still missing for an item level (Profile.GetItemLevelCurrentRequirments): the
	/// profile level that unlocks the item, and the skills (by id) the level needs that are not
	/// learned yet.
	/// </summary>
	public class RequirementsForLevelItem
	{
		public bool NeedProfileLvl;
		public int ProfileLvl;
		public readonly List<int> MissingSkills = new List<int>();

		public bool NeedSomeSkills
		{
			get { return MissingSkills.Count > 0; }
		}
	}
}
