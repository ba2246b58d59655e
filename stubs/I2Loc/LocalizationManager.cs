// Stand-in for the I2 Localization package (namespace I2.Loc): LocalizationManager.
// Written from its callers in src/ (ScreenSettings, HoePanel, BoosterInformation, GameBoard,
// ProgressLevel, ShapeInfoPrefab) and the Localize labels of the scene.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Looks terms up for the current language in the terms file the project ships
    /// (Resources/I2Languages: a CSV with the header "Key,Language1,Language2,...", one term a line,
    /// fields holding commas, quotes or line breaks in double quotes, a quote inside doubled).
    /// </summary>
    public static class LocalizationManager
    {
        private static string currentLanguage = "English";
        private static Dictionary<string, Dictionary<string, string>> terms; // language -> term -> text

        /// <summary>
        /// The language GetTranslation answers in; "English" until set. A language that the terms
        /// file has no column for is refused, so the current one stays.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                var table = Terms;
                if (table.Count > 0 && !table.ContainsKey(value))
                {
                    Debug.LogWarning("I2.Loc: no language " + value + " in the terms file");
                    return;
                }
                currentLanguage = value;
            }
        }

        /// <summary>
        /// The term's text in the current language. A null or empty term gives "", a term the file
        /// lacks (or has no text for in this language) gives the term name itself, so a label shows
        /// its key rather than going blank.
        /// </summary>
        public static string GetTranslation(string term)
        {
            if (string.IsNullOrEmpty(term)) return "";
            Dictionary<string, string> language;
            string text;
            if (Terms.TryGetValue(currentLanguage, out language) && language.TryGetValue(term, out text) && text.Length > 0)
            {
                return text;
            }
            return term;
        }

        /// <summary>
        /// Relabels every Localize component on an active object. Without force, labels already
        /// showing their term in the current language are left alone. Inactive ones relabel
        /// themselves when they are enabled.
        /// </summary>
        public static void LocalizeAll(bool force = false)
        {
            foreach (Localize localize in Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize(force);
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Terms
        {
            get
            {
                if (terms == null)
                {
                    terms = new Dictionary<string, Dictionary<string, string>>();
                    TextAsset asset = Resources.Load<TextAsset>("I2Languages");
                    if (asset == null)
                    {
                        Debug.LogError("I2.Loc: terms file Resources/I2Languages not found");
                    }
                    else
                    {
                        Fill(terms, asset.text);
                    }
                }
                return terms;
            }
        }

        private static void Fill(Dictionary<string, Dictionary<string, string>> table, string csv)
        {
            List<List<string>> rows = ParseCsv(csv);
            if (rows.Count == 0) return;
            List<string> header = rows[0];
            for (int c = 1; c < header.Count; c++)
            {
                if (header[c].Length > 0 && !table.ContainsKey(header[c]))
                {
                    table[header[c]] = new Dictionary<string, string>();
                }
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || row[0].Length == 0) continue;
                for (int c = 1; c < header.Count && c < row.Count; c++)
                {
                    if (header[c].Length > 0)
                    {
                        table[header[c]][row[0]] = row[c];
                    }
                }
            }
        }

        private static List<List<string>> ParseCsv(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            bool lineHasContent = false;
            int i = (csv.Length > 0 && csv[0] == '\uFEFF') ? 1 : 0;
            for (; i < csv.Length; i++)
            {
                char ch = csv[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                    continue;
                }
                if (ch == '"') { quoted = true; lineHasContent = true; }
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); lineHasContent = true; }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    if (lineHasContent || field.Length > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Clear();
                    lineHasContent = false;
                }
                else { field.Append(ch); lineHasContent = true; }
            }
            if (lineHasContent || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
