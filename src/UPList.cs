/*
 * Parses an XML property list. PlistValue tags nodes with a ValueType by element name, PlistDict
 * pairs key and value children, and static helpers read arrays, booleans, strings and ints
 * directly from nodes. A null or empty path skips loading and leaves docPath null.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 本类代表xml形式的Plist文件解析器
/// </summary>
public class UPlist
{
    const string KEY_PLIST = "plist";
	private XmlDocument _doc;
    private string _docPath;

    public string docPath
    {
        get
        {
            return this._docPath;
        }
    }

	public UPlist.PlistValue rootValue;
	
	public UPlist(string path)
	{
		_doc = new XmlDocument();
		if (!string.IsNullOrEmpty(path))
		{
            _docPath = path;
			// XmlDocument.Load throws on a missing or malformed file, so InitInfo is reached only
			// after a successful load.
			_doc.Load(path);
			InitInfo();
		}
		else
		{
			UnityEngine.Debug.LogError("Can't Find info.plist at: " + path);
		}
    }

    /// <summary>
    /// Parser之后，解析出来的值类型枚举
    /// </summary>
	public enum ValueType
	{
		Unknow,
		Dict,
		Array,
		String,
		Boolean,
		Data,
		Date
	}
	
	#region 寻找元素方法...
	private void InitInfo()
	{
	}
    #endregion
	
	public class PlistValue
	{
		private XmlNode _node;
		public ValueType valueType;
		
		public PlistValue(XmlNode node)
		{
			this._node = node;
			ParseType();
		}
		
		public PlistValue()
		{}

        /// <summary>
        /// 判断value的类型
        /// </summary>
		private void ParseType()
		{
			string val = this._node.Name.ToLower();
			// Element names not listed here, such as integer or date, leave valueType at its
			// default, Unknow.
			switch (val)
			{
				case "true" :
				case "false" :
				valueType = ValueType.Boolean;
				break;
				case "dict" :
				valueType = ValueType.Dict;
				break;
				case "array" :
				valueType = ValueType.Array;
				break;
				case "string" :
				valueType = ValueType.String;
				break;
				case "data" :
				valueType = ValueType.Data;
				break;
			}
		}
		
		public virtual void UpdateValue()
		{}
		
		public virtual T GetValue<T>()
		{
            return default(T);
		}
	}
	
	/// <summary>
	/// Plist上面Dict的对象表示
	/// </summary>
	public class PlistDict : PlistValue
	{
		private Dictionary<string, PlistDictChild> dict;
		public PlistDict(XmlNode node) : base(node)
		{
			dict = new Dictionary<string, PlistDictChild>();
			XmlNodeList children = node.ChildNodes;
			int i = 0, length = children.Count;
			// Children are read two at a time as key then value. A trailing key without a value is
			// dropped, and a repeated key replaces the earlier entry.
			for (; i < length; i+=2)
			{
				XmlNode keyNode = children[i];
				XmlNode valueNode = null;
				if (i < (length -1))
				{
					valueNode = children[i + 1];
				}
				if (keyNode != null && valueNode != null)
				{
					PlistDictChild child = new PlistDictChild(keyNode, valueNode);
					dict[child.Key] = child;
				}
			}
		}

        
	}
	
	public class PlistDictChild
	{
		private XmlNode _keyNode;
		private XmlNode _valueNode;
		
		private PlistValue _value;
		public PlistDictChild(XmlNode aKey, XmlNode aValue)
		{
			_keyNode = aKey;
			_valueNode = aValue;
			// The value node is wrapped as a plain PlistValue, so a nested dict or array gets its
			// type but is not expanded.
			_value = new PlistValue (_valueNode);
		}
		
		public string Key
		{
			get
			{
				return _keyNode.InnerText;
			}
			set
			{
				_keyNode.InnerText = value;
			}
		}
		public PlistValue Value
		{
			get
			{
				return _value; 
			}
			set
			{
				_value = value;
			}
		}
	}
	
	#region ArrayParser
    //Since Array is not a class, we should provide some other solution for array parser
	public static List<PlistValue> GetArrayValue(XmlNode node)
	{
		List<PlistValue> array = new List<PlistValue>();
		XmlNodeList children = node.ChildNodes;
		foreach (XmlNode child in children)
		{
			PlistValue aValue = new PlistValue (child);
			array.Add (aValue);
		}
		return array;
	}
	#endregion
	
	#region boolean parser
	public static bool GetBoolValue(XmlNode node)
	{
		// Plist booleans are empty true or false elements, so the element name decides the result;
		// any other name gives false.
		if (node.Name.ToLower() == "true")
		{
			return true;
		}
		return false;
	}
	#endregion
	
	#region string Parser
	public static string	 GetStringValue(XmlNode node)
	{
		return node.InnerText;
	}
	#endregion
	
	#region int parser
	public static int GetIntValue(XmlNode node)
	{
		int result = 0;
		// TryParse leaves result at 0 when the text is not an integer, so empty or bad text
		// returns 0.
		int.TryParse(GetStringValue(node), out result);
		return result;
	}
	#endregion
}
