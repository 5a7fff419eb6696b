using UnityEngine;

/// <summary>
/// The social sign-in button. As a connect button it shows the connect face and is named
/// "Facebook", the name its receiver answers to.
/// </summary>
public class FacebookButton : Button {

	public GameObject connectFace;

	public void SetAsConnectButton () {
		buttonName = "Facebook";
		connectFace.SetActive(true);
	}
}
