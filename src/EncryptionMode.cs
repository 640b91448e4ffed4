/// <summary>Defines the possible encryption modes used by the secure connection setup.</summary>
/// \ingroup publicApi
public enum EncryptionMode
{
    /// <summary>Encryption only applies to the message payload. Small performance gain. Header and commands can be modified.</summary>
    PayloadEncryption = 0,

    /// <summary>Encrypts the whole (UDP) datagram.</summary>
    DatagramEncryption = 10,
}
