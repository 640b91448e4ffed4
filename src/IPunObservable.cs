using UnityEngine;


/// <summary>
/// This interface is used as definition of OnPhotonSerializeView. Any class that implements this interface can be added to the ObservedComponents list and will be automatically sent via a PhotonView's OnSerialization.
/// </summary>
/// <remarks>
/// The implementing class has to determine if this is outgoing or incoming call and use the PhotonStream to send and receive the information.<br/>
/// None of the Monobehaviour's events will be affected by this implementation.
///
/// <pre>
/// if (stream.isWriting == true)
/// {
///     // Code to run when the client owning this PhotonView should send data to others.
///     stream.SendNext(myOwnVariable);
/// }
/// else
/// {
///     // Code to run on other clients, which receive data written above.
///     int recvValue = (int) stream.ReceiveNext();
/// }
/// </pre>
///
/// It could be a useful outline or reminder of what to implement.
/// </remarks>
public interface IPunObservable
{
    /// <summary>
    /// This method will be the definition of OnPhotonSerializeView in each script that implements this interface.
    /// </summary>
    /// <param name="stream">The Photon stream to write or read.</param>
    /// <param name="info">Some info about the PhotonMessage.</param>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
