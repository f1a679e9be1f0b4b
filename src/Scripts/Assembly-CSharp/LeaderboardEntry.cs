/// <summary>
/// Plain data for one leaderboard row. The tooltip decodes Data into monster slots.
/// </summary>
public class LeaderboardEntry 
{
	public string Name { get; set; }
	public OnlinePlayerID PlayerID { get; set; }
	public ECharacterVisuals CharacterVisuals { get; set; }
	public int Rating { get; set; }
	public int Wins { get; set; }
	public int Losses { get; set; }

	public int[] Data { get; set; }
}
