/*
 * Fills a level set's settings from its child nodes, matching each node by name; nodes with other
 * names are skipped, and settings that have no node keep their defaults.
 */
using System.Xml;

/// <summary>
/// Settings of a level set ("setSettings" children).
/// </summary>
public class SetSettingsData
{
	public int shapePresetId;
	public MeshCreatorSettings meshSettings;
	public string backgroundName;
	public string ambianceParticleName;

	public SetSettingsData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "shapePresetId":
					// int.Parse throws on an empty or non-numeric value, which fails the whole
					// constructor.
					shapePresetId = int.Parse(xmlNode.InnerText);
					break;
				case "mesh":
					meshSettings = new MeshCreatorSettings(xmlNode.ChildNodes);
					break;
				case "backgroundName":
					backgroundName = xmlNode.InnerText;
					break;
				case "ambianceParticleName":
					ambianceParticleName = xmlNode.InnerText;
					break;
			}
		}
	}
}
