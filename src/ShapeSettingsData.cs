/*
 * Reads a shape preset's two slash particle colours from child nodes; a colour that has no node
 * stays opaque white.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// A shape preset ("shapeSettings/presets" children). Colours are written "r,g,b,a", 0 to 255.
/// </summary>
public class ShapeSettingsData
{
	public Color32 slashParticleColor1 = new Color32(255, 255, 255, 255);
	public Color32 slashParticleColor2 = new Color32(255, 255, 255, 255);

	public ShapeSettingsData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "slashParticleColor1":
					slashParticleColor1 = ParseColor(xmlNode.InnerText);
					break;
				case "slashParticleColor2":
					slashParticleColor2 = ParseColor(xmlNode.InnerText);
					break;
			}
		}
	}

	private static Color32 ParseColor(string text)
	{
		string[] values = text.Split(',');
		// Alpha is optional, so "255,0,0" gives opaque red with alpha 255. Fewer than three parts,
		// or a part outside 0 to 255, throws.
		byte a = values.Length > 3 ? byte.Parse(values[3]) : (byte)255;
		return new Color32(byte.Parse(values[0]), byte.Parse(values[1]), byte.Parse(values[2]), a);
	}
}
