/*
 * Shows a price label with an icon to its left: a currency icon or a hard-coin icon. Init stores
 * the coin type and an optional extra offset, then calls SetComponent. SetComponent sets the text,
 * which can be looked up as a localization term. It then shows the icon that matches the coin type
 * and places that icon at the label's left edge, using the label's measured width.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNCoinandRmbLabel : MonoBehaviour
{
	public TextMeshPro labelText;
	public SpriteRenderer rmbIcon;
	public SpriteRenderer coinIcon;

	/// <summary>
	/// Added to the hard-coin icon's x offset only; the currency icon ignores it.
	/// </summary>
	float injectHardCoinXOffset;

	CoinType coinType;

	public void Init(CoinType argCoinType,string argLabelText, bool argI2LanguageIndex, float hardCoinXOffset = 0)
	{
		injectHardCoinXOffset = hardCoinXOffset;
		coinType = argCoinType;
		SetComponent (argLabelText,argI2LanguageIndex);
	}

	void SetComponent(string argLabelText, bool argI2LanguageIndex)
	{
		SpriteRenderer spriteToUse = null;
		Vector3 offestToUse = Vector3.zero;

		string labelText = argLabelText;
		// When true, argLabelText is a localization term key, not display text.
		if(argI2LanguageIndex)
			labelText = LocalizationManager.GetTermTranslation(argLabelText);

		this.labelText.text = labelText;

		rmbIcon.gameObject.SetActive(coinType == CoinType.Currency);
		coinIcon.gameObject.SetActive(coinType == CoinType.Hard);

		// Every type other than Currency takes this branch and positions coinIcon, but coinIcon is
		// only made visible for Hard.
		if(coinType == CoinType.Currency)
		{
			offestToUse.x = -0.0722f;
			offestToUse.y = -0.01f;
			offestToUse.z = -0.1f;
			spriteToUse = rmbIcon;
		}
		else
		{
			offestToUse.x = -0.1922f + injectHardCoinXOffset;
			offestToUse.y = 0f;
			offestToUse.z = -0.1f;
			spriteToUse = coinIcon;
		}

		SpriteSetPositionWithLabel(spriteToUse, this.labelText, offestToUse);
	}
		
	void SpriteSetPositionWithLabel(SpriteRenderer sprite, TextMeshPro label, Vector3 offest)
	{
		Vector3 pos = Vector3.zero;
		Vector3 labelPos = label.transform.localPosition;

		float labelWidth = Ixtefen.Utils.GetTextWidth (label, true);

		// Subtracting half the width treats the label's local position as its horizontal centre.
		// For example, a label at x 0 with width 1 and the currency offset puts the icon at 0 -
		// 0.5 - 0.0722 = -0.5722.
		pos.x = labelPos.x - labelWidth/2 + offest.x;
		pos.y = labelPos.y + offest.y;
		pos.z = labelPos.z + offest.z;

		sprite.transform.localPosition = pos;
	}
}
