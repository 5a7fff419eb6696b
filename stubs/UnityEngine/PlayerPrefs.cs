// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in memory and written to <Engine.dataFolder>/prefs on Save, on pause and on quit (engine stand-in, not the real engine).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> _prefs;

		static string FilePath
		{
			get { return Path.Combine(Engine.dataFolder, "prefs"); }
		}

		static Dictionary<string, object> Prefs
		{
			get {
				if (_prefs == null) {
					_prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath)) {
						XmlDocument doc = new XmlDocument();
						doc.Load(FilePath);
						foreach (XmlElement e in doc.DocumentElement.ChildNodes) {
							string v = e.InnerText;
							string type = e.GetAttribute("type");
							_prefs[e.GetAttribute("name")] = type == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
								: type == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
						}
					}
				}
				return _prefs;
			}
		}

		// Forgets what is in memory; the next use reads the file again.
		internal static void Unload()
		{
			_prefs = null;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value ?? "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
		}

		/// <summary>
		/// Unity keeps prefs in a store that depends on the platform, while this stub writes all of
		/// them to one XML file, each with its name, its type and its value as invariant text;
		/// Prefs reads that file back on first use.
		/// </summary>
		public static void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("unity_prefs");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, object> p in Prefs) {
				XmlElement e = doc.CreateElement("pref");
				e.SetAttribute("name", p.Key);
				e.SetAttribute("type", p.Value is int ? "int" : p.Value is float ? "float" : "string");
				e.InnerText = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				root.AppendChild(e);
			}
			Directory.CreateDirectory(Engine.dataFolder);
			doc.Save(FilePath);
		}
	}
}
