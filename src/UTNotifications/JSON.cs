using UnityEngine;

namespace UTNotifications
{
	public static class JSON
	{
		/// <summary>
		/// Parses an Json string and returns the root node (possibly with subnodes).
		/// </summary>
		/// <param name="aJSON">The Json string</param>
		/// <returns>The root node</returns>
		public static JSONNode Parse( string aJSON )
		{
			// Forwards to JSONNode.Parse, so behaviour on malformed or null input is whatever
			// JSONNode does.
			return JSONNode.Parse( aJSON );
		}
	}
}
