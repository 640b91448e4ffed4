using System;

namespace GameCore.Multiplayer
{
	/// <summary>
	/// Disposable, so its owner must call Dispose; highAveragePing in LeaveLobby is false by
	/// default.
	/// </summary>
	public interface IMultiplayer : IDisposable
	{
		void Connect(long userId, bool reconnect = false);
		void JoinLobby(string token, long userId, string username, int characterId, int league, int level, int skillLevel);
		void LeaveRoom();
		void PlayerReady();
		void StartGame();
		void EndGame();
		void Disconnect();
		void LeaveLobby(bool highAveragePing = false);
		ICell<bool> badConnection { get; }
    }
}
