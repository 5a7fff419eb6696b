using System;
using System.Xml;

/// <summary>
/// Attributes of the "bossBoosters" node (its children are the booster levels). A missing
/// attribute is 0.
/// </summary>
public class BossBoosterSettings
{
	public int maxPromptCount;
	public int bossFightFailCountToShow;

	public BossBoosterSettings(XmlNode node)
	{
		XmlAttributeCollection attributes = node.Attributes;
		XmlNode maxPromptNode = attributes.GetNamedItem("maxPromptCount");
		if (maxPromptNode != null)
		{
			Int32.TryParse(maxPromptNode.Value, out maxPromptCount);
		}
		XmlNode failCountNode = attributes.GetNamedItem("bossFightFailCountToShow");
		if (failCountNode != null)
		{
			Int32.TryParse(failCountNode.Value, out bossFightFailCountToShow);
		}
	}
}
