/*
 * Reads the three rewarded video settings of the save-me offer from XML elements matched by name;
 * unknown elements are ignored and missing ones stay zero.
 */
using System.Xml;

/// <summary>
/// The "saveMe" settings; each child is named after its field.
/// </summary>
public class SaveMeSettings
{
	public float rewardedVideoMinNeededPercentageToShow;
	public int rewardedVideoDailyCap;
	public float rewardedVideoOfferAppearChance;

	public SaveMeSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "rewardedVideoMinNeededPercentageToShow":
					// The two fractions are parsed with the invariant culture, the integer cap
					// with the current one.
					rewardedVideoMinNeededPercentageToShow = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "rewardedVideoDailyCap":
					rewardedVideoDailyCap = int.Parse(xmlNode.InnerText);
					break;
				case "rewardedVideoOfferAppearChance":
					rewardedVideoOfferAppearChance = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}
}
