/*
 * Contract for a per-round quest: accepted with RoundData, then fed updates, collected items,
 * stars, timer pickups and mulligans, queried for status and star count, and cleared.
 */
namespace SelneRa.Gameplay.KOTournament
{
    public interface IQuest
    {
        void OnAccepted(RoundData inQuest);
        void OnUpdate();
        bool OnUpdateStatus(params object[] inParams);
        bool GetStatus();
        void OnItemCollect(CollectibleType inType, int inCount);
        void OnStarsCollect(int inValue);
        int GetStarsCollectedCount();
        void OnTimerCollected(int inValue, bool inCollected, bool inWarning);
        RoundData GetRoundData();        
        void OnMulliganDone();
        void Clear();
    }
}
