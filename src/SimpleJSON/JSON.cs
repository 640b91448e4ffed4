namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>
		/// Static entry point that passes the text straight to JSONNode.Parse.
		/// </summary>
		public static JSONNode Parse (string aJSON)
		{
			return JSONNode.Parse (aJSON);
		}
	}
}
