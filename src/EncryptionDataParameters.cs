/// <summary>Wraps up constants that are typically used in a dictionary when requesting connection encryption parameters.</summary>
public static class EncryptionDataParameters
{
    /// <summary>Byte code for the encryption mode. Shared and used by Photon Cloud and the server code.</summary>
    public const byte Mode = 0;

    /// <summary>Byte code for public key. Used only by the Photon Cloud, not used for standard PhotonServer authentication.</summary>
    public const byte Secret1 = 1;

    /// <summary>Byte code for the secret / encrypted key. Shared and used by Photon Cloud and the server code.</summary>
    public const byte Secret2 = 2;
}
