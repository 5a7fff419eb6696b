/*
 * Fills the static text of a roadblock popup from local data: Init looks up the roadblock settings
 * and the star total for the mode, then StaticUIUpdata writes the localized texts.
 */
using UnityEngine;
using TMPro;

public class CNRoadblockContent112 : PopupContent
{
	private DataManager dataManager;

	public TextMeshPro NEED_STAR_UNLOCK;
	public TextMeshPro starsProcess;
	public TextMeshPro NEED_MORE_FRIEND_POINT;
	public TextMeshPro GET_MORE_FRIEND_POINT;

	public TextMeshPro friendPoint;
	
	public Button friendPointbtn;
	public Button getMoreFriendPointbtn;

	private RoadblockSettings roadBlockSettings;
	private int allStarsNumber = 0;

	private int evenNeedStarCount = 0;

	private string roadblockIdWithPrefix;
	

	public void Init (string roadblockId,LevelMode levelMode) {
		dataManager = DataManager.Instance;
		roadBlockSettings = dataManager.GetRoadblockSettings (roadblockId);
		allStarsNumber = dataManager.GetStarsAmount (levelMode);

		// The shortfall is clamped at zero: 30 needed with 22 owned gives 8, and with 35 owned
		// gives 0.
		this.evenNeedStarCount = roadBlockSettings.stars - allStarsNumber > 0 ? roadBlockSettings.stars - allStarsNumber : 0;

		roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix (levelMode, roadblockId);

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));//设置PopUP的标题
	

		StaticUIUpdata ();

	}

	//更新静态的不需要服务器信息的UI部分
	private void StaticUIUpdata (){
		// Only the star shortfall is formatted in; both friend point labels get fixed terms.
		NEED_STAR_UNLOCK.text = string.Format (I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/NEED_STAR_UNLOCK"), evenNeedStarCount);

		NEED_MORE_FRIEND_POINT.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/NEED_MORE_FRIEND_POINT");
		GET_MORE_FRIEND_POINT.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/GET_MORE_FRIEND_POINT");
	}
}
