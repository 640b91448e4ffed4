/*
 * Read-side contracts for chapters and the chapter collection, exposing unlocked state as cells.
 */
using GameCore.Data;
using GameCore.Data.ProfileModel;

namespace GameCore.Data
{
	public interface IChapter : IDictionary<IQuest>, IElement, ISerializable 
	{
		ICell<bool> Unlocked { get; }
	}
	
	public interface IChapters : IDictionary<IChapter>, IElement, ISerializable 
	{
	    int UnlockedChapter { get; }
	}
}
