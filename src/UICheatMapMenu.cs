using UnityEngine;

public class UICheatMapMenu : BaseDebugUI {
	[Header("Anchor Right")]
	public Button btnAddSoftCoin;
	public Button btnAddHardCoin;

	float uiContentStartX;

	// Use this for initialization
	void Start () {
		//Offset Layout Object According to Device Screen Size,               
		float posX = Device.orthoScreenWidth * 0.5f - iSlash.Config.uiContentMargin;
		Vector3 pos = transform.position;
		pos.x = posX - btnAddSoftCoin.size.x * .5f;
		transform.position = pos;
	}
}
