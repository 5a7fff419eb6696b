/*
 * Scroller row linking an avatar with number, name and score labels; Init does nothing.
 */
using UnityEngine;

public class LeaderboardItem : ScrollerItem {
	#region Linked Object
	[Header("Linked Object")]
	public PlayerAvatar playerAvatar;
	public TMPro.TextMeshPro labelNumber;
	public TextMesh labelName;
	public TMPro.TextMeshPro labelScore;
	#endregion	
	
	#region Init
	public void Init(Scroller scroller) {
	}
	#endregion	
}
