/*
 * Localization helpers. They build per-language file paths, choose a culture from the OS language
 * or the build's default, and produce the Accept-Language header for web requests. Culture
 * selection depends on the build configuration's supported languages and an optional culture-name
 * override.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TaldeVik.Configuration;
using UnityEngine;

namespace LorraRex
{
    public static class LocUtils
    {
        public const char CSV_CHARACTER = '|';
        public const char ID_SEPERATOR_CHARACTER = '^';
        public const string LOC_GROUP_CSV_SIGNATURE = "Loc Group: ";
        public const string PRELOADED_LOC_GROUP = "Preloaded";
        public const string DATABASE_LOC_GROUP = "Database";

        /// <summary>
        /// Get localized asset path for the given language
        /// </summary>
        public static string GetLocalizedFilePath(string currentPath, CultureInfo language)
        {
            // English uses the base file unchanged; every other language uses a file in a sibling
            // "_loc" folder.
            if (language.ThreeLetterISOLanguageName.Equals("eng"))
            {
                return currentPath;
            }

            string fileName = Path.GetFileName(currentPath);
            string fileNameNoExt = Path.GetFileNameWithoutExtension(currentPath);
            string directory = Path.GetDirectoryName(currentPath);

            Debug.Log("Lang name: " + language.ThreeLetterISOLanguageName);

            // For example, "Loc/strings.txt" with French ("fra") becomes
            // "Loc/strings_loc/fra_strings.txt", using the platform's directory separator.
            return directory + Path.DirectorySeparatorChar + fileNameNoExt + "_loc" + Path.DirectorySeparatorChar + language.ThreeLetterISOLanguageName + '_' + fileName;
        }

        /// <summary>
        /// Uses the OS language when the build lists it as supported, and otherwise falls back to
        /// the build's DefaultLanguage.
        /// </summary>
        public static CultureInfo GetCurrentCultureInfoSupportedByLocalization()
        {
            if (IsCurrentCultureSupported())
            {
                return GetCultureInfoFromSystemLanguage(Application.systemLanguage);
            }

            return GetCultureInfoFromSystemLanguage(ConfigurationManager.BuildConfiguration
                .DefaultLanguage);
        }

        public static CultureInfo GetCultureInfoFromSystemLanguage(SystemLanguage systemLanguage)
        {
            string cultureName;

            // A non-empty override replaces the lookup, so every language then maps to the same
            // culture. Without an override, the culture is found by matching its EnglishName to
            // the SystemLanguage enum name, for example "French".
            if (string.IsNullOrEmpty(ConfigurationManager.BuildConfiguration.CultureInfoNameOverride))
            { 
                var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => x.EnglishName.Equals(systemLanguage.ToString())); 
                cultureName = culture.TwoLetterISOLanguageName;
            }
            else
            {
                cultureName = ConfigurationManager.BuildConfiguration.CultureInfoNameOverride;
            }
            
            return CultureInfo.CreateSpecificCulture(cultureName);
        }

        private static bool IsCurrentCultureSupported()
        {
            var currentOsLanguage = Application.systemLanguage;
            var supportedLanguages = ConfigurationManager.BuildConfiguration.SupportedLanguage;
            return supportedLanguages.Contains(currentOsLanguage);
        }

        /// <summary>
        /// Generate Localization Web Headers
        /// </summary>
        public static Dictionary<string, string> GetLocalizationHeaders()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The header value comes from LocManager rather than from the culture chosen above.
            headers.Add("Accept-Language", LocManager.FindSystemLanguage());
            return headers;
        }
    }
}
