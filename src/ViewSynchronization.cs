/// <summary>Defines how a PhotonView synchronizes its observed data.</summary>
/// \ingroup publicApi
public enum ViewSynchronization
{
	/// <summary>Synchronization is off for this PhotonView.</summary>
	Off = 0,

	/// <summary>Observed data is sent reliably and delta-compressed, only when it changes.</summary>
	ReliableDeltaCompressed = 1,

	/// <summary>Observed data is sent unreliably.</summary>
	Unreliable = 2,

	/// <summary>Observed data is sent unreliably, only when it changes.</summary>
	UnreliableOnChange = 3
}
