/// <summary>
/// String constants naming one achievement and two leaderboard identifiers.
/// </summary>
public static class GPGSIds
{
	public const string achievement_testtest1 = "YOUR_ACHIEVEMENT_ID";
	public const string leaderboard_heroes = "YOUR_LEADERBOARD_ID_1";
	public const string leaderboard_test1 = "YOUR_LEADERBOARD_ID_2";
}
