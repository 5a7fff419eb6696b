using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

#if UNITY_EDITOR
using System.Linq;
using UnityEditor;
#endif

[Serializable]
public class LevelObjectData
{
	[SerializeField] protected string _name;
	[SerializeField] protected Vector2 _position;
	[SerializeField] protected PathData _pathData;
	[SerializeField] protected bool _unbinded;
	
	public LevelObjectData()
	{
	}
	
	public LevelObjectData(string name, Vector2 position)
	{
		_name = name;
		_position = position;
	}
	
	public LevelObjectData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode xmlNode in xmlNodes)
		{
			switch (xmlNode.Name)
			{
				case "p":
					_position = Ixtefen.Utils.ParseVector2(xmlNode.InnerText);
					break;
				case "path":
					_pathData = new PathData(xmlNode.ChildNodes);
					break;
				case "ub":
					_unbinded = true;
					break;
			}
		}
	}
	
	public virtual string name
	{
		get { return _name; }
		set {
			_name = value;
		}
	}
		
	public virtual Vector2 position
	{
		get { return _position; }
		set {
			_position = value;
		}
	}
		
	public virtual PathData pathData
	{
		get { return _pathData; }
		set {
			_pathData = value;
		}
	}
	
	public virtual bool unbinded
	{
		get { return _unbinded; }
		set {
		    _unbinded = value;
		}
	}
	
	public virtual void UpdatePositionOnPath()
	{
		if (_pathData == null)
		{
			return;
		}
		
		List<Vector3> points = _pathData.points;
		
		if (points == null || points.Count == 0)
		{
			return;
		}
		
		position = iTween.PointOnPath(_pathData.points.ToArray(), _pathData.positionOnPath);
	}
	
	protected string GetXMLString(bool withNodeTag = true)
	{
		string result = "<p>" + _position.x + "," + _position.y + "</p>";
		if (_pathData != null && _pathData.points.Count > 1)
		{
			result += _pathData.GetXMLString();
		}
		if (_unbinded)
		{
			result += "<ub />";
		}
		if (withNodeTag)
		{
			result = "<obj>" + result + "</obj>";
		}
		return result;
	}
	
	protected LevelObjectData Clone()
	{
		LevelObjectData result = new LevelObjectData();
		result.name = _name;
		result.position = _position;
		result.unbinded = _unbinded;
		if (_pathData != null)
		{
			result.pathData = _pathData.Clone();
		}
		
		return result;
	}
}
