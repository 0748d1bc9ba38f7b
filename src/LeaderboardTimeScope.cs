// The time span a leaderboard is shown for (PluginManager.ShowLeaderboard).
public enum LeaderboardTimeScope
{
    all
}
