namespace GameCore.Data
{
	/// <summary>
	/// The items the user owns, by item id.
	/// </summary>
	public interface IItemsLinks : IDictionary<IItem>, IElement, ISerializable
	{
	}
}
