// Stand-in for PUN (Photon Unity Networking): the options of a room that a join creates. Plugins names the
// server plugin of the room; PlayerTtl is how long (ms) a disconnected actor may rejoin; EmptyRoomTtl how
// long (ms) an empty room lives on.
public class RoomOptions
{
    public string[] Plugins;
    public int PlayerTtl;
    public int EmptyRoomTtl;
}
