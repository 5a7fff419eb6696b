using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class LevelElectricPodData: LevelObjectData
{
	public int id;
	public int connectId;
	public int color;
	public bool electricityOn;
	public float electricityDelay;
	public float electricityDurationOn;
	public float electricityDurationOff;
	
	public LevelElectricPodData()
	{
	}
	
	public LevelElectricPodData(
		string name,
		int anId,
		int anConnectId,
		int anColor,
		Vector2 aPosition,
		bool anElectricityOn,
		float anElectricityDelay,
		float anElectricityDurationOn,
		float anElectricityDurationOff,
		bool unbinded
	): base(name, aPosition)
	{
		id = anId;
		connectId = anConnectId;
		color = anColor;
		electricityOn = anElectricityOn;
		electricityDelay = anElectricityDelay;
		electricityDurationOn = anElectricityDurationOn;
		electricityDurationOff = anElectricityDurationOff;
		_unbinded = unbinded;
	}
	
	public LevelElectricPodData(XmlNodeList xmlNodes): base(xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch(xmlNode.Name)
			{
				case "id":
					id = int.Parse(xmlNode.InnerText);
					break;
				case "cId":
					connectId = int.Parse(xmlNode.InnerText);
					break;
				case "c":
					color = int.Parse(xmlNode.InnerText);
					break;
				case "eon":
					electricityOn = xmlNode.InnerText == "1";
					break;
				case "ed":
					electricityDelay = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "edon":
					electricityDurationOn = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "edoff":
					electricityDurationOff = float.Parse(xmlNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString()
	{
		string result = "<epod>";
		
		result += "<id>" + id + "</id>";
		result += "<cId>" + connectId + "</cId>";
		result += "<c>" + color + "</c>";
		result += GetXMLString(false);
		
		if (connectId > -1)
		{
			if (electricityOn)
			{
				result += "<eon>1</eon>";
			}
			if (electricityDelay > 0)
			{
				result += "<ed>" + electricityDelay + "</ed>";
			}
			if (electricityDurationOn > 0)
			{
				result += "<edon>" + electricityDurationOn + "</edon>";
			}
			if (electricityDurationOff > 0)
			{
				result += "<edoff>" + electricityDurationOff + "</edoff>";
			}
		}
		
		result += "</epod>";
		return result;
	}
	
	public LevelElectricPodData Clone()
	{
		LevelElectricPodData result = new LevelElectricPodData();
		result.name = _name;
		result.position = _position;
		if (_pathData != null)
		{
			result.pathData = _pathData.Clone();
		}
		
		result.id = id;
		result.connectId = connectId;
		result.color = color;
		result.electricityOn = electricityOn;
		result.electricityDelay = electricityDelay;
		result.electricityDurationOn =  electricityDurationOn;
		result.electricityDurationOff = electricityDurationOff;
		
		return result;
	}
	
	public static LevelElectricPodData Find(List<LevelElectricPodData> pods, int id)
	{
		if (pods == null)
		{
			return null;
		}
		
		foreach (LevelElectricPodData pod in pods)
		{
			if (pod.id == id)
			{
				return pod;
			}
		}
		
		return null;
	}
}
