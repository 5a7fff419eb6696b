/*
 * Builds one purchasable package entry in a buy popup. Init stores the package record and sets up
 * the button. It then clones prefab views for the price, name and icon, plus an optional
 * best-offer badge, each under its anchor transform, and fills the clones with the record's data.
 * Button releases arrive in On_ButtonUp and are passed to onItemButtonClick as the record's index,
 * so the owner of the list can tell which entry was pressed.
 */
using UnityEngine;
using System;
using TMPro;
using I2.Loc;

public class CNPackageBuyPopupItem : MonoBehaviour {

	[Header("Linked Objects")]
	public SpriteRenderer bg;

	public GameObject priceView;
	public GameObject bestView;
	public GameObject nameView;
	public GameObject iconView;
	public GameObject iconViewTime2;
	public GameObject iconViewTime3;


	public Transform pricePlaceholder;
	public Transform bestPlaceholder;
	public Transform namePlaceholder;
	public Transform iconPlaceholder;
	public Transform iconPlaceholderTime2;
	public Transform iconPlaceholderTime3;

	public StandardButton button;
	private SubContentPackageItemVO itemData;
	public Action<int> onItemButtonClick;
	private int itemIndex;
	private string packageName;

	/// <summary>
	/// packageName, itemIndex and itemData must be set first, because GetObjBest, GetObjIcon and
	/// the Init helpers read them. The best badge is only placed and gets no data.
	/// </summary>
	public void Init(SubContentPackageItemVO packageItemData){
		this.packageName = packageItemData.packageName;
		this.itemIndex = packageItemData.index;
		this.itemData = packageItemData;
		InitButton ();

		GameObject priceChildObj = CreatePopupChildView (pricePlaceholder, priceView, "Price Label");
		GameObject bestChildObj  = GetObjBest();
		GameObject nameChildObj = CreatePopupChildView (namePlaceholder, nameView, "Name Label");
		GameObject iconChildObj = GetObjIcon();

		InitPackageNum (iconChildObj);
		InitLabelChildView (nameChildObj);
		InitPriceChildView (priceChildObj);

	}

	private GameObject GetObjBest(){
		if (itemData.packageIsShowBestLabel) {
			return CreatePopupChildView (bestPlaceholder, bestView, "Best Label");
		}
		return null;
	}

	/// <summary>
	/// Two exact package names select their own icon prefab and anchor. Any other name, including
	/// null, falls back to the normal icon.
	/// </summary>
	private GameObject GetObjIcon(){
		if (packageName == "LimitPack2") {
			return CreatePopupChildView (iconPlaceholderTime2, iconViewTime2, "Icon LabelPack 2");
		} else if (packageName == "LimitPack3") {
			return CreatePopupChildView (iconPlaceholderTime3, iconViewTime3, "Icon Label Pack 3");
		} else {
			return CreatePopupChildView (iconPlaceholder, iconView, "Icon Label Normal");
		}
	}

	/// <summary>
	/// Assigning transform.parent keeps the world position, so the local position is reset
	/// afterwards to put the clone exactly on its anchor.
	/// </summary>
	private GameObject CreatePopupChildView(Transform childViewAnchor,GameObject objectChildView,string objName){
		GameObject obj = GameObject.Instantiate (objectChildView);
		obj.name = objName;
		obj.transform.parent = childViewAnchor;
		obj.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		return obj;
	}
	private void InitPriceChildView(GameObject obj)
	{
		// update data
		CNShopPackagePrice dataObj = obj.GetComponent<CNShopPackagePrice>();

		// get price label
		TextMeshPro priceLabel = obj.GetComponent<TextMeshPro>();
		priceLabel.text = LocalizationManager.GetTermTranslation("GIFT_PACK/GIFT_BUY");
		int originalPrice = itemData.packageFakeCost;
		// The discount is a percentage applied with integer division, which truncates. For
		// example, a cost of 199 at 75 gives 14925 / 100 = 149.
		int currentPrice = itemData.packageCost * itemData.packageDiscount / 100;
		CoinType type = itemData.packageCoinType;
		dataObj.Init(originalPrice, currentPrice,type);
	}

	private void InitLabelChildView(GameObject obj)
	{
		TextMeshPro nameLabel = obj.GetComponent<TextMeshPro>();
		nameLabel.text = itemData.packageTitle;
	}

	private void InitPackageNum(GameObject obj){
		CNShopPackageIconLabel dataObj = obj.GetComponent<CNShopPackageIconLabel>();
		dataObj.Init (itemData.iconNumArr);
	}
		
	/// <summary>
	/// Routes the button's events to this object, where On_ButtonUp handles them. It is public, so
	/// it can be called again without Init.
	/// </summary>
	public void InitButton(){
		button.gameObject.SetActive (true);
		button.buttonName = string.Empty;
		button.useBroadcast = true;
		button.receiverGameObject = this.gameObject;
	}

	/// <summary>
	/// When no listener is attached, the click is ignored.
	/// </summary>
	void On_ButtonUp(Button button) {
		if(onItemButtonClick!=null){
			onItemButtonClick (this.itemIndex);
		}
	}
}
