using System;

namespace GameCore.Data
{
    /// <summary>
    /// One synced state of a game instance (a GameInstanceState or a GameInstanceStateComplex).
    /// It writes its data under its index into the create and update infos, reads it back, and
    /// keeps client and server histories by timestamp.
    /// </summary>
    public interface IGameInstanceState : IDisposable
    {
        StateTargetTypes TargetType { get; set; }
        StateUpdateFrequency UpdateFrequency { get; set; }
        StateDeliveryDistances UpdateRange { get; set; }
        bool UseHistory { get; set; }
        bool UsedByInput { get; set; }
        GameInstanceStatePhase Phase { get; }

        IEmptyStream DirtyStream { get; }
        EmptyStream forceUpdate { get; }

        void SetIndex(int index);

        void CollectUpdate(ref GameInstanceUpdateInfo info, bool local, bool force, StateUpdateFrequency frequencyMask, StateDeliveryDistances range, long updateIndex, int actorNr, Action<string> log);

        void AddDataToInfo(GameInstanceCreateInfo info);
        void GetDataFromInfo(GameInstanceCreateInfo info);
        void AddDataToInfo(GameInstanceUpdateInfo info, bool force);
        void GetDataFromInfo(GameInstanceUpdateInfo info, float time);

        void SaveInClientHistory(uint timestamp);
        void SaveInServerHistory(uint timestamp);
        void TrimClientHistory(uint timestamp);
        void TrimServerHistory(uint timestamp);
        void FallBackToTimestamp(uint timeStamp);
        void ReturnToPresent();
    }
}
