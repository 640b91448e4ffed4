/*
 * Read contracts for maps and the map collection, including a settable selection.
 */
namespace GameCore.Data
{
	public interface IMap : IElement, ISerializable 
	{
		ICell<bool> Unlocked { get; }
		
		MapData Data { get; }
	}
	
	public interface IMaps : IDictionary<IMap>, IElement, ISerializable
	{
		IMap LastMapSelected { get; set; }
	}
}
