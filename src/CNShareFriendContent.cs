/*
 * Drives a share-with-friends popup. Init fills the localized labels, reads the device id and the
 * stored session id, and derives an MD5 request signature from them. It then builds the status,
 * inviter and QR-code URLs, starts a coroutine that fetches the status, and draws the QR-code URL
 * as a 256-pixel texture. The status reply is parsed as JSON into getStatusData, and the two small
 * classes at the end hold the numeric reply fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Duello;
using Yodo1JSON;
using TMPro;


public class CNShareFriendContent : PopupContent {
	public Button CDKeyStandardButton;
	public Text inputText;
	public  Texture2D encoded;
	public string  QRCodeUrl;
	public RawImage ima;
	public string sign;

	[Header("getStatus")]
	public string getStatusUrl;
	[Header("setInviter")]
	public string setInviterUrl;

	public DataManager dataManager;
	public delegate void UrlCallBack(WWW info);
	public UrlCallBack OnUrlCallBack;
	public GetStatusData getStatusData;

	public TextMeshPro fpcount;
	public TextMeshPro coincount;
	public TextMeshPro SHARE_FRIEND_COIN_TEXT;
	public TextMeshPro SHARE_FRIEND_FP_TEXT;
	public TextMeshPro ShareToFriendsLabel;
	public TextMeshPro MyShareKey;
	public TextMeshPro TheirShareKey;
	public TextMeshPro Get;
	public TextMeshPro MyKeyLable;

	public string severUrl = "http://203.0.113.129:1116/"; 
	public string sid = string.Empty;
	public string uid = "sampleuser1";
	public string getStatus_a = "getStatus";
	public string setInviter_a = "setInviter";

	/// <summary>
	/// Order matters here: uid and sid must be read before sign, and sign before the URLs that
	/// contain it. The URLs are built only once, so later changes to uid or sid do not reach them.
	/// </summary>
	public void Init() {
		StaticUIUpdata ();
		dataManager = DataManager.Instance;
		getStatusData = new GetStatusData ();
		uid = Yodo1SDK.DeviceId;
		sid = dataManager.userData.GetString ("sid");
		// The signature is the MD5 of a fixed prefix followed by uid and sid, so it changes
		// whenever either value changes.
		sign = Utils.CreateMd5 ("SHARE_SIGN_KEY" + uid+ sid);
		this.getStatusUrl = GetStatusUrl ();
		this.setInviterUrl = SetInviterUrl ();
		StartCoroutine(GetString(getStatusUrl,OnShareUrlCallBack));
		QRCodeUrl = GetQRCodeUrl();
		ima.texture = Utils.CreateQRCode (QRCodeUrl, 256);
	}

	/// <summary>
	/// This query sends the action, uid and sign. sid reaches it only through sign, while
	/// SetInviterUrl also sends sid directly.
	/// </summary>
	private string GetStatusUrl(){
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("a",getStatus_a);
		dic.Add("uid",uid);
		dic.Add("sign",sign);
		return Utils.CreateUrl (severUrl, dic);
	}

	private string SetInviterUrl(){
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("a",setInviter_a);
		dic.Add("uid",uid);
		dic.Add("sid",sid);
		dic.Add("sign",sign);
		return Utils.CreateUrl (severUrl, dic);
	}

	/// <summary>
	/// The QR code encodes only the base address and uid, with no action or signature.
	/// </summary>
	private string GetQRCodeUrl(){
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid",uid);
		return Utils.CreateUrl (severUrl, dic);
	}

	/// <summary>
	/// Yields until the request finishes, then hands the finished WWW to the callback. With a null
	/// callback, the result is dropped.
	/// </summary>
	IEnumerator GetString(string url,UrlCallBack OnUrlCallBack=null)
	{
		WWW www = new WWW(url);   
		while (!www.isDone) {
			yield return www;
			Debug.Log (www.text);
		}
		if (OnUrlCallBack != null)
			OnUrlCallBack (www);
	}

	/// <summary>
	/// The casts assume all four keys are present and the numbers arrive as long. A missing key or
	/// a different type throws and is logged, leaving getStatusData filled only up to the failing
	/// field.
	/// </summary>
	private void OnShareUrlCallBack(WWW www) {
		if (www.error == "Null") {
			Debug.LogError (www.error);
		} else {
			try {
				object jsonInfo = Yodo1JSON.JSONObject.Deserialize ( www.text );
				Dictionary<string, object> infodic = (Dictionary<string,object>)jsonInfo;
				getStatusData.code = (long)infodic["code"];
				getStatusData.addedCoin = (long)infodic["addedCoin"];
				getStatusData.addedFP = (long)infodic["addedFP"];
				getStatusData.sid = (string)infodic["sid"];
			} catch (Exception e) {
				Debug.LogError (e.Message);
			}
		}
	}

	void On_ButtonUp(Button button) {
		if (button.name == "Get") {
			
		} else if (button.name ==  "Share") {
		}
	}

	private void StaticUIUpdata(){
		// Both share texts take two format arguments, which are filled here with the fixed numbers
		// 99 and 999.
		SHARE_FRIEND_COIN_TEXT.text = string.Format (LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_COIN_TEXT"),99,999);
		SHARE_FRIEND_FP_TEXT.text = string.Format (LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_FP_TEXT"),99,999);
		ShareToFriendsLabel.text = LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_BUTTON");
		MyShareKey.text = LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_MY_KEY");
		TheirShareKey.text = LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_THEIR_KEY");
		Get.text = LocalizationManager.GetTermTranslation ("SHARE_TO_FRIEND/SHARE_FRIEND_GET");
	}
}

/// <summary>
/// The field names match the keys read in OnShareUrlCallBack.
/// </summary>
public class GetStatusData{
	public long code;
	public long addedCoin;     
	public long addedFP; 
	public string sid;       
	public GetStatusData() { } 
}

/// <summary>
/// Holds the same reward fields as GetStatusData, without sid.
/// </summary>
public class SetInviterDate {
	public long code;
	public long addedCoin;
	public long addedFP;
	public SetInviterDate() {}
}
