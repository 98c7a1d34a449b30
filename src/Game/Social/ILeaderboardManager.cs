using UnityEngine.Events;

namespace Game.Social
{
    public interface ILeaderboardManager
    {
        void Sumbit(long score, string leaderboardName, UnityAction<bool> result = null);
        void Increment(long delta, string leaderboardName);
        void Show();
        void Show(string leaderboardName);
    }
}
