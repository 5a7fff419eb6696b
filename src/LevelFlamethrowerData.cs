using UnityEngine;
using System;
using System.Xml;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class LevelFlamethrowerData: LevelObjectData
{
	public float size = 1.5f;
	public float angle;
	public MoveableRotateType rotateType;
	public bool flameOn;
	public float flameDelay;
	public float flameDurationOn;
	public float flameDurationOff;
	
	public LevelFlamethrowerData()
	{
	}
	
	public LevelFlamethrowerData(
		string name,
		Vector2 aPosition,
		MoveableRotateType aRotateType,
		float aSize,
		float anAngle,
		bool aFlameOn,
		float aFlameDelay,
		float aFlameDurationOn,
		float aFlameDurationOff,
		bool unbinded
	): base(name, aPosition)
	{
		size = aSize;
		angle = anAngle;
		rotateType = aRotateType;
		flameOn = aFlameOn;
		flameDelay = aFlameDelay;
		flameDurationOn = aFlameDurationOn;
		flameDurationOff = aFlameDurationOff;
		_unbinded = unbinded;
	}
	
	public LevelFlamethrowerData(XmlNodeList xmlNodes): base(xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch(xmlNode.Name)
			{
				case "s":
					size = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "a":
					angle = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "rt":
					rotateType = (MoveableRotateType)int.Parse(xmlNode.InnerText);
					break;
				case "fon":
					flameOn = xmlNode.InnerText == "1";
					break;
				case "fd":
					flameDelay = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "fdon":
					flameDurationOn = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "fdoff":
					flameDurationOff = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<ft>";
		result += GetXMLString(false);
		result += "<s>" + size + "</s>";
		if (angle != 0)
		{
			result += "<a>" + angle + "</a>";
		}
		if (rotateType != MoveableRotateType.None)
		{
			result += "<rt>" + (int)rotateType + "</rt>";
		}
		if (flameOn)
		{
			result += "<fon>1</fon>";
		}
		if (flameDelay > 0)
		{
			result += "<fd>" + flameDelay + "</fd>";
		}
		if (flameDurationOn > 0)
		{
			result += "<fdon>" + flameDurationOn + "</fdon>";
		}
		if (flameDurationOff > 0)
		{
			result += "<fdoff>" + flameDurationOff + "</fdoff>";
		}
		result += "</ft>";
		return result;
	}
	
	public LevelFlamethrowerData Clone()
	{
		LevelFlamethrowerData result = new LevelFlamethrowerData();
		result.name = _name;
		result.position = _position;
		if (_pathData != null)
		{
			result.pathData = _pathData.Clone();
		}
		
		result.size = size;
		result.angle = angle;
		result.rotateType = rotateType;
		result.flameOn = flameOn;
		result.flameDelay = flameDelay;
		result.flameDurationOn =  flameDurationOn;
		result.flameDurationOff = flameDurationOff;
		
		return result;
	}
}
