namespace ExitGames.Client.GUI
{
	/// <summary>
	/// Values follow declaration order; WireSphere is zero and is the default.
	/// </summary>
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube,
	}
}
