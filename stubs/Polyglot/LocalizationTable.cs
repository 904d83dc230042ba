// Stand-in for Polyglot (localisation): the table of texts, read from a CSV file, or from every CSV file of a
// folder (Polyglot's several sheets; by default the folder Localization in Application.streamingAssetsPath; see
// Localization.TablePath). The files of a folder are read in the order of their names and must share one header.
//
// Format of each sheet (a .csv file) (UTF-8, with or without a byte order mark):
//   - the first row is the header: KEY, then one column per language, named as the Language enum names it
//     (English, Spanish, French, Italian, German, Portuguese, Greek, Russian, Japanese, Korean, Chinese;
//     case is ignored), e.g.  KEY,English,Spanish,French
//     A header that names no language (a "Comments" column, say) is skipped, and so is a language's second
//     column. The languages with a column are the supported ones, in the header's order.
//   - then one row per key: the key (spaces around it are trimmed), then its text in each language.
//     A missing or empty cell means "no translation": Get gives the English text instead.
//   - standard CSV (RFC 4180): fields are separated by commas, rows by line breaks (LF or CRLF); a field that
//     holds a comma, a double quote or a line break is written in double quotes, a quote inside it doubled
//     ("say ""hi"", then go"). A line break inside a quoted field is kept in the text as "\n".
//   - blank lines and rows with an empty key are skipped; when a key appears twice the first row wins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Polyglot
{
    internal sealed class LocalizationTable
    {
        private readonly Dictionary<string, string[]> m_rows = new Dictionary<string, string[]>();
        private readonly List<Language> m_languages = new List<Language>();
        private readonly List<int> m_columns = new List<int>();

        /// <summary>The languages that have a column, in the header's order.</summary>
        public List<Language> Languages => m_languages;

        /// <summary>The cell of a key in a language's column: null when the key, the column or the cell is missing.</summary>
        public string Cell(string key, Language language)
        {
            if (key == null || !m_rows.TryGetValue(key, out string[] row))
            {
                return null;
            }
            int index = m_languages.IndexOf(language);
            if (index < 0)
            {
                return null;
            }
            int column = m_columns[index];
            return column < row.Length && row[column].Length > 0 ? row[column] : null;
        }

        /// <summary>Reads the table at the path (a file, or a folder of files); a missing one gives an empty table with English only.</summary>
        public static LocalizationTable Load(string path)
        {
            if (Directory.Exists(path))
            {
                List<List<string>> records = new List<List<string>>();
                foreach (string file in Directory.GetFiles(path, "*.csv").OrderBy(f => f, StringComparer.Ordinal))
                {
                    List<List<string>> fileRecords = ReadRecords(File.ReadAllText(file, Encoding.UTF8), file);
                    if (fileRecords.Count == 0)
                    {
                        continue;
                    }
                    if (records.Count == 0)
                    {
                        records.AddRange(fileRecords);
                    }
                    else if (!fileRecords[0].SequenceEqual(records[0]))
                    {
                        Debug.LogWarning("Localization: the header of '" + file + "' differs from the first sheet's; it is skipped.");
                    }
                    else
                    {
                        records.AddRange(fileRecords.Skip(1));
                    }
                }
                return Build(records, path);
            }
            if (!File.Exists(path))
            {
                Debug.LogWarning("Localization: no table at '" + path + "'; every key shows as itself.");
                LocalizationTable empty = new LocalizationTable();
                empty.m_languages.Add(Language.English);
                empty.m_columns.Add(1);
                return empty;
            }
            return Parse(File.ReadAllText(path, Encoding.UTF8), path);
        }

        public static LocalizationTable Parse(string csv, string source = "Localization.csv") => Build(ReadRecords(csv, source), source);

        private static LocalizationTable Build(List<List<string>> records, string source)
        {
            LocalizationTable table = new LocalizationTable();
            if (records.Count == 0)
            {
                Debug.LogWarning("Localization: the table '" + source + "' is empty.");
                table.m_languages.Add(Language.English);
                table.m_columns.Add(1);
                return table;
            }
            List<string> header = records[0];
            for (int column = 1; column < header.Count; column++)
            {
                string name = header[column].Trim();
                if (Enum.TryParse(name, true, out Language language) && Enum.IsDefined(typeof(Language), language)
                    && !int.TryParse(name, out _) && !table.m_languages.Contains(language))
                {
                    table.m_languages.Add(language);
                    table.m_columns.Add(column);
                }
            }
            if (table.m_languages.Count == 0)
            {
                Debug.LogWarning("Localization: the header of '" + source + "' names no language.");
                table.m_languages.Add(Language.English);
                table.m_columns.Add(1);
            }
            for (int i = 1; i < records.Count; i++)
            {
                List<string> record = records[i];
                string key = record[0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }
                if (table.m_rows.ContainsKey(key))
                {
                    Debug.LogWarning("Localization: the key '" + key + "' appears twice in '" + source + "'; the first row is kept.");
                    continue;
                }
                table.m_rows[key] = record.ToArray();
            }
            return table;
        }

        /// <summary>Splits CSV text into records of fields; blank lines give no record.</summary>
        internal static List<List<string>> ReadRecords(string csv, string source)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool fieldWasQuoted = false;
            int i = 0;
            if (csv.Length > 0 && csv[0] == '\uFEFF')
            {
                i = 1;
            }
            for (; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < csv.Length && csv[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    {
                        // A CRLF inside a quoted field is kept as a plain line break.
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }
                switch (c)
                {
                    case '"' when field.Length == 0 && !fieldWasQuoted:
                        quoted = true;
                        fieldWasQuoted = true;
                        break;
                    case ',':
                        record.Add(field.ToString());
                        field.Clear();
                        fieldWasQuoted = false;
                        break;
                    case '\r':
                    case '\n':
                        if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                        {
                            i++;
                        }
                        EndRecord(records, ref record, field, fieldWasQuoted);
                        fieldWasQuoted = false;
                        break;
                    default:
                        field.Append(c);
                        break;
                }
            }
            if (quoted)
            {
                Debug.LogWarning("Localization: a quoted field in '" + source + "' is never closed; it runs to the end of the file.");
            }
            EndRecord(records, ref record, field, fieldWasQuoted);
            return records;
        }

        private static void EndRecord(List<List<string>> records, ref List<string> record, StringBuilder field, bool fieldWasQuoted)
        {
            if (record.Count == 0 && field.Length == 0 && !fieldWasQuoted)
            {
                return;
            }
            record.Add(field.ToString());
            field.Clear();
            records.Add(record);
            record = new List<string>();
        }
    }
}
