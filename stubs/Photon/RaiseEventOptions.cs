// Stand-in for PUN (Photon Unity Networking): the targeting options of RaiseEvent (the game passes none); the
// events of this game go to the room's plugin.
public class RaiseEventOptions
{
}
