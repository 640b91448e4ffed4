// Stand-in for I2 Localization's LocalizationManager. No term data ships with the game, so there are no terms
// to list and every term translates to itself. The languages are Russian (the game's default) and English;
// the current one can be read and set by name or by code.
using System.Collections.Generic;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly List<LanguageData> locales = new List<LanguageData>
        {
            new LanguageData("Russian", "ru"),
            new LanguageData("English", "en")
        };

        static LanguageData current = locales[0];

        public static IEnumerable<LanguageData> Locales
        {
            get { return locales; }
        }

        /// <summary>Setting a name that is not one of the Locales leaves the language as it was.</summary>
        public static string CurrentLanguage
        {
            get { return current.Name; }
            set { current = GetLanguageDataByName(value) ?? current; }
        }

        /// <summary>Setting a code that is not one of the Locales leaves the language as it was.</summary>
        public static string CurrentLanguageCode
        {
            get { return current.Code; }
            set { current = GetLanguageDataByCode(value) ?? current; }
        }

        /// <summary>Null when no language has that code.</summary>
        public static LanguageData GetLanguageDataByCode(string code)
        {
            return locales.FirstOrDefault(language => language.Code == code);
        }

        /// <summary>Null when no language has that name.</summary>
        public static LanguageData GetLanguageDataByName(string name)
        {
            return locales.FirstOrDefault(language => language.Name == name);
        }

        public static string GetTranslation(string term)
        {
            return term;
        }

        public static string GetTermTranslation(string term)
        {
            return term;
        }

        /// <summary>The terms of the term data: none ships.</summary>
        public static List<string> GetTermsList()
        {
            return new List<string>();
        }
    }
}
