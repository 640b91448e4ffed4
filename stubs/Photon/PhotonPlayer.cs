// Stand-in for PUN (Photon Unity Networking): a player of the room, here the local one (PhotonNetwork.player).
// The custom properties travel with the next room join; SetCustomProperties merges and, in a room, updates the
// server's copy of the actor.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public int ID { get; internal set; }

    public string NickName { get; set; }

    public Hashtable CustomProperties { get; private set; }

    public PhotonPlayer()
    {
        NickName = string.Empty;
        CustomProperties = new Hashtable();
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var entry in propertiesToSet)
            CustomProperties[entry.Key] = entry.Value;
        PhotonNetwork.PushProperties();
    }
}
