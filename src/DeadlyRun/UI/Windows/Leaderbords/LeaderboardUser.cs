/*
 * Empty component with no members that marks a leaderboard entry object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Leaderbords
{
    public class LeaderboardUser : MonoBehaviour
    {
    }
}
