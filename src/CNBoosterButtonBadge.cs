/*
 * Shows the choice object with the number in the label at fontSize when the number is positive,
 * and hides it for zero or below.
 */
using UnityEngine;

public class CNBoosterButtonBadge : BoosterButtonBadge
{
	public	float		fontSize;
	public	GameObject	choice;

	public override void SetNumber(int number)
	{
		if (number > 0) {
			choice.SetActive(true);
			label.text = number.ToString();
			label.fontSize = fontSize;
		}
		else {
			choice.SetActive(false);
		}
	}
}
