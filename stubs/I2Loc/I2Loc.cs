// Working replacement for I2 Localization (I2.Loc), written from the game's calls: the current language code
// (default "en") and ScriptLocalization.Get(term), read from the game's terms file Resources/I2Languages.csv
// (a row per term, a column per language code; a blank cell falls back to English, an unknown term to itself).
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string CurrentLanguageCode = "en";

		static Dictionary<string, Dictionary<string, string>> terms;

		internal static string GetTranslation(string term)
		{
			if (terms == null) Load();
			Dictionary<string, string> row;
			if (!terms.TryGetValue(term, out row)) return term;
			string text;
			if (row.TryGetValue(CurrentLanguageCode, out text) && text != "") return text;
			return row.TryGetValue("en", out text) && text != "" ? text : term;
		}

		static void Load()
		{
			terms = new Dictionary<string, Dictionary<string, string>>();
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
			if (!File.Exists(path)) return;
			string[] lines = File.ReadAllLines(path);
			List<string> header = Split(lines[0]);
			for (int i = 1; i < lines.Length; i++)
			{
				List<string> cells = Split(lines[i]);
				if (cells.Count == 0 || cells[0] == "") continue;
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int c = 1; c < header.Count && c < cells.Count; c++) row[header[c]] = cells[c];
				terms[cells[0]] = row;
			}
		}

		// One CSV line: commas separate cells, a quoted cell may hold commas and doubled quotes.
		static List<string> Split(string line)
		{
			List<string> cells = new List<string>();
			System.Text.StringBuilder cell = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char ch = line[i];
				if (quoted)
				{
					if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
					else if (ch == '"') quoted = false;
					else cell.Append(ch);
				}
				else if (ch == '"') quoted = true;
				else if (ch == ',') { cells.Add(cell.ToString()); cell.Clear(); }
				else cell.Append(ch);
			}
			cells.Add(cell.ToString());
			return cells;
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term) { return LocalizationManager.GetTranslation(term); }
	}
}
