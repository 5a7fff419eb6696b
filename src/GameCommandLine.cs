/*
 * IMGUI console for typed debug commands: a text area, Enter, Clean and close buttons, and a
 * result line, drawn each OnGUI in a space scaled from a 640x1024 reference. Input is lowercased,
 * stripped of newlines and routed by whichever of "set", "show" or "help" it contains. Set
 * commands change currencies, energy, level results, debug-UI visibility, the active player or
 * level unlocks through DataManager and the CheatManager on the same GameObject. Show commands
 * return text, or write user data to disk. Each handler returns the string shown as the log, and
 * the close button disables the component until CheatManager enables it again.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class GameCommandLine : MonoBehaviour
{
		const string INPUT_CONTROL_NAME = "command_input";
		const string VERSION = "0.0.6";
		const string DEFAULT_TEXT = "#请输入指令";
		const string ERROR_COMMAND = "#指令不存在!";

		//command key
		const string KEY_SET = "set";
		const string KEY_SHOW = "show";
		const string KEY_HELP = "help";

		//command tag
		const string TAG_HC = "hc"; 	//金币数量
		const string TAG_SC = "sc";
		const string TAG_EN = "en";
		const string TAG_UD = "ud";
		const string TAG_WIN = "win";
		const string TAG_EVENT = "evt";
		const string TAG_DUI = "dui";
		const string TAG_UID = "uid";
		const string TAG_PIF = "pif";
		const string TAG_OLP = "olp";
		const string TAG_LV = "lv";
		const string TAG_IE = "ie";
		const string TAG_DPT = "dplus";

		//LOG_INFO
		const string LOG_SET_HC = "#设置金币: {0}";
		const string LOG_SET_SC = "#设置银币: {0}";
		const string LOG_SET_EN = "#设置能量: {0}";
		const string LOG_SET_WIN = "#关卡胜利: Score: {0}";
		const string LOG_SET_WIN_ERROR = "#请进入战斗后再执行该命令.";
		const string LOG_SHOW_UD = "#用户数据 [{0}] 存储于: {1}";
		const string LOG_SAVE_EVT_DATA = "#保存活动关卡数据[{0}]: {1} ";
		const string LOG_SHOW_DUI = "#作弊UI状态: {0}";
		const string LOG_SET_UID = "#切换用户数据: [{0}]";
		const string LOG_SET_LV = "#关卡解锁至: [{0}]";

		const string infoStringPartten = @"-----------包体信息-----------

游戏名称: {0}
游戏包名: {1}
BuildNumber: {2}
VersionCode: {3}
渠道号: {4}

";

		//===========help Info============
		string[] helpInfoSet = new string[] {
				"----------- commandline [" + VERSION + "] ------------",
				string.Empty,
				"[1]设置命令 set [tag] [value]",
				string.Empty,
				"    设置软货币[数量]:  set sc [count]",
				"    设置硬货币[数量]:   set hc [count]",
				"    设置能量[数量]:  set en [count]",
				"    设置关卡得分[分数]:  set win [count]",
				"    设置作弊界面[开关]:  set dui [on/off]",
				"    设置用户ID[id]:  set uid [userId]",
				"    设置关卡解锁:  set lv [level] [stars] [score]",
				"    设置开启无限体力:  set ie",
				string.Empty,
				string.Empty,
				"[2]显示命令 show [tag] [value]",
				string.Empty,
				"    #用户数改为输出到指定的文档",
				"    显示用户数据:  show ud",
				"    显示包体信息:  show pif",
				"    显示在线参数:  show olp",
				"    显示在线DPlus发送统计:  show dplus",
				string.Empty,
				string.Empty,
		};


		string inputStr;
		string retStr;

		string logStr;
		DataManager dataManager;
		CheatManager manager;
		float btnW = 120f;
		float btnH = 40f;
		bool isShowDebugUI;


		/// <summary>
		/// Searched on every access, with no caching.
		/// </summary>
		public GameController gameController {
				get {
						GameObject controllers = GameObject.Find ("Controllers");
						if (controllers != null) {
								return controllers.GetComponentInChildren<GameController> ();
						}
						return null;
				}
		}

		string _helpInfo;

		/// <summary>
		/// Built on first use by joining helpInfoSet with newlines, so an empty entry becomes a
		/// blank line; it is rebuilt only while the cached text is empty.
		/// </summary>
		string helpInfo {
				get {
						if (string.IsNullOrEmpty (_helpInfo)) {
								_helpInfo = string.Empty;
								foreach (string info in helpInfoSet) {
										if (!string.IsNullOrEmpty (info)) {
												_helpInfo += info;
										}
										_helpInfo += "\n";
								}
						}
						return _helpInfo;
				}
		}

		//==========GUI===========
		Vector2 baseRes = new Vector2 (640f, 1024f);
		private float _guiScale = -1;
		/// <summary>
		/// Smaller of the width and height ratios to 640x1024, cached on first use; e.g. a
		/// 1280x1024 screen gives min(2, 1) = 1, and 1280x2048 gives 2.
		/// </summary>
		private float guiScale {
				get {
						if (_guiScale == -1) {
								float scaleX = Screen.width / baseRes.x;
								float scaleY = Screen.height / baseRes.y;
								_guiScale = Mathf.Min (scaleX, scaleY);
						}
						return _guiScale;
				}
		}

		void Start ()
		{
				Init ();
		}

		public void Init ()
		{
				inputStr = string.Empty;
				retStr = string.Empty;
				logStr = DEFAULT_TEXT;

				dataManager = DataManager.Instance;
				// CheatManager is looked for on this same GameObject; isShowDebugUI is copied from
				// it once, here.
				manager = gameObject.GetComponent<CheatManager> ();
				if (manager != null) {
						isShowDebugUI = manager.isShowDebugUI; 
				}
		}

		void OnGUI ()
		{
				// Sizes are divided by guiScale because the GUI matrix multiplies them back; e.g.
				// at scale 2 the 120-pixel button is laid out as 60 units and drawn 120 pixels
				// wide.
				float boxWidth = (Screen.width - btnW - 10) / guiScale;
				float buttonWith = (btnW) / guiScale;
				float buttonHeight = (btnH) / guiScale;
				float logWidth = (Screen.width) / guiScale;

				OnGUIResize ();//重置GUI的矩阵变化！矩阵乘法非交换,需要在GUI方法前执行
				SetFont ();
	
				// The first frame the text area holds focus clears the old input and log, so the
				// prompt text is not edited into a command; inputOnFocus stops this repeating
				// while focus stays.
				if (GUI.GetNameOfFocusedControl () == INPUT_CONTROL_NAME && !inputOnFocus) {
						inputOnFocus = true;
						inputStr = string.Empty;
						logStr = string.Empty;
				}

				GUI.SetNextControlName (INPUT_CONTROL_NAME);
				inputStr = GUILayout.TextArea (inputStr, GUILayout.Width (boxWidth));
				// TextArea takes Return as a newline, so any newline in the text submits the
				// command, the same as the Enter button.
				if (inputStr.Contains ("\n")) {
						logStr = CheckInput ();
						enterUp = true;
						inputStr = string.Empty;
				}

				GUILayout.BeginHorizontal ();
				if (GUILayout.Button ("Enter")) {
						logStr = CheckInput ();
						enterUp = true;
						inputStr = string.Empty;
				}
		
				GUILayout.Space (10);

				if (GUILayout.Button ("Clean")) {
						logStr = string.Empty;
				}

				GUILayout.Space (10);
		
				if (GUILayout.Button ("  x  ", GUILayout.Width (buttonWith))) {
						this.enabled = false;
				}
		
				GUILayout.EndHorizontal ();
		
				// After a submit, focus is dropped and inputOnFocus cleared, so the next click
				// into the box clears it again.
				if (enterUp) {
						GUI.FocusControl (string.Empty);
						inputOnFocus = false;
						enterUp = false;
				}

				if (!string.IsNullOrEmpty (logStr)) {
						GUILayout.TextField (logStr, GUILayout.Width (logWidth));
				}

		}

		string CheckInput ()
		{
				// Lowercasing makes tags and the "off" value case-insensitive; removing newlines
				// drops the Return that triggered the submit.
				string raw = inputStr.ToLower ().Replace ("\n", string.Empty);
				inputStr = string.Empty;
		
				if (!IsInputValid (raw)) {
						return ERROR_COMMAND;
				}
		
				Debug.Log (">>>>>>>>>> do: " + raw);
		
				// Routing uses Contains, not a prefix match, and set is tested before show and
				// help; each handler then cuts the text at the first place its keyword appears, so
				// words before it are ignored.
				if (raw.Contains (KEY_SET)) {
						if (dataManager == null) {
								return "DataManager is NULL !!";
						}
						return DoSetCommand (raw);
				} else if (raw.Contains (KEY_SHOW)) {
						return DoShowCommand (raw);
				} else if (raw.Contains (KEY_HELP)) {
						return DoHelpCommand (raw);
				}
		
				inputStr = string.Empty;
				return DEFAULT_TEXT;
		}

		/// <summary>
		/// Rejects empty input and text that still holds the prompt or the error message, so
		/// submitting the log text back is not run.
		/// </summary>
		bool IsInputValid (string raw)
		{
				if (string.IsNullOrEmpty (raw)) {
						return false;
				}
				if (raw.Contains (DEFAULT_TEXT) || raw.Contains (ERROR_COMMAND)) {
						return false;
				}
		
				return true;
		}
	
		string DoSetCommand (string raw)
		{
				int index = raw.IndexOf (KEY_SET, System.StringComparison.OrdinalIgnoreCase);
				string newStr = raw.Substring (index);
		
				// Splits on single spaces, so a double space makes an empty token; e.g. "set  sc
				// 5" gets an empty tag, matches no case and returns the error text.
				string[] strSet = newStr.Split (' ');
				if (strSet.Length < 2)
						return ERROR_COMMAND;
		
				string tag = strSet [1];
				// Values that fail to parse stay 0. With no value the array is empty and tags that
				// need a value return the error text.
				int[] valueSet = new int[strSet.Length - 2];
				for (int i = 2; i < strSet.Length; i ++) {
						int.TryParse (strSet [i], out valueSet [i - 2]);
				}
		
				inputStr = string.Empty;
				if (valueSet.Length == 0 && (tag == TAG_HC || tag == TAG_SC || tag == TAG_EN || tag == TAG_LV))
						return ERROR_COMMAND;
				switch (tag) {
				case TAG_HC: 
						dataManager.SetHardCoin (valueSet [0], true);
						return string.Format (LOG_SET_HC, valueSet [0]);
				case TAG_SC:
						dataManager.SetSoftCoin (valueSet [0], true);
						return string.Format (LOG_SET_SC, valueSet [0]);
				case TAG_EN:
						dataManager.ChangeEnergyItemCount (valueSet [0], true);
						return string.Format (LOG_SET_EN, valueSet [0]);
				case TAG_WIN:
						if (gameController != null) {
								// A missing value keeps 60000, but a token that fails to parse
								// sets winScore to 0, since TryParse writes 0 on failure.
								int winScore = 60000;
								if (strSet.Length > 2) {
										int.TryParse (strSet [2], out winScore);
								}
								gameController.SetLevelWin (winScore);
								return string.Format (LOG_SET_WIN, winScore);
						}
						return LOG_SET_WIN_ERROR;
				case TAG_DUI:
						if (manager != null) {
								// No value, or any value other than "off", turns the debug UI on;
								// widgets are refreshed only when the state actually changes.
								isShowDebugUI = true;
								if (strSet.Length > 2) {
										if (strSet [2] == "off") {
												isShowDebugUI = false;
										}
								}
								if (isShowDebugUI != manager.isShowDebugUI) {
										manager.isShowDebugUI = isShowDebugUI;
										manager.UpdateDebugUI ();
								}
	
								return string.Format (LOG_SHOW_DUI, manager.isShowDebugUI ? "是" : "否");
						}
						// Without a CheatManager the command falls through to the error text.
						break;
				case TAG_UID:
						// With no id token the active player becomes UserData.guestPlayerName;
						// nothing is switched when the id already matches the current player.
						string Id = UserData.guestPlayerName;
						UserData userData = dataManager.userData;

						if (strSet.Length > 2) {
								if (!string.IsNullOrEmpty (strSet [2])) {
										Id = strSet [2];
								}
						}

						if (userData.playerId != Id) {
								dataManager.SwitchLocalPlayer (Id, true);
						}
	
						return string.Format (LOG_SET_UID, Id);
				case TAG_LV:
						// Takes level, then optional stars and score; e.g. "set lv 10" unlocks to
						// 10 with 3 stars and 60000, and "set lv 10 2 500" uses 2 stars and 500. A
						// level of 0 or less, or more than three values, falls through to the
						// error text.
						if (valueSet [0] > 0) {
								if (valueSet.Length <= 1) {
										manager.SetLevelUnlock (valueSet [0], 3, 60000);
										return string.Format (LOG_SET_LV, valueSet [0]);
								} else if (valueSet.Length <= 2) {
										manager.SetLevelUnlock (valueSet [0], valueSet [1], 60000);
										return string.Format (LOG_SET_LV, valueSet [0]);
								} else if (valueSet.Length <= 3) {
										manager.SetLevelUnlock (valueSet [0], valueSet [1], valueSet [2]);
										return string.Format (LOG_SET_LV, valueSet [0]);
								}
						}
						break;
		
				case TAG_IE:
						manager.GiveMeEnergyInfintie ();
						break;
				}
		
				return ERROR_COMMAND;
		}

		string DoShowCommand (string raw)
		{
				int index = raw.IndexOf (KEY_SHOW, System.StringComparison.OrdinalIgnoreCase);
				string newStr = raw.Substring (index);
				string[] strSet = newStr.Split (' ');
				if (strSet.Length < 2) {
						return ERROR_COMMAND;
				}
		
				string tag = strSet [1];
				Debug.LogError (">>>> show tag: [" + tag + "]");
				switch (tag) {
				case TAG_UD:
						return ShowUserData ();
				case TAG_PIF:
						return ShowPackageInfo ();
				case TAG_OLP:
						return ShowOnlineParams ();
				case TAG_DPT:
						return ShowDPlusTrack ();
				default:
						// Unknown tags return empty text, which OnGUI treats as nothing to
						// display.
						return string.Empty;
				}
		}
	
		string ShowUserData ()
		{
				UserData userData = dataManager.userData;

				string innerPath = Application.persistentDataPath;
				string outputPath = Path.Combine (innerPath, @"Output\/");

				if (!Directory.Exists (outputPath)) {
						Directory.CreateDirectory (outputPath);
				}

				// The file name holds the player id, so each player gets one XML file and a repeat
				// run overwrites it.
				string path = outputPath + string.Format ("UserData_{0}.xml", userData.playerId);

				XmlDocument userDataDoc = new XmlDocument ();
				// Parses the serialized user data before saving it, so LoadXml throws if
				// ToXMLString does not return well-formed XML.
				userDataDoc.LoadXml (userData.ToXMLString ());
				userDataDoc.Save (path);

				// Asks the OS to open the output folder, then returns the player id and file path
				// as the log text.
				Application.OpenURL (outputPath);
				return string.Format (LOG_SHOW_UD, userData.playerId, path);
		}

		string ShowPackageInfo ()
		{
				inputStr = string.Empty;
				return string.Format (infoStringPartten, GamePackageInfo.PackageName, GamePackageInfo.BundleIndentifer, GamePackageInfo.BuildNumber, GamePackageInfo.VersionCode, Yodo1SDK.publishChannelCode);
		}

		string ShowOnlineParams ()
		{
				inputStr = string.Empty;
				return OnlineParams.LogString ();
		}

		string ShowDPlusTrack ()
		{
				// Two tracking summaries, separated by a blank line.
				string eventStr = DPlusData.applicationEvent + ": " + DPEventApplicationVO.momoTracking + "\n\n";
				string gameStr = DPlusData.playGame + ": " + DPEventPlayGameVO.momoTracking;
				return eventStr + gameStr;
		}

		string DoHelpCommand (string raw)
		{
				inputStr = string.Empty;
				return helpInfo;
		}
	
		void OnGUIResize ()
		{
				Matrix4x4 matrix;
				matrix = new Matrix4x4 ();
				Vector3 v3Pos = Vector3.zero;

				// Uniform scale about the origin, so the whole layout grows from the top-left
				// corner.
				matrix.SetTRS (v3Pos, Quaternion.identity, Vector3.one * guiScale);
				GUI.matrix = GUI.matrix * matrix;
		}
	
		bool isNewFont;
		bool inputOnFocus;
		bool enterUp;

		void SetFont ()
		{
				// The font is made once, at 20 times guiScale; e.g. scale 1.5 gives size 30.
				if (!isNewFont) {
						var font = "_sans";
						var size = (int)(20 * guiScale);
						GUI.skin.font = Font.CreateDynamicFontFromOSFont (font, size);
						isNewFont = true;
				}
		}
}
