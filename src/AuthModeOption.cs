/// <summary>Options for optional "Secure authentication" feature.</summary>
/// \ingroup publicApi
public enum AuthModeOption
{
    /// <summary>(Default) Establishes an encrypted connection and only then sends the user's credentials to Photon.</summary>
    Auth,

    /// <summary>(Outdated) This is the old version of the authentication handshake.</summary>
    AuthOnce,

    /// <summary>(Outdated) This is the old version of the authentication handshake, for WebSockets.</summary>
    AuthOnceWss,
}
