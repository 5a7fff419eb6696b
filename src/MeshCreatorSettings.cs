using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// The mesh settings of a level's shape ("mesh" node), kept as the node's child name/value pairs.
/// A level's own values override those of its level set (Merge).
/// </summary>
[Serializable]
public class MeshCreatorSettings
{
	private Dictionary<string, string> _values = new Dictionary<string, string>();

	public MeshCreatorSettings()
	{
	}

	public MeshCreatorSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			if (xmlNode.NodeType == XmlNodeType.Element)
			{
				_values[xmlNode.Name] = xmlNode.InnerText;
			}
		}
	}

	public MeshCreatorSettings(MeshCreatorSettings settings)
	{
		if (settings != null)
		{
			_values = new Dictionary<string, string>(settings._values);
		}
	}

	public static MeshCreatorSettings Merge(MeshCreatorSettings settings, MeshCreatorSettings defaultSettings)
	{
		MeshCreatorSettings result = new MeshCreatorSettings(defaultSettings);
		if (settings != null)
		{
			foreach (KeyValuePair<string, string> pair in settings._values)
			{
				result._values[pair.Key] = pair.Value;
			}
		}
		return result;
	}

	public string GetXMLString()
	{
		if (_values.Count == 0)
		{
			return string.Empty;
		}

		string result = "<mesh>";
		foreach (KeyValuePair<string, string> pair in _values)
		{
			result += "<" + pair.Key + ">" + pair.Value + "</" + pair.Key + ">";
		}
		result += "</mesh>";
		return result;
	}

	public MeshCreatorSettings Clone()
	{
		return new MeshCreatorSettings(this);
	}
}
