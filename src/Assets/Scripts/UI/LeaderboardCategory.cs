// The leaderboard column's tabs
public enum LeaderboardCategory
{
	Friends,
	Worldwide
}
