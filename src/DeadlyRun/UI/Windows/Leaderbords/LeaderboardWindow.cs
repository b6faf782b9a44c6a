/*
 * Shows itself, refreshes the shared leaderboard model, and then writes the top list and the
 * player's neighbours to the error log.
 */
using System;
using DeadlyRun.PlayFabIntegration;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Leaderbords
{
    public class LeaderboardWindow : Window
    {
        [SerializeField] private LeaderboardUser leaderboardUser;

        public async void Init()
        {
            Show();

            // Lines are written only after this await completes.
            await LeaderboardModel.Instance.AsyncUpdateLeaderboard();

            for (var index = 0; index < LeaderboardModel.Instance.Top.Count; index++)
            {
                var user = LeaderboardModel.Instance.Top[index];
                ShowUser(index + 1, user);
            }

            Debug.LogError("\t...");
            if(LeaderboardModel.Instance.Neighbors!=null)for (var index = 0; index < LeaderboardModel.Instance.Neighbors.Count; index++)
            {
                var user = LeaderboardModel.Instance.Neighbors[index];
                // NeighborsStartPosition offsets the 1-based rank; a start of 10 makes index 0
                // rank 11.
                ShowUser(LeaderboardModel.Instance.NeighborsStartPosition + index + 1, user);
            }
        }

        private void ShowUser(int position, PlayFabFriend user)
        {
            var line = position + "\t " + user.DisplayName + " (" + user.Experience + ")";

            // Rich-text tags colour the current player's line green.
            if (user.IsMe)
                line = "<color=green>" + line + "</color>";
            Debug.LogError(line);
        }
    }
}
