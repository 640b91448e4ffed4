// Stand-in for PUN (Photon Unity Networking): the Photon lobby a room is listed in (only the default one).
public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
