/// <summary>
/// Flags used to provide the desired PhotonView.ownershipTransfer value. Options: Fixed, Takeover, Request.
/// </summary>
public enum OwnershipOption
{
    /// <summary>Ownership can't be transfered at all. The current owner is the permanent owner of this PhotonView.</summary>
    Fixed,

    /// <summary>Ownership can be transfered immediately (by calling TransferOwnership()) and the current owner has no option to veto it.</summary>
    Takeover,

    /// <summary>Ownership can be requested but must be approved by current owner (by calling TransferOwnership()). Use the callback OnOwnershipRequest() to react.</summary>
    Request,
}
