/*
 * Runs an energy-pack panel with small, mid and large buttons, routed by buttonName. Using a
 * stocked pack consumes one through DataManager.UseEngeryPack and refreshes the counts. An empty
 * small pack shows a tip for two seconds. An empty mid or large pack opens a shop popup, and the
 * counts refresh when that popup closes. UpDateBottomCount writes the three counts, greys the
 * small button when it is empty, and switches the mid and large labels between use and buy. Start
 * runs Init first because the refresh reads the dataManager cached there.
 */
using UnityEngine;

public class CNEnergyBuyPackage : MonoBehaviour {

	[Header("LinkedObject")]
	public TMPro.TextMeshPro	labelFreeItemNum;		// pack0个数
	public GameObject 			tipsObject;				// pack0个数为0时点击显示提示语 此对象控制其显示大小
	public	TMPro.TextMeshPro	labelTipsMessage;

	[Header("Bottom Icon")]
	public	TMPro.TextMeshPro[]	bottomTags;				//底部显示个数的位置数组 - 其中第一个默认总是pack0的个数
	
	[Header("Buttons")]
	public	Button				buttonPackSmall;
	public	TMPro.TextMeshPro	lablePackSmall;
	public	Button				buttonPackMid;
	public	TMPro.TextMeshPro	lablePackMid;
	public	Button				buttonPackLarge;
	public	TMPro.TextMeshPro	lablePackLarge;

	//pack0个数为0时按钮需要置灰 此处快速将背景置灰 state0为正常 state1为置灰
	public	Sprite				grayButton;
	public	SpriteRenderer		smallBg;	

	//临时变量属性
    private DataManager         dataManager;                
    /// <summary>
    /// Holds the small button's normal background while the grey sprite is shown, so it can be
    /// restored later.
    /// </summary>
    private Sprite              oldButton;      

	void Start () {
		// Init must come first: it caches dataManager, which UpDateBottomCount reads.
		Init();
		UpDateBottomCount();
	}

	public void Init()
	{
		HideTips();
        dataManager = DataManager.Instance;
		lablePackSmall.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
	}
	
	void On_ButtonUp(Button button)
	{
		// Names other than these three are ignored.
		switch (button.buttonName){
		case "button_free":
            UsePackSmall();
            break;
		case "button_pack1":
			UsePackMid();
			break;
		case "button_pack2":
			UsePackLarge();
			break;
		}
	}
	
	// 购买商品关闭时更新底部数量 - pack1及pack2
	void OnShopPropClose()
	{
		UpDateBottomCount();
	}

	//显示及隐藏提示语
	public void ShowTips()
	{
		tipsObject.SetActive(true);
	}

	public void HideTips()
	{
		tipsObject.SetActive(false);
	}

	// 消费pack0
    public void UsePackSmall()
    {
		if (dataManager.energyPackSmallCount > 0) {
			dataManager.UseEngeryPack (EnergyPack.EnergyPackSmall, 1);
			UpDateBottomCount ();
		} else {
			// Cancelling before re-scheduling keeps the tip open for a full two seconds after the
			// latest press.
			CancelInvoke("HideTips");
			ShowTips ();
			Invoke ("HideTips", 2F);
		}
    }

	// 消费pack1 - 如果是0弹出半价商品界面 其余情况下消费掉pack
	public void UsePackMid()
	{
		if (dataManager.energyPackMidCount <= 0) {
			SubContentPropItemVO subcontentVO = CNShopDataManager.Instance.GetPropItemWithName(CurrentPropName.EnergyPackMid);
			// A close handler is added to each new popup's content, so the counts refresh after
			// the popup closes.
			Popup propPopup		= PopupManager.CreateShopPropPopup(subcontentVO);
			((CNShopPropPopupContent)propPopup.content).onShopPropClose += OnShopPropClose;
			propPopup.Show(true, true);
			Debug.Log(">>>> Show Pack1");
		} else {
			dataManager.UseEngeryPack(EnergyPack.EnergyPackMid, 1);
			UpDateBottomCount();	
		}
	}

	// 消费pack2 - 如果是0弹出半价商品界面 其余情况下消费掉pack
	public void UsePackLarge()
	{
		if (DataManager.Instance.energyPackLargeCount <= 0) {
			SubContentPropItemVO subcontentVO = CNShopDataManager.Instance.GetPropItemWithName(CurrentPropName.EnergyPackLarge);
			Popup propPopup		= PopupManager.CreateShopPropPopup(subcontentVO);
			((CNShopPropPopupContent)propPopup.content).onShopPropClose += OnShopPropClose;
			propPopup.Show(true, true);
			Debug.Log(">>>> Show Pack2");
		} else {
			dataManager.UseEngeryPack(EnergyPack.EnergyPackLarge, 1);
			UpDateBottomCount();	
		}
	}

	//更新底部pack总数目
	void UpDateBottomCount()
	{
		// bottomTags needs at least three entries: index 0 is small, 1 is mid and 2 is large.
		bottomTags[0].text = DataManager.Instance.energyPackSmallCount.ToString();
		bottomTags[1].text = DataManager.Instance.energyPackMidCount.ToString();
		bottomTags[2].text = DataManager.Instance.energyPackLargeCount.ToString();;

		// 当pack0为0时变灰色
		if(dataManager.energyPackSmallCount > 0){
			buttonPackSmall.enabled = true;
			// Restores only if a normal sprite was saved, meaning the button was greyed at least
			// once.
			if (oldButton != null) {
				smallBg.sprite = oldButton;
			}
			lablePackSmall.color = Color.white;
		} else {
			buttonPackSmall.enabled = false;
			// The sprite is saved only when it is not already grey, so repeated empty refreshes
			// never overwrite the saved normal sprite.
			if (smallBg.sprite != grayButton) {
				oldButton = smallBg.sprite;
			}
            smallBg.sprite = grayButton;
            // 214/255 is about 0.84 in each channel, a light grey.
            lablePackSmall.color = new Color(214F/255F, 214F/255F, 214F/255F);
		}

		if (dataManager.energyPackMidCount > 0) {
			// A stocked pack offers "use". An empty one offers "buy", matching the popup path in
			// UsePackMid and UsePackLarge.
			lablePackMid.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
		} else {
			lablePackMid.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_BUY");
		}

		if (dataManager.energyPackLargeCount > 0) {
			lablePackLarge.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
		} else {
			lablePackLarge.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_BUY");
		}
	}
}
