// Stand-in for PUN (Photon Unity Networking): the room the client is in (PhotonNetwork.room).
public class RoomInfo
{
    public string Name { get; private set; }

    internal RoomInfo(string name)
    {
        Name = name;
    }
}
