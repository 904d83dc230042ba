// Stand-in for Polyglot (localisation): the Localization asset, which holds the table of texts (see
// LocalizationTable.cs for the CSV format), the selected language, and the listeners (ILocalize) to tell
// when that language changes.
//
// For the host: Localization.TablePath says which CSV file the instance reads (set it before first use;
// null means the default, Application.streamingAssetsPath/Localization, a folder of sheets), and Localization.Reset()
// forgets the instance, so the next use reads the table again and starts in English (or the table's first
// language when it has no English column) with no listeners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Polyglot
{
    public class Localization : ScriptableObject
    {
        public const string TableFileName = "Localization";

        private static Localization s_instance;
        private static string s_tablePath;

        private LocalizationTable m_table;
        private Language m_selectedLanguage = Language.English;
        private readonly List<ILocalize> m_listeners = new List<ILocalize>();

        /// <summary>The CSV file or folder that a new instance reads; null gives back the default, streamingAssetsPath/Localization.</summary>
        public static string TablePath
        {
            get { return s_tablePath ?? Path.Combine(Application.streamingAssetsPath, TableFileName); }
            set { s_tablePath = value; }
        }

        /// <summary>The localisation in use; made on first use (reading TablePath) when none was set.</summary>
        public static Localization Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = CreateInstance<Localization>();
                    s_instance.name = "Localization";
                }
                return s_instance;
            }
            set { s_instance = value; }
        }

        /// <summary>The instance if there is one, without making one.</summary>
        internal static Localization Existing => s_instance;

        /// <summary>For the host: back to the table's first state (read again on next use, English or else its first language, no listeners).</summary>
        public static void Reset()
        {
            s_instance = null;
        }

        private LocalizationTable Table
        {
            get
            {
                if (m_table == null)
                {
                    m_table = LocalizationTable.Load(TablePath);
                    if (!m_table.Languages.Contains(m_selectedLanguage))
                    {
                        m_selectedLanguage = m_table.Languages[0];
                    }
                }
                return m_table;
            }
        }

        /// <summary>The languages that the table has a column for, in its order.</summary>
        public List<Language> SupportedLanguages => new List<Language>(Table.Languages);

        /// <summary>Each supported language's name in itself ("English", "Español", ...), in the same order.</summary>
        public List<string> LocalizedLanguageNames => Table.Languages.Select(LanguageNames.Of).ToList();

        /// <summary>The language of the texts. Setting another supported one tells every listener; an unsupported one is refused.</summary>
        public Language SelectedLanguage
        {
            get
            {
                _ = Table;
                return m_selectedLanguage;
            }
            set
            {
                if (!Table.Languages.Contains(value))
                {
                    Debug.LogWarning("Localization: " + value + " is not a supported language; the language stays " + m_selectedLanguage + ".");
                    return;
                }
                if (value == m_selectedLanguage)
                {
                    return;
                }
                m_selectedLanguage = value;
                NotifyListeners();
            }
        }

        /// <summary>The selected language's place in SupportedLanguages (and LocalizedLanguageNames).</summary>
        public int SelectedLanguageIndex => Table.Languages.IndexOf(SelectedLanguage);

        /// <summary>Registers a listener, told at every later change of language (not now).</summary>
        public void AddOnLocalizeEvent(ILocalize localize)
        {
            if (localize != null && !m_listeners.Contains(localize))
            {
                m_listeners.Add(localize);
            }
        }

        public void RemoveOnLocalizeEvent(ILocalize localize)
        {
            m_listeners.Remove(localize);
        }

        /// <summary>
        /// The key's text in the selected language; the English text when that cell is empty; the key itself
        /// when the table has no such key (or no text for it at all); "" for a null key.
        /// </summary>
        public string Get(string key)
        {
            if (key == null)
            {
                return "";
            }
            LocalizationTable table = Table;
            return table.Cell(key, m_selectedLanguage) ?? table.Cell(key, Language.English) ?? key;
        }

        /// <summary>Tells every listener still registered; a destroyed Unity object is dropped instead.</summary>
        private void NotifyListeners()
        {
            ExceptionDispatchInfo first = null;
            foreach (ILocalize listener in m_listeners.ToList())
            {
                if (!m_listeners.Contains(listener))
                {
                    continue;
                }
                if (listener is UnityEngine.Object unityObject && unityObject == null)
                {
                    m_listeners.Remove(listener);
                    continue;
                }
                try
                {
                    listener.OnLocalize();
                }
                catch (Exception e)
                {
                    first = first ?? ExceptionDispatchInfo.Capture(e);
                }
            }
            first?.Throw();
        }
    }
}
