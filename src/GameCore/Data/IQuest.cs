/*
 * Read contract exposing a quest's status and counter value as cells.
 */
using GameCore.Data;
using GameCore.Net.Rest;

namespace GameCore.Data
{
	public interface IQuest : IElement, ISerializable 
	{
		ICell<QuestStatus> Status { get; }
		
		ICell<int> Value { get; }
	}
}
