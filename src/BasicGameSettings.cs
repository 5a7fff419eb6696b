/*
 * Reads the basic game settings from a list of XML elements into public fields, and the obstacle
 * speeds into private fields that two lookups return by obstacle type. Elements with other names
 * are ignored, and a missing element leaves its field at zero or false.
 */
using System.Xml;

/// <summary>
/// The "basicSettings" of the game settings; each child is named after its field. The default
/// obstacle speeds are read from ironObstacleSpeed, ironObstacleRotationSpeed,
/// flatIronObstacleSpeed, ... as in the level settings.
/// </summary>
public class BasicGameSettings
{
	public int energyUnit;
	public int levelCompleteReward;
	public int ninjaModeMinLevel;
	public int bonusTutorialMaxRestartCountForNewUnlockedBonus;
	public int bombBoosterMaxUseCountInLevel;
	public int bombBoosterNeededMinStarCount;
	public int shieldBoosterMaxUseCountSameTime;
	public int minLevelFailCountBeforeShowInterstitialAd;
	public long userDataMinSyncTime;
	public bool forceUserToPurchase;

	private float _ironObstacleSpeed;
	private float _ironObstacleRotationSpeed;
	private float _flatIronObstacleSpeed;
	private float _flatIronObstacleRotationSpeed;
	private float _woodObstacleSpeed;
	private float _woodObstacleRotationSpeed;

	public BasicGameSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			// Elements are matched by name, so their order does not matter, and a repeated element
			// overwrites the earlier value.
			switch (xmlNode.Name)
			{
				case "energyUnit":
					// Integers are parsed with the current culture; non-numeric text throws and
					// stops the constructor.
					energyUnit = int.Parse(xmlNode.InnerText);
					break;
				case "levelCompleteReward":
					levelCompleteReward = int.Parse(xmlNode.InnerText);
					break;
				case "ninjaModeMinLevel":
					ninjaModeMinLevel = int.Parse(xmlNode.InnerText);
					break;
				case "bonusTutorialMaxRestartCountForNewUnlockedBonus":
					bonusTutorialMaxRestartCountForNewUnlockedBonus = int.Parse(xmlNode.InnerText);
					break;
				case "bombBoosterMaxUseCountInLevel":
					bombBoosterMaxUseCountInLevel = int.Parse(xmlNode.InnerText);
					break;
				case "bombBoosterNeededMinStarCount":
					bombBoosterNeededMinStarCount = int.Parse(xmlNode.InnerText);
					break;
				case "shieldBoosterMaxUseCountSameTime":
					shieldBoosterMaxUseCountSameTime = int.Parse(xmlNode.InnerText);
					break;
				case "minLevelFailCountBeforeShowInterstitialAd":
					minLevelFailCountBeforeShowInterstitialAd = int.Parse(xmlNode.InnerText);
					break;
				case "userDataMinSyncTime":
					// A long, so the sync time may exceed the int range.
					userDataMinSyncTime = long.Parse(xmlNode.InnerText);
					break;
				case "forceUserToPurchase":
					// Booleans go through XmlDataHelper.ParseBool, not bool.Parse.
					forceUserToPurchase = XmlDataHelper.ParseBool(xmlNode.InnerText);
					break;
				case "ironObstacleSpeed":
					// Decimals use the invariant culture, so "1.5" reads the same whatever the
					// device's locale.
					_ironObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "ironObstacleRotationSpeed":
					_ironObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "flatIronObstacleSpeed":
					_flatIronObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "flatIronObstacleRotationSpeed":
					_flatIronObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "woodObstacleSpeed":
					_woodObstacleSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "woodObstacleRotationSpeed":
					_woodObstacleRotationSpeed = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public float DefaultObstacleSpeed(ObstacleType type)
	{
		switch (type)
		{
			case ObstacleType.Iron:
				return _ironObstacleSpeed;
			case ObstacleType.FlatIron:
				return _flatIronObstacleSpeed;
			// Every type other than Iron and FlatIron gets the wood value.
			default:
				return _woodObstacleSpeed;
		}
	}

	/// <summary>
	/// Same mapping as DefaultObstacleSpeed, applied to the rotation speeds.
	/// </summary>
	public float DefaultObstacleRotationSpeed(ObstacleType type)
	{
		switch (type)
		{
			case ObstacleType.Iron:
				return _ironObstacleRotationSpeed;
			case ObstacleType.FlatIron:
				return _flatIronObstacleRotationSpeed;
			default:
				return _woodObstacleRotationSpeed;
		}
	}
}
