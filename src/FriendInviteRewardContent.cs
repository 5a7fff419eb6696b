/*
 * Shows a popup that awards hard coins for inviting friends. Init fills the badge, text and button
 * from the reward data and hides the close button, so Collect is the way out. Collect grants the
 * reward through the reward manager, logs an analytics event and closes the popup.
 */
using I2.Loc;
using TMPro;

public class FriendInviteRewardContent : PopupContent 
{
    #region Variables

    private DataManager dataManager;
    private RewardData rewardData;

	#endregion
	
	#region Linked Objects

	[UnityEngine.HeaderAttribute("Linked Objects")]
	public TextMeshPro descLabel;
    public ItemBuyPopupIcon rewardIcon;

    public StandardButton buttonCollect;

	#endregion
	
	#region Unity Methods

	private void Awake ()
	{
        // Cached once here, and CollectRewards relies on it.
        dataManager = DataManager.Instance;
	}

	#endregion
	
	#region Init
	
	public void Init (RewardData aRewardData)
	{
        rewardData = aRewardData;
		rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, rewardData.hardCoin));
		// The translated term is used as a format string, with the coin count as argument 0.
		descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), rewardData.hardCoin);
        buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("SOCIAL/INVITE_FRIENDS/REWARD_TITLE"));
		popup.closeButtonVisible = false;
	}

	#endregion

	#region Helper Methods

	private void CollectRewards ()
	{
        dataManager.rewardManager.CollectReward(rewardData, "FacebookFriends");
		LogEvent("Collected");
	}

    private void LogEvent (string eventName)
    {
        // Events read Reward:FriendInvite:<name>, for example Reward:FriendInvite:Collected.
        AnalyticsManager.LogEvent("Reward:FriendInvite:" + eventName);
    }

	#endregion

	#region Event Handlers
	
	private void On_ButtonUp (Button button)
	{
		switch (button.buttonName)
		{
		case "Collect":
			CollectRewards();
			popup.Close(withAnimation: true, destroy: true);
			break;
		}
	}

	#endregion
}
