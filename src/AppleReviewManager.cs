/*
 * Asks the player to rate the app and remembers the answer in DataManager under an "is reviewed"
 * flag. Review builds a ReviewInfo with a localized title, message and three buttons. It returns
 * false without prompting when the flag is already set or the online Review switch is off.
 * OnAlertClicked turns the clicked button index into a new flag value and then runs the callback
 * that Review stored. ReviewForEditor runs the same flow through an IMGUI component added to a
 * host GameObject, and the component removes itself after any click.
 */
using UnityEngine;

public class AppleReviewManager {
	public const string APP_ID = "YOUR_APP_STORE_APP_ID";
	/// <summary>
	/// These localization terms are looked up through GetLocaliztionString; the button array order
	/// (OK, later, cancel) fixes the indices 0, 1 and 2 that both click handlers switch on.
	/// </summary>
	public const string KEY_BUTTON_OK = "RATE/REVIEW_OK";
	public const string KEY_BUTTON_LATER = "RATE/REVIEW_LATER";
	public const string KEY_BUTTON_CANCEL = "RATE/REVIEW_CANCEL";
	public const string KEY_TITLE = "RATE/REVIEW_TITLE";
	public const string KEY_MESSAGE = "RATE/REVIEW_MESSAGE";
	/// <summary>
	/// DataManager key holding 1 once the player has answered for good; any other stored value
	/// reads as not reviewed.
	/// </summary>
	const string KEY_IS_REVIEWED = "isAppReviewed";
	
	public const string KEY_SHARE_TITLE = "GENERAL/SHARE_TITLE";
	public const string KEY_SHARE_SUCCESS = "GENERAL/SHARE_SUCCESS";
	public const string KEY_SHARE_FAILED = "GENERAL/SHARE_FAILED";
	public const string KEY_SHARE_CONFIRM = "GENERAL/SHARE_CONFIRM";

	/// <summary>
	/// Callback kept from Review until a button is handled; being static, a newer Review call
	/// replaces it.
	/// </summary>
	static System.Action onReviewClosed;

	
	/// <summary>
	/// Pending popup whose labels OnAlertButtonClicked matches clicks against; while null, clicks
	/// are ignored.
	/// </summary>
	static ReviewInfo revInfo = null;

	/// <summary>
	/// Only wraps the constructor; the local of the same name leaves the static revInfo untouched.
	/// </summary>
	public static ReviewInfo GetReviewInfo(string appId, string title, string message, string[] buttons, System.Action<int> onButtonClicked) {
		ReviewInfo revInfo = new ReviewInfo(appId, title, message, buttons, onButtonClicked);
		return revInfo;
    }
    
    public static void ShowReviewPopup(ReviewInfo info) {
        
    }

    /// <summary>
    /// Maps a clicked button's label back to its index by the first exact, case-sensitive match, so
    /// with labels {"OK","Later","Cancel"} the name "Later" calls back with 1; duplicate labels
    /// always resolve to the first, and an unknown name does nothing.
    /// </summary>
    private static void OnAlertButtonClicked(string btnName) {
        if (revInfo != null && revInfo.buttons != null) {
            for (int i = 0; i < revInfo.buttons.Length; i++) {
                if (string.Equals(btnName, revInfo.buttons[i]) && revInfo.onButtonClicked != null) {
                    revInfo.onButtonClicked(i);
                    // Dropping the pending info after the first handled click makes later clicks
                    // no-ops.
                    if (revInfo.autoDispose) {
                        revInfo = null;
                    }
                    return;
                }
            }
        }
    }

	public static void OpenAppleReviewPage(string appId) {
		
    }
	
	public static bool IsReviewed {
        get {
			int isReviewed = DataManager.Instance.GetInt(KEY_IS_REVIEWED);
			return isReviewed == 1;				
        }
        set {
			int v = value ? 1 : 0;
			DataManager.Instance.SetInt(KEY_IS_REVIEWED, v, false);
        }
    }
	
	/// <summary>
	/// Checks the flag first, then keeps onClosed, then the online switch; true means a popup was
	/// requested.
	/// </summary>
	public static bool Review (System.Action onClosed = null) {
		if (IsReviewed) return false;
		
		onReviewClosed = onClosed;

		if (!OnlineParams.GetBool(OnlineKeys.Review)) return false;
		
		ShowReviewPopup(new ReviewInfo(AppleReviewManager.APP_ID
		      				, GetLocaliztionString(KEY_TITLE)
		      				, GetLocaliztionString(KEY_MESSAGE),
		      				new string[] {GetLocaliztionString(KEY_BUTTON_OK), GetLocaliztionString(KEY_BUTTON_LATER), GetLocaliztionString(KEY_BUTTON_CANCEL)},
		      				OnAlertClicked
		      				));
		return true;
	}

	/// <summary>
	/// Index 1 stores false so a later Review call prompts again; indices 0 and 2 end prompting.
	/// The callback runs for every index, including ones outside the switch.
	/// </summary>
	static void OnAlertClicked(int index) {
		switch(index) {
		case 0:
			IsReviewed = true;
				OpenAppleReviewPage(AppleReviewManager.APP_ID);
			break;
			
		case 1:
			IsReviewed = false;
			break;
			
		case 2:
			IsReviewed = true;
			break;
		}

		if (onReviewClosed != null) onReviewClosed();
	}

	public static string GetLocaliztionString(string key) {
		return I2.Loc.LocalizationManager.GetTermTranslation(key);
	}
	
	public static void ShowSharePopup(bool success = true) {
		
	}
}

/// <summary>
/// Popup description; the constructor replaces a null or empty button list with {"OK","Cancel"}, so
/// the click handlers always see at least one label.
/// </summary>
public class ReviewInfo {
    public string appId;
    public string title;
    public string message;
    public string[] buttons;
    public System.Action<int> onButtonClicked;
    public bool autoDispose = true;
	    
    public ReviewInfo(string aAppId, string aTitle, string aMessage, string[] aButtons, System.Action<int> aOnButtonClicked) {
        appId = aAppId;
        title = aTitle;
        message = aMessage;
        buttons = aButtons;
        onButtonClicked = aOnButtonClicked;
        
        if (buttons == null || buttons.Length < 1) {
			buttons = new string[] {"OK", "Cancel"};
		}
    }
}

public class ReviewForEditor : MonoBehaviour {
	static System.Action onReviewClosed;

	ReviewInfo _info;
	/// <summary>
	/// Pixel gap placed after each button and also taken off each button's height.
	/// </summary>
	float gap = 10f;
	float btnW;
	float startX;
	float startY;

	/// <summary>
	/// On a 1080x1920 screen, buttons span 1080 pixels and the column starts 576 pixels down.
	/// </summary>
	void Awake() {
		btnW = Screen.width;
		startX = Screen.width * 0.25f;
		startY = Screen.height * 0.3f;
	}

	/// <summary>
	/// Adds a new component to host on each successful call; unlike AppleReviewManager.Review, it
	/// does not check the online switch and index 0 does not open a page.
	/// </summary>
	public static bool Review (GameObject host, System.Action onClosed = null) {
		if (AppleReviewManager.IsReviewed) return false;
		
		onReviewClosed = onClosed;
		var info = new ReviewInfo(AppleReviewManager.APP_ID
		                          , AppleReviewManager.GetLocaliztionString(AppleReviewManager.KEY_TITLE)
		                          , AppleReviewManager.GetLocaliztionString(AppleReviewManager.KEY_MESSAGE)
		                          , new string[] {AppleReviewManager.GetLocaliztionString(AppleReviewManager.KEY_BUTTON_OK)
		                          		, AppleReviewManager.GetLocaliztionString(AppleReviewManager.KEY_BUTTON_LATER)
		                          		, AppleReviewManager.GetLocaliztionString(AppleReviewManager.KEY_BUTTON_CANCEL)}
		                          , (int index) => {
			switch(index) {
			case 0:
			case 2:
				AppleReviewManager.IsReviewed = true;
				break;
			case 1:
				AppleReviewManager.IsReviewed = false;
				break;
			}

			if (onReviewClosed != null) onReviewClosed();
			
		});
		
		var comp = host.AddComponent<ReviewForEditor>();
		comp._info = info;
		return true;
	}
	
	void OnGUI() {
		if (_info == null) return;
		
		// 10% of the screen height minus the gap; with a height of 1920 each button is 192 - 10 =
		// 182 pixels tall.
		float btnH = Screen.height * 0.1f - gap;
		GUILayout.Space(startY);

		for (int i = 0, size = _info.buttons.Length; i < size; i++) {
			if (GUILayout.Button(_info.buttons[i], GUILayout.Width(btnW), GUILayout.Height(btnH))) {
				if (_info.onButtonClicked != null) _info.onButtonClicked(i);
				// Removes only this component, not the host, so the buttons stop drawing after one
				// click.
				Destroy(this);
			}
			GUILayout.Space(gap);
        }
    }
}
