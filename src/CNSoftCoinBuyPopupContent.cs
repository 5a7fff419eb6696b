/*
 * Popup content that converts hard coins into soft coins at the fixed rate held in a
 * HardCoinBuySoftCoinVO. Init fills the labels and title. A press on the purchase button either
 * makes the exchange and closes the popup, or opens a hard-coin store when the player cannot
 * afford it.
 */
using System;
using TMPro;
using UnityEngine;


public class CNSoftCoinBuyPopupContent : PopupContent
{
    [Header("LinkObj")]
    public TextMeshPro softCoinLable;
    public TextMeshPro hardCoinLable;
    public Button purchaseButton;

    private DataManager dataManager;
    public HardCoinBuySoftCoinVO coinVO;

    public void Init(HardCoinBuySoftCoinVO coinData = null)
    {
        dataManager = DataManager.Instance;
        // A null argument keeps the coinVO already assigned to the component.
        if(coinData != null)
        {
            coinVO = coinData;
        }
        softCoinLable.text = "x" + coinVO.softCoin.ToString();
        hardCoinLable.text = coinVO.hardCoin.ToString();
        popup.titleText = I2.Loc.LocalizationManager.GetTermTranslation("PREBOOSTER/NOT_ENOUGH_YINYANG");
    }

    void On_ButtonUp(Button button)
    {
        if (button.name == "CoinPurchase")
        {
            HardCoinBuySoftCoin();
        }
    }

    void HardCoinBuySoftCoin()
    {
        // An exact balance is enough: with a cost of 5 and 5 hard coins, the exchange goes through
        // and leaves 0.
        if (coinVO.hardCoin <= dataManager.hardCoin)
        {
            dataManager.hardCoin -= coinVO.hardCoin;
            dataManager.softCoin += coinVO.softCoin;
            popup.Close();
        }
        else
        {
            // The hard-coin store opens on top of this popup, which stays open.
            Popup hcp = PopupManager.CreateHardCoinBuyPopup("HardCoin");
            hcp.Show();
        }
    }

	public override void OnButtonStatusChanged (bool enabled)
	{
		purchaseButton.isActive = enabled;
	}
}
/// <summary>
/// Serializable exchange rate. The parameterless constructor leaves both amounts at 0.
/// </summary>
[Serializable]
public class HardCoinBuySoftCoinVO
{
    public int hardCoin = 0;
    public int softCoin = 0;

    public HardCoinBuySoftCoinVO(){}
    public HardCoinBuySoftCoinVO(int hardCoinCount,int softCoinCount)
    {
        hardCoin = hardCoinCount;
        softCoin = softCoinCount;
    }
}
