/*
 * Fills a title and score label pair. Init translates the title term and writes the score, and
 * SetContent later replaces only the score.
 */
using UnityEngine;
using I2.Loc;

public class CNCompleteScoreLabel : MonoBehaviour
{
	public TMPro.TextMeshPro scoreTitleLabel;
	public TMPro.TextMeshPro scoreContentLabel;
	public void Init (string titleStr, int scoreStr)
	{
		scoreTitleLabel.text = LocalizationManager.GetTermTranslation (titleStr);
		scoreContentLabel.text = scoreStr.ToString ();
	}
	public void SetContent (int scoreStr)
	{
		scoreContentLabel.text = scoreStr.ToString ();
	}
}
