/*
 * Shows a leaderboard rating either as a plain number or as up to five stars tinted by the
 * rating's division, with an optional pop-in scale tween and a staggered shrink-out.
 */
using System.Collections.Generic;
using UnityEngine;

public class RatingView : MonoBehaviour
{
    public tk2dTextMesh Rating;
    public List<tk2dSprite> Stars;
    public GameObject StarsContainer;

    private int lastRating;

    public void ShowRating(int rating, bool animate = false)
    {
        // At 1200 and above the stars are hidden and the number is shown instead; when animated,
        // the number grows to double size over 0.2 s and settles back over 0.3 s.
        if (rating >= 1200)
        {
            Rating.text = rating.ToString();
            Rating.gameObject.SetActive(true);
            StarsContainer.SetActive(false);
            if (animate)
            {
                ScaleTween.StartTween(Rating.gameObject, Vector2.zero, Vector2.one * 2, 0.2f, ScaleTween.Type.Decelerated, 0f);
                ScaleTween.QueueTween(Rating.gameObject, Vector2.one * 2, Vector2.one, 0.3f, ScaleTween.Type.Accelerated, 0f);
            }
        }
        else
        {
            Rating.gameObject.SetActive(false);
            StarsContainer.SetActive(true);

            ELeaderboardDivision division = Utils.GetLeaderboardDivision(rating);
            float starsCount = Utils.GetRatingStarsCount(rating);

            for (int i = 0; i < 5; i++)
            {
                if (i < starsCount)
                {
                    Stars[i].gameObject.SetActive(true);
                    // A star is drawn as a half star when starsCount ends in .5 and this is its
                    // last slot: with 2.5, slots 0 and 1 are full, slot 2 (2 == 2.5 - 0.5) is
                    // half, and slots 3 and 4 are hidden.
                    Stars[i].SetSprite(i == (starsCount - 0.5f) ? "StarSmallHalf" : "StarSmall");
                    Stars[i].color = GameDefines.GetRatingColor(division);

                    if (animate)
                    {
                        Stars[i].transform.localScale = Vector2.zero;
                        // Each star starts 0.2 s after the one before it, so the fifth star starts
                        // at 0.8 s and settles at 1.3 s.
                        ScaleTween.StartTween(Stars[i].gameObject, Vector2.zero, Vector2.one * 2, 0.2f, ScaleTween.Type.Decelerated, i * 0.2f);
                        ScaleTween.QueueTween(Stars[i].gameObject, Vector2.one * 2, Vector2.one, 0.3f, ScaleTween.Type.Accelerated, 0f);
                    }
                }
                else
                {
                    Stars[i].gameObject.SetActive(false);
                }
            }
        }

        lastRating = rating;
    }

    public void Fadeout(float delay)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Stars[i].gameObject.activeSelf)
            {
                // Visible stars shrink from right to left: star 4 starts at delay and star 0 at
                // delay + 0.2 s.
                ScaleTween.StartTween(Stars[i].gameObject, Vector2.one, Vector2.zero, 0.1f, ScaleTween.Type.Linear, delay + (4 - i) * 0.05f);
            }
        }
    }
}
