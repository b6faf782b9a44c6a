using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;

namespace DeadlyRun.PlayFabIntegration
{
    /// <summary>
    /// The best players by experience, and this player's neighbours when it is not among them.
    /// </summary>
    public class LeaderboardModel
    {
        private const string StatisticName = "Experience";
        private const int TopCount = 10;
        private const int NeighborsCount = 5;

        public static LeaderboardModel Instance { get; } = new LeaderboardModel();

        public List<PlayFabFriend> Top { get; private set; } = new List<PlayFabFriend>();

        /// <summary>
        /// Null while this player is in the top.
        /// </summary>
        public List<PlayFabFriend> Neighbors { get; private set; }

        /// <summary>
        /// The zero-based place of the first neighbour.
        /// </summary>
        public int NeighborsStartPosition { get; private set; }

        public async Task AsyncUpdateLeaderboard()
        {
            var top = new TaskCompletionSource<List<PlayerLeaderboardEntry>>();
            PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = StatisticName, StartPosition = 0, MaxResultsCount = TopCount },
                result => top.SetResult(result.Leaderboard), error => top.SetResult(new List<PlayerLeaderboardEntry>()));
            Top = await LoadUsers(await top.Task);

            var around = new TaskCompletionSource<List<PlayerLeaderboardEntry>>();
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
                {
                    StatisticName = StatisticName, PlayFabId = GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId, MaxResultsCount = NeighborsCount
                },
                result => around.SetResult(result.Leaderboard), error => around.SetResult(new List<PlayerLeaderboardEntry>()));
            var neighbors = await around.Task;
            // A player with no experience yet is listed around itself but not in the top.
            bool inTop = neighbors.Count == 0 || Top.Exists(user => user.PlayFabId == GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);
            NeighborsStartPosition = inTop ? 0 : neighbors[0].Position;
            Neighbors = inTop ? null : await LoadUsers(neighbors);
        }

        private static async Task<List<PlayFabFriend>> LoadUsers(List<PlayerLeaderboardEntry> entries)
        {
            var users = new List<PlayFabFriend>();
            foreach (var entry in entries)
            {
                var user = new PlayFabFriend(entry.PlayFabId);
                await user.InitAsync();
                users.Add(user);
            }
            return users;
        }
    }
}
