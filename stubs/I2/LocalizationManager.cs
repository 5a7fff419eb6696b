// Stand-in for I2 Localization's I2.Loc.LocalizationManager (localization plug-in): terms read from the plain table Resources/I2Languages.csv.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		// Resources/I2Languages.csv: a header "Key,<code>,<code>..." then one term a line, comma-separated,
		// a field holding commas or quotes in double quotes (a quote doubled).
		const string SourceName = "I2Languages";

		static readonly Dictionary<string, string> LanguageNames = new Dictionary<string, string> {
			{ "zh-CN", "Chinese (Simplified)" },
			{ "zh-TW", "Chinese (Traditional)" },
			{ "en", "English" }
		};

		static List<string> _codes;
		static Dictionary<string, string[]> _terms;
		static int _language;

		// (Re)reads the term table.
		public static void UpdateSources()
		{
			_codes = new List<string>();
			_terms = new Dictionary<string, string[]>();
			TextAsset source = Resources.Load<TextAsset>(SourceName);
			if (source == null)
				return;
			List<string[]> rows = ReadCsv(source.text);
			if (rows.Count == 0)
				return;
			for (int i = 1; i < rows[0].Length; i++)
				_codes.Add(rows[0][i]);
			for (int r = 1; r < rows.Count; r++) {
				if (rows[r].Length > 0 && rows[r][0].Length > 0)
					_terms[rows[r][0]] = rows[r];
			}
			if (_language >= _codes.Count)
				_language = 0;
		}

		// A code that the table has no column for leaves the language as it is.
		public static string CurrentLanguageCode
		{
			get {
				Load();
				return _codes.Count > 0 ? _codes[_language] : null;
			}
			set {
				Load();
				int index = _codes.IndexOf(value);
				if (index >= 0)
					_language = index;
			}
		}

		public static string CurrentLanguage
		{
			get {
				string code = CurrentLanguageCode;
				string name;
				return code != null && LanguageNames.TryGetValue(code, out name) ? name : code;
			}
		}

		// The term's text in the current language, or null when the term or its text is missing.
		public static string GetTermTranslation(string Term)
		{
			Load();
			string[] row;
			if (Term == null || !_terms.TryGetValue(Term, out row))
				return null;
			int column = _language + 1;
			return column < row.Length && row[column].Length > 0 ? row[column] : null;
		}

		static void Load()
		{
			if (_terms == null)
				UpdateSources();
		}

		static List<string[]> ReadCsv(string text)
		{
			List<string[]> rows = new List<string[]>();
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (quoted) {
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') {
						field.Append('"');
						i++;
					} else if (c == '"') {
						quoted = false;
					} else {
						field.Append(c);
					}
				} else if (c == '"') {
					quoted = true;
				} else if (c == ',') {
					fields.Add(field.ToString());
					field.Length = 0;
				} else if (c == '\n' || c == '\r') {
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						i++;
					fields.Add(field.ToString());
					field.Length = 0;
					rows.Add(fields.ToArray());
					fields.Clear();
				} else {
					field.Append(c);
				}
			}
			if (field.Length > 0 || fields.Count > 0) {
				fields.Add(field.ToString());
				rows.Add(fields.ToArray());
			}
			return rows;
		}
	}
}
