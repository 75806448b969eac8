/*
 * Loads localized strings into a static id-to-text table during Initialize. The language comes
 * from the build configuration or from the device. Lines are read from a per-language file
 * downloaded earlier to persistent storage, or from the preloaded file in streaming assets. Once
 * application settings arrive, it downloads the language CSV from their URL. If the response's
 * ETag is missing or differs from the stored one, it merges those lines into the table, saves them
 * and stores the ETag in PlayerPrefs. The initialized flag drops to false and returns to true
 * around that merge.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace LorraRex
{
    public class LocManager : IInitializable
    {
        /// <summary>
        /// Each access builds a new read-only wrapper over the static property, and Initialize must
        /// have created that property first.
        /// </summary>
        public static ReadOnlyReactiveProperty<bool> IsLocalisationInitialized => initialized.ToReadOnlyReactiveProperty();

        public const string PreloadedFilePath = "PreloadedLocLines.csv";
        private const string downloadedFilePath = "WebLocLines.csv";
        private static bool useDebugLanguage;

        private static CultureInfo language;
        private static ReactiveProperty<bool> initialized;
        /// <summary>
        /// In-memory copy of the last ETag; when it is empty, PlayerPrefs is read instead.
        /// </summary>
        private static string locFileETag = string.Empty;
        private const string LocFileETag = "LOC_FILE_ETAG";
        private static Dictionary<string, string> locLines;
        
        [Inject] private TaldeVik.ApplicationState applicationState;
        
        public void Initialize()
        {
            locLines = new Dictionary<string, string>();
            initialized = new ReactiveProperty<bool>(false);

            // Available Objects
            useDebugLanguage = TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ForceLanguage;
            // The configured default language stays only when ForceLanguage is set. Otherwise the
            // device culture supported by localization replaces it.
            language = LocUtils.GetCultureInfoFromSystemLanguage(TaldeVik.Configuration.ConfigurationManager
                .BuildConfiguration.DefaultLanguage);
            if (!useDebugLanguage)
            {
                language = LocUtils.GetCurrentCultureInfoSupportedByLocalization();
            }

            string sourceFilePath = Path.Combine(Application.persistentDataPath, downloadedFilePath);
            string localizedFilePath = LocUtils.GetLocalizedFilePath(sourceFilePath, language);
            // A downloaded file for this language takes priority, and the preloaded file is the
            // fallback.
            if (!File.Exists(localizedFilePath))
            {
                sourceFilePath = Path.Combine(Application.streamingAssetsPath, PreloadedFilePath);
                localizedFilePath = LocUtils.GetLocalizedFilePath(sourceFilePath, language);
            }
            var Lines = LocLine.DeserializeLocLines(localizedFilePath);
            initialized.Value = true;
            // If an id repeats, the later line overwrites the earlier one.
            foreach (LocLine line in Lines)
            {
                if (!locLines.ContainsKey(line.id))
                {
                    locLines.Add(line.id, line.value);
                }
                else
                {
                    locLines[line.id] = line.value;
                }
            }
            
            // Waits for the first non-null settings value and takes only that one, so each
            // Initialize downloads once.
            applicationState.Settings.SkipWhile(applicationSettings => 
                applicationSettings == null)
                .First()
                .Subscribe(applicationSettings => 
                    OnApplicationSettingsLoaded(applicationSettings.language_csv));
        }

        private static void OnApplicationSettingsLoaded(string languageCsv)
        {
            DownloadLocFileFromWeb(languageCsv);
        }

        private static void DownloadLocFileFromWeb(string languageCsv)
        {
            if (!string.IsNullOrEmpty(languageCsv))
            {
                ObservableWWW.GetWWW(languageCsv).Subscribe(
                    success => {
                        var responseHeaders = success.responseHeaders;
                        var ETag = responseHeaders?.FirstOrDefault(h =>
                            string.Equals(h.Key, "ETag", System.StringComparison.OrdinalIgnoreCase)).Value;
                        // A stored ETag that matches means the file is unchanged, so nothing is
                        // done. A missing ETag always forces a reload.
                        if (string.IsNullOrEmpty(ETag) || ETag != GetLocFileETag())
                        {
                            // Setting the flag false and then true gives subscribers such as
                            // LocTextfield a fresh true, so they localize their text again.
                            initialized.Value = false;
                            SetLocFileEtag(ETag ?? string.Empty);
                            SaveLocFileFromWeb(success.text);
                            initialized.Value = true;
                        }
                    },
                    fail => {
                        Debug.LogError("An error while loading loc csv from web: " + fail);
                    });
            }
        }

        private static string GetLocFileETag()
        {
            if (!string.IsNullOrEmpty(locFileETag))
            {
                return locFileETag;
            }
            return PlayerPrefs.GetString(LocFileETag, string.Empty);
        }
        
        private static void SetLocFileEtag(string ETag)
        {
            locFileETag = ETag;
            PlayerPrefs.SetString(LocFileETag, ETag);
        }
        
        private static void DeleteLocFileFromWeb()
        {
            string sourceFilePath = Path.Combine(Application.persistentDataPath, downloadedFilePath);
            string localizedFilePath = LocUtils.GetLocalizedFilePath(sourceFilePath, language);
            if (File.Exists(localizedFilePath))
            {
                File.Delete(localizedFilePath);
            }
        }
        
        private static void SaveLocFileFromWeb(string locFileText)
        {
            var locLinesFromWeb = LocLine.AddLocLines(locFileText);
            foreach (var webLine in locLinesFromWeb)
            {
                // Web lines overwrite or add entries. Ids absent from the web file keep their
                // earlier values.
                locLines[webLine.id] = webLine.value;
            }
            
            var finalSourceFilePath = Path.Combine(Application.persistentDataPath, downloadedFilePath);
            string localizedFilePath = LocUtils.GetLocalizedFilePath(finalSourceFilePath, language);
            
            // Only the web lines are written, to the per-language file that Initialize prefers on
            // its next run.
            LocLine.SerializeLocLines(localizedFilePath, locLinesFromWeb);
        }
        
        public static string LocalizeString(string locID)
        {
            if (locLines != null && locLines.ContainsKey(locID))
            {
                // Turns literal backslash-n sequences into newlines and strips trailing carriage
                // returns.
                return locLines[locID].Replace("\\n", "\n").TrimEnd('\r');
            }
            // An unknown id, or a call before Initialize, gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Returns and logs the IETF tag of the language that Initialize would choose, without
        /// loading any strings.
        /// </summary>
        public static string FindSystemLanguage()
        {
            useDebugLanguage = TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.ForceLanguage;
            
            // Available Objects
            var defaultLanguage = LocUtils.GetCultureInfoFromSystemLanguage(TaldeVik.Configuration.ConfigurationManager
                .BuildConfiguration.DefaultLanguage);
            var retval = useDebugLanguage ? defaultLanguage.IetfLanguageTag : 
                LocUtils.GetCurrentCultureInfoSupportedByLocalization().IetfLanguageTag;

            Debug.Log(retval);
            return retval;
        }          
    }
}
