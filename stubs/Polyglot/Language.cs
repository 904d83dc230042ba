// Stand-in for Polyglot (localisation): the languages a localisation table may have a column for. The game
// used a modified Polyglot that has a single Chinese language (InkManager names Language.Chinese).
using System.Collections.Generic;

namespace Polyglot
{
    public enum Language
    {
        English,
        Spanish,
        French,
        Italian,
        German,
        Portuguese,
        Greek,
        Russian,
        Japanese,
        Korean,
        Chinese
    }

    /// <summary>Each language's name in itself, as a language menu shows it.</summary>
    internal static class LanguageNames
    {
        private static readonly Dictionary<Language, string> s_names = new Dictionary<Language, string>
        {
            { Language.English, "English" },
            { Language.Spanish, "Español" },
            { Language.French, "Français" },
            { Language.Italian, "Italiano" },
            { Language.German, "Deutsch" },
            { Language.Portuguese, "Português" },
            { Language.Greek, "Ελληνικά" },
            { Language.Russian, "Русский" },
            { Language.Japanese, "日本語" },
            { Language.Korean, "한국어" },
            { Language.Chinese, "中文" }
        };

        public static string Of(Language language)
        {
            return s_names.TryGetValue(language, out string name) ? name : language.ToString();
        }
    }
}
