using System.Collections.Generic;

// The story flags (ProgressManager bools) that unlock an achievement when they are set.
public static class AchievementsData
{
	// The flag table is game data that the code does not hold; none is known, so it is empty.
	private static readonly Dictionary<string, AchievementID> FlagAchievements = new Dictionary<string, AchievementID>();

	public static string[] CopyFlagsWithAchievement()
	{
		string[] flags = new string[FlagAchievements.Count];
		FlagAchievements.Keys.CopyTo(flags, 0);
		return flags;
	}

	public static AchievementID GetAchievementForFlag(string flag)
	{
		AchievementID achievement;
		return FlagAchievements.TryGetValue(flag, out achievement) ? achievement : AchievementID.None;
	}
}
