/*
 * Fills a bar in proportion to the score against the three-star score, and lights each star whose
 * score is reached. InitWithStarScores must run first, because it places the marks and sets the
 * third score that the fill ratio divides by.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The score bar with the three star marks: it fills towards the three-star score and lights a star at each mark reached.
/// </summary>
public class StarBar : MonoBehaviour
{
	private const float barWidth = 1.4f;

	[Header("Linked Objects")]
	public Transform fill;
	public GameObject[] starMarks = new GameObject[3];
	public GameObject[] litStars = new GameObject[3];

	private int[] starScores = new int[3];

	public void InitWithStarScores(int star1Score, int star2Score, int star3Score)
	{
		starScores[0] = star1Score;
		starScores[1] = star2Score;
		starScores[2] = star3Score;

		for (int i = 0; i < 3; i++)
		{
			if (starMarks[i] != null)
			{
				Vector3 p = starMarks[i].transform.localPosition;
				// With scores 100, 200 and 400, the first mark sits 1.4 × 100 / 400 = 0.35 to the
				// right of the fill's origin.
				p.x = fill.localPosition.x + barWidth * GetFillRatio(starScores[i]);
				starMarks[i].transform.localPosition = p;
			}
		}

		SetBarScore(0, false);
	}

	public void SetBarScore(int score, bool animate)
	{
		Vector3 scale = fill.localScale;
		scale.x = barWidth * GetFillRatio(score);

		if (animate)
		{
			HOTween.To(fill, 0.3f, new TweenParms().Prop("localScale", scale));
		}
		else
		{
			fill.localScale = scale;
		}

		for (int i = 0; i < 3; i++)
		{
			if (litStars[i] != null)
			{
				litStars[i].SetActive(score >= starScores[i]);
			}
		}
	}

	private float GetFillRatio(int score)
	{
		// When the third score is zero, the bar stays empty instead of dividing by zero.
		return starScores[2] > 0 ? Mathf.Clamp01((float)score / starScores[2]) : 0f;
	}
}
