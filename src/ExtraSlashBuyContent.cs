/*
 * Sets up the in-game helper that offers an extra slash. Init rolls a discount chance from the
 * ExtraSlash quick item and configures the base helper with texts and a hard-coin price. It then
 * prices the purchase button from the original cost and names the button after the roll. Purchase
 * and dismissal are passed to the game controller together with this popup.
 */
using UnityEngine;
using TMPro;

public class ExtraSlashBuyContent : GameHelperContent 
{
	#region Linked Objects

	[Header("Sprite Coin")]
    public SpriteRenderer coin;
    public Sprite hardCoin;
    public Sprite rmbCoin;

    [Header("Special Coin")]
    public GameObject specialPriceTag;

    public GameObject iosBoard;
    public GameObject androidBoard;

    public GameObject TwoChoise;
    public GameObject OneChoise;
    public TextMeshPro priceLable;


    private bool isSpecialChance;
    private CoinType extraSlashCoinType = CoinType.Hard;

    #endregion
	
	#region Init
	
	public void Init (GameController gameCtrl)
	{
        QuickItem extraSlashConfig = dataManager.GetQuickItem("ExtraSlash");
        // Random.value lies in [0, 1], so with discountChance 0.2 about one call in five takes the
        // special path, and a chance of 0 never does.
        isSpecialChance = Random.value < extraSlashConfig.discountChance;

        coin.sprite = hardCoin;
        extraSlashCoinType = CoinType.Hard;

		string text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SLASH/NO_MORE_SLASH");
        string rightButtonTitle = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
        string title = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        bool useSpecialOffer = true;

        Init(gameCtrl, text, title, rightButtonTitle, InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash),
            useSpecialOffer, extraSlashCoinType, false);

        IAPSettings settings = IAPSettings.GetSettings("SaveMe");
		// The price comes from the booster's costOriginal. The SaveMe IAP settings only decide
		// whether the price is set at all.
		if (settings != null)
        {
            float originCost = dataManager.GetQuickItem(BoosterType.ExtraSlash).settings.costOriginal;
            
            purchaseButton.SetPriceWithPriceNumAndCoinType(originCost, extraSlashCoinType);
        }

        if (isSpecialChance)
        {
            specialPriceTag.SetActive(true);
            // The roll is kept only in the button name and the visible price tag.
            purchaseButton.buttonName = "SpecialPrice";
        }
        else
        {
            specialPriceTag.SetActive(false);
            purchaseButton.buttonName = "Purchase";
        }

        // The iOS board is shown and the Android one hidden on every platform.
        iosBoard.SetActive(true);
        androidBoard.SetActive(false);
    }
	
	#endregion
	
	#region Helper Methods
	
	protected override void OnItemSuccesfulyPurchased ()
	{
		base.OnItemSuccesfulyPurchased();
        gameController.OnExtraSlashPurchasedOnHelperPopup(popup);
	}
	
	protected override void OnItemPurchaseDismissed ()
	{
		base.OnItemPurchaseDismissed();
        gameController.OnExtraSlashDismissedOnHelperPopup(popup);
	}

	#endregion
}
