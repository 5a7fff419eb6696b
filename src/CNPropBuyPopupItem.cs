using System;
using I2.Loc;
using Duello;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yodo1JSON;

public class CNPropBuyPopupItem : MonoBehaviour {
	public SubContentPropItemVO itemData;

	[Header("Linked Objects")]
	public SpriteRenderer icon;
	//a property icon
	public TextMeshPro itemPropNum;
	//the num of the property
	public SpriteRenderer itemPropGreenBg;

	public TextMeshPro itemPropGreenLabel;
	//the num of the property which is similiar to itemPropNum
	public GameObject itemPropEnergyNum;
	public SpriteRenderer itemPropEnergyNumIcon;
	//a plus icon for energy offer
	public TextMeshPro itemPropEnergyNumLabel;

	public TextMeshPro itemOriginalPrice;
	//the num of the original prices
	public TextMeshPro itemDiscountPrice;
	public SpriteRenderer itemDiscountTag;
	public TextMeshPro itemDiscountTagLabel;

	public StandardButton standartButton;
	//the button to buy

	public GameObject cutOffMark;
	//cutoff icon

	public Action<int> onItemButtonClick;
	private int itemIndex;

	public CNShopSpriteLib spriteLib;

	public void Init(SubContentPropItemVO aItemData){
		itemIndex = aItemData.index;
		itemData = aItemData;
		SetItemData ();
	}

	/// <summary>
	/// SetPropEnergyNum must run after SetProNumShow, because it measures the energy label text
	/// that method writes.
	/// </summary>
	public void SetItemData(){

		icon.sprite = spriteLib.GetPropSpriteWithName (itemData.propName);
		SetProNumShow();
		SetPriceShow ();

		standartButton.gameObject.SetActive (true);
		standartButton.buttonName = string.Empty;
		standartButton.useBroadcast = true;
		standartButton.receiverGameObject = this.gameObject;

		SetUIWithPropType ();
		SetPropEnergyNum ();
	}

	/// <summary>
	/// Offsets are added to the current positions, so each call moves these objects lower again.
	/// Other prop types keep their positions.
	/// </summary>
	private void SetUIWithPropType(){
		 Vector3 originPos = icon.transform.localPosition;
		 Vector3 originPropGreenBgPos = itemPropGreenBg.transform.localPosition;
		 Vector3 originPropGreenLabelPos = itemPropGreenLabel.transform.localPosition;
		 Vector3 originPropEnergyNumPos = itemPropEnergyNum.transform.localPosition;

		float offset = -0.08f;
		float offsetEnergyNum = -0.11f;

		if (itemData.propType == PropType.InGameItem) {
			//for in-game props, put the sprites a bit lower
			icon.transform.localPosition = new Vector3 (originPos.x, originPos.y + offset, originPos.z);
			itemPropGreenBg.transform.localPosition = new Vector3 (originPropGreenBgPos.x, originPropGreenBgPos.y + offset, originPropGreenBgPos.z);
			itemPropGreenLabel.transform.localPosition = new Vector3 (originPropGreenLabelPos.x, originPropGreenLabelPos.y + offset, originPropGreenLabelPos.z);

		} else if (itemData.propType == PropType.EnergyPack) {
			//for energy props, put sprites a bit lower and put the plus icon with number
			icon.transform.localPosition = new Vector3 (originPos.x, originPos.y + offsetEnergyNum, originPos.z);

			itemPropGreenBg.transform.localPosition = new Vector3 (originPropGreenBgPos.x, originPropGreenBgPos.y + offsetEnergyNum, originPropGreenBgPos.z);

			itemPropGreenLabel.transform.localPosition = new Vector3 (originPropGreenLabelPos.x, originPropGreenLabelPos.y + offsetEnergyNum, originPropGreenLabelPos.z);

			// Only energy packs move the plus-number group, by the larger offset.
			itemPropEnergyNum.transform.localPosition = new Vector3 (originPropEnergyNumPos.x, originPropEnergyNumPos.y + offsetEnergyNum, originPropEnergyNumPos.z);
		} 
	}

	private void SetProNumShow(){
		// In-game items and energy packs show the amount on the green badge; other types use the
		// plain number label.
		if (itemData.propType == PropType.InGameItem) {
			itemPropGreenLabel.text = itemData.propAmount.ToString ();
			itemPropGreenLabel.gameObject.SetActive (true);
			itemPropGreenBg.gameObject.SetActive (true);

			itemPropEnergyNum.gameObject.SetActive (false);
			itemPropNum.gameObject.SetActive (false);
		} else if (itemData.propType == PropType.EnergyPack) {
			itemPropGreenLabel.text = itemData.propAmount.ToString ();
			itemPropGreenLabel.gameObject.SetActive (true);
			itemPropGreenBg.gameObject.SetActive (true);

			// The energy bonus gets a leading plus, e.g. 5 becomes "+5".
			itemPropEnergyNumLabel.text = "+" + itemData.propEnergyNum.ToString ();
			itemPropEnergyNum.gameObject.SetActive (true);

			itemPropNum.gameObject.SetActive (false);
		} else {
			itemPropGreenLabel.gameObject.SetActive (false);
			itemPropGreenBg.gameObject.SetActive (false);

			itemPropEnergyNum.gameObject.SetActive (false);
			itemPropNum.text = itemData.propAmount.ToString ();
			itemPropNum.gameObject.SetActive (true);
		}
	}

	private void SetPriceShow(){
		//check-out if the pacakge is off, update the showed numbers
		//(e.g, origin price should have a wire-line crossing it, and the real price should be the discounted price)
		if (itemData.propIsDiscount) {
			itemDiscountTag.gameObject.SetActive (true);
			itemDiscountTagLabel.gameObject.SetActive (true);
			cutOffMark.SetActive (true);

			itemDiscountPrice.gameObject.SetActive (true);
			itemOriginalPrice.gameObject.SetActive (true);
			itemDiscountTagLabel.text = itemData.propDiscount.ToString () + "%";
			// Integer math, multiplied first: cost 500 at 80 gives 400, and 199 at 15 gives 29 as
			// the remainder is dropped.
			itemDiscountPrice.text = ((itemData.propCost * itemData.propDiscount) / 100).ToString ();

		} else {
			itemDiscountTag.gameObject.SetActive (false);
			itemDiscountTagLabel.gameObject.SetActive (false);
			cutOffMark.SetActive (false);
			itemDiscountPrice.gameObject.SetActive (false);
			itemOriginalPrice.gameObject.SetActive (true);
			itemDiscountPrice.text = string.Empty;
			itemOriginalPrice.color = new Color (0.96862745f, 0.84313726f, 0.30588236f);
		}
		 // The original price always shows the full cost, in both branches.
		 itemOriginalPrice.text = itemData.propCost.ToString ();
	}

	private void SetPropEnergyNum(){
		if (itemData.propType == PropType.EnergyPack) {
			//calculate the position of the plus icon to make it attached to the left of the energy num text
			//(rely on the different length of different num)
			float plusIconOffsetX = -0.025f;
			float textWidth = Utils.GetTextWidth (itemPropEnergyNumLabel, true);
			Vector3 originPos = itemPropEnergyNumIcon.transform.localPosition;
			Vector3 numPos = itemPropEnergyNumLabel.transform.localPosition;
			// Assumes the label is centred on its position: at x 0.3 with width 0.2 the icon lands
			// at 0.175, just left of the text.
			float finalPosX = numPos.x - textWidth / 2 + plusIconOffsetX;
			itemPropEnergyNumIcon.transform.localPosition = new Vector3 (finalPosX, originPos.y, originPos.z);
		}
	}
		
	/// <summary>
	/// Not called within this class; SetItemData points the button's broadcast at this object.
	/// Reports itemIndex from the data.
	/// </summary>
	void On_ButtonUp(Button button) {
		if(onItemButtonClick!=null){
			onItemButtonClick (this.itemIndex);
		}
	}
}
