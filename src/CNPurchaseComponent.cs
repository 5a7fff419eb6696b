/*
 * Sets the texts and bonus coins of a purchase display by writing one value to every element of a
 * group. Each label setter puts the same text on all labels in its array, and the coin methods
 * activate or initialise every coin. Null arrays and null entries are skipped, so arrays filled
 * only in part in the Inspector still work.
 */
using UnityEngine;

using TMPro;


public class CNPurchaseComponent : MonoBehaviour 
{
	public TextMeshPro[] badgeLabel;
	public TextMeshPro[] badgeNumLabel;
	public TextMeshPro[] btnUpLabel;
	public TextMeshPro[] btnDownLabel;
	public CNBonusCoin[] bonusCoin;

	public void InitBadgeLabelText(string str)
	{
		SetArrLabelText(badgeLabel, str);
	}

	public void InitBadgeNumLabelText(string str)
	{
		SetArrLabelText(badgeNumLabel, str);
	}

	public void InitBtnUpLabelText(string str)
	{
		SetArrLabelText(btnUpLabel, str);
	}

	public void InitBtnDownLabelText(string str)
	{
		SetArrLabelText(btnDownLabel, str);
	}

	public void SetBonusCoinActive(bool activeIndex)
	{
		if(bonusCoin == null) { return; }

		for(int i = 0; i < bonusCoin.Length; i++)
		{
			if(bonusCoin[i] != null)
			{
				bonusCoin[i].gameObject.SetActive(activeIndex);
			}
		}
	}

	public void InitBonusCoin(int num, string nameStr)
	{
		if(bonusCoin == null) { return; }

		for(int i = 0; i < bonusCoin.Length; i++)
		{
			if(bonusCoin[i] != null)
			{
				bonusCoin[i].Init(num, nameStr);
			}
		}
	}

	/// <summary>
	/// Shared by the four label setters; an empty array changes nothing.
	/// </summary>
	private void SetArrLabelText(TextMeshPro[] labelArr, string txt)
	{
		if(labelArr == null) { return; }

		for(int i = 0; i < labelArr.Length; i++)
		{
			if(labelArr[i] != null) { labelArr[i].text = txt; }
		}
	}
}
