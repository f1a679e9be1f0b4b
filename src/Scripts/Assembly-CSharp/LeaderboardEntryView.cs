/*
 * Fills one leaderboard row and keeps its entry for lookup on hover and selection. The first
 * season shows the rating as a number; later seasons pass the rating to a RatingView.
 */
using UnityEngine;

public class LeaderboardEntryView : MonoBehaviour
{
	public LeaderboardEntry Entry { get; protected set; }

	public tk2dTextMesh Name;
	public tk2dTextMesh Rating;
	public tk2dTextMesh Wins;
	public tk2dTextMesh Losses;
	public RatingView RatingView;

	public void SetEntry(LeaderboardEntry entry, bool isFirstSeason)
	{
		Entry = entry;
		Name.text = Utils.FilterString(entry.Name);
		
		Wins.text = entry.Wins.ToString();
		Losses.text = entry.Losses.ToString();
		if (isFirstSeason)
		{
			Rating.text = entry.Rating.ToString();
			Rating.gameObject.SetActive(true);
			RatingView.gameObject.SetActive(false);
		}
		else
		{
			RatingView.gameObject.SetActive(true);
			RatingView.ShowRating(entry.Rating);
		}
	}
}
