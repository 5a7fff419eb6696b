/*
 * Shows a struck-through old price beside a new price, each with a currency icon to its left.
 * Callers fill a RealAndNewPriceTagVO and pass it to Init, which switches the icons between
 * real-money and coin sprites, writes both labels, draws a Vectrosity line across the old price
 * and then places the icons from the measured text widths. Init is the only public entry point,
 * and the private helpers depend on the icon fields and tagVO it sets before calling them.
 */
using UnityEngine;
using System;

/// <summary>
/// isCurrency picks the real-money symbols when true and the coin symbols when false; each
/// StringIndex flag, when true, shows its label string as plain text instead of passing it through
/// the price formatter.
/// </summary>
[Serializable]
public class RealAndNewPriceTagVO {
	public bool realPriceItemStringIndex = false;
	public bool newPriceItemStringIndex = false;
	public string realPriceItemLabelString = string.Empty;
	public string newPriceItemLabelString = string.Empty;
	public bool isCurrency = false;
}
/// <summary>
/// real and new price tag.
/// 实价和标签。
/// </summary>
public class CNRealAndNewPriceTag : RealAndNewPriceTag
{
    public SpriteRenderer rmbSymbolReal;
    public SpriteRenderer rmbSymbolNew;
    public SpriteRenderer coinSymbolReal;
    public SpriteRenderer coinSymbolNew;
	private SpriteRenderer iconSpriteReal;
	private SpriteRenderer iconSpriteNew;
	/// <summary>
	/// Kept from Init so SetNewPriceLabel can read the new price settings.
	/// </summary>
	private RealAndNewPriceTagVO tagVO;
	private Vector3 realPriceLabelPos;
	private Vector3 newPriceLabelPos;
    #region public functions

	/// <summary>
	/// Init the content of this realAndNewPriceTag
	/// 初始化标签显示的信息。包括改变货币图标，标签显示的文字。
	/// </summary>
	/// <param name="vo">Vo.</param>
	public void Init(RealAndNewPriceTagVO vo){
		SetIconSpriteWithCurrencyIndex (vo.isCurrency);
		tagVO = vo;
		string realPriceString = string.Empty;
		// An empty old price shows "N/A", and that placeholder is written directly rather than
		// formatted as a price.
		if (tagVO.realPriceItemLabelString == string.Empty) {
			realPriceString = "N/A";
		} else
			realPriceString = tagVO.realPriceItemLabelString;
		
		if (tagVO.realPriceItemStringIndex || tagVO.realPriceItemLabelString == string.Empty) {
			realPriceLabel.text = realPriceString;
		} else {
			Ixtefen.Utils.SetPriceString (realPriceString, realPriceLabel);
		}
		// Worked example: a label 2 units wide and 1 tall gets a line from 1.1 left and 0.4 below
		// the label position to 1.1 right and 0.4 above, so it overhangs the text by 10% on each
		// side and sits 0.01 lower in z.
		float realPriceWidth = Ixtefen.Utils.GetTextWidth (this.realPriceLabel, true);
	
		float realPriceHeight = realPriceLabel.textContainer.size.y;
		Vector3 realPriceFrameLabelPos = realPriceLabel.transform.position;
		Vector3[] realPriceLinePoints = {new Vector3(realPriceFrameLabelPos.x - realPriceWidth * 0.55f, realPriceFrameLabelPos.y - 0.40f * realPriceHeight, realPriceFrameLabelPos.z - 0.01f),
			new Vector3(realPriceFrameLabelPos.x + realPriceWidth * 0.55f, realPriceFrameLabelPos.y + 0.40f * realPriceHeight, realPriceFrameLabelPos.z - 0.01f)};
		// Line width scales with the screen, e.g. a screen 1080 pixels wide gives 5.4.
		Vectrosity.VectorLine realPRiceOverlayLine = new Vectrosity.VectorLine("Old Price Line", realPriceLinePoints, priceOverLineMaterial, Screen.width / 200f, Vectrosity.LineType.Continuous, Vectrosity.Joins.Weld);
		realPRiceOverlayLine.layer = gameObject.layer;
		// Parenting the line and copying the label's layer and sorting values keep it moving and
		// drawing together with the old price.
		realPRiceOverlayLine.vectorObject.transform.parent = transform;
		realPRiceOverlayLine.sortingOrder = realPriceLabel.sortingOrder;
		realPRiceOverlayLine.sortingLayerID = this.realPriceLabel.sortingLayerID;
		realPRiceOverlayLine.Draw3D();
		
		// Both steps come after the old price is written, because icon placement measures the
		// finished text of both labels.
		SetNewPriceLabel ();
		SetRmbSymbolPosition ();
	}


	/// <summary>
	/// 设置真钱的货币图标或者游戏币的货币图标
	/// </summary>
	/// <param name="isCurrencyIndex">If set to <c>true</c> is currency index.</param>
	private void SetIconSpriteWithCurrencyIndex(bool isCurrencyIndex){
		if (isCurrencyIndex) {
			iconSpriteReal=rmbSymbolReal;
			iconSpriteNew=rmbSymbolNew;
		} else {
			iconSpriteReal=coinSymbolReal;
			iconSpriteNew=coinSymbolNew;
		}
		// Exactly one pair of icons stays active, the same pair stored above for positioning.
		rmbSymbolReal.gameObject.SetActive (isCurrencyIndex);
		rmbSymbolNew.gameObject.SetActive (isCurrencyIndex);
		coinSymbolReal.gameObject.SetActive (!isCurrencyIndex);
		coinSymbolNew.gameObject.SetActive (!isCurrencyIndex);
	}
    /// <summary>
    /// Set the content of new Price Label
	/// 设置新价格的标签内容，分String和Number
    /// </summary>
	private void SetNewPriceLabel(){
		if (tagVO.newPriceItemStringIndex) {
			newPriceLabel.text=tagVO.newPriceItemLabelString;
		} else {	
			Ixtefen.Utils.SetPriceString (tagVO.newPriceItemLabelString,newPriceLabel);	
		}
	}

    /// <summary>
    /// Set the besi position of rmb symbol。 根据价格文字的长度分别放置真钱和游戏币的图标
	/// 设置rmb或者coin的图标位置
    /// </summary>
	private void SetRmbSymbolPosition(){
		// Offsets go by label, not by currency: the new price icon always uses the coin offset and
		// the old price icon the rmb offset.
		float coinOffsetX = -0.2432856134f;
		float rmbOffsetX = -0.13778779f;



		newPriceLabelPos = newPriceLabel.transform.localPosition;
		realPriceLabelPos = realPriceLabel.transform.localPosition;
		float newPriceWidth = Ixtefen.Utils.GetTextWidth (this.newPriceLabel, true);
		float realPriceWidth = Ixtefen.Utils.GetTextWidth (this.realPriceLabel, true);
		// The icon sits half the text width left of the label's local x, plus the offset; a new
		// label at x 0 and 1 unit wide puts it at 0 - 0.5 - 0.2433 = -0.7433.
		float newPriceSymbolX = (float)newPriceLabelPos.x - newPriceWidth / 2.0f + coinOffsetX;
		float newPriceSymbolY = 0.02f;
		float newPriceSymbolZ = 0.00f;
		float realPriceSymbolX = (float)realPriceLabelPos.x - realPriceWidth / 2.0f + rmbOffsetX;
		float realPriceSymbolY = 0.01f;
		float realPriceSymbolZ = 0f;
		iconSpriteNew.transform.localPosition = new Vector3 (newPriceSymbolX, newPriceSymbolY, newPriceSymbolZ);
		this.iconSpriteReal.transform.localPosition = new Vector3 (realPriceSymbolX, realPriceSymbolY, realPriceSymbolZ);

	}

    #endregion
}
