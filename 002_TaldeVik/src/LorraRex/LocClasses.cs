/*
 * Reads and writes localization files as lines of an id and a value separated by '|', and reads
 * from either a WWW request or the local file system. The file also holds small helpers: a
 * database id record, PlayerPrefs-backed string and int wrappers, a comment attribute for fields,
 * and LocString, which resolves its text through LocManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using System.IO;
using TaldeVik.Configuration;

namespace LorraRex {
    public class LocLine {
        public string id;
        public string value;

        public LocLine () {

        }

        /// <summary>
        /// Only the first two '|' fields are used; for "title|Hello", id is "title" and value is
        /// "Hello". A line with no '|' gets an empty value, and text after a second '|' is dropped.
        /// </summary>
        public LocLine (string line) {
            var split = line.Split ('|');
            this.id = split[0];
            this.value = split.Length > 1 ? split[1] : string.Empty;
        }

        public string Serialize () {
            return this.id + LocUtils.CSV_CHARACTER + this.value;
        }

        /// <summary>
        /// Splits on '\n' only, so a '\r' from Windows line endings stays at the end of each value.
        /// Whitespace-only lines are skipped.
        /// </summary>
        public static List<LocLine> AddLocLines (string docText) {
            var locLines = new List<LocLine>();
            string[] textLines = docText.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var line in textLines)
            {
                if (string.IsNullOrEmpty(line.Trim())) continue;
                locLines.Add(new LocLine(line));
            }
            return locLines;
        }

        public static List<LocLine> DeserializeLocLines (string path) {
            return AddLocLines(ReadFile(path));
        }

        /// <summary>
        /// Writes each line with a trailing '\n', matching the split in AddLocLines, so a written
        /// file reads back as the same lines.
        /// </summary>
        public static void SerializeLocLines (string filePath, List<LocLine> lines) {
            var sb = new StringBuilder();

            foreach (var loc in lines) {
                sb.Append (loc.Serialize ());
                sb.Append("\n");
            }

            // Creates the target folder if needed and removes any existing file before writing the
            // new text.
            if (!Directory.Exists (Path.GetDirectoryName (filePath))) {
                Directory.CreateDirectory (Path.GetDirectoryName (filePath));
            }

            if (File.Exists (filePath)) {
                File.Delete (filePath);
            }

            File.WriteAllText (filePath, sb.ToString ());
        }

        /// <summary>
        /// Returns an empty string when the file cannot be read. Each failure is logged rather than
        /// thrown.
        /// </summary>
        private static string ReadFile (string path)
        {
            var documentText = string.Empty;
            Action localFSPathRead = () =>
            {
                if (File.Exists(path))
                {
                    documentText = File.ReadAllText(path);
                }
                else
                {
                    Debug.LogError("LocFile doesn't exist: " + path);
                }
            };

            //read raw asset bundle from persisted data path
            if (path.Contains(LocUtils.PRELOADED_LOC_GROUP))
            {
                // Paths containing the preloaded group name are fetched through WWW, which can
                // read locations that File APIs cannot.
                WWW www = new WWW(path);
                // Spins on the calling thread until the request completes, so this method blocks
                // until the text is available.
                while (!www.isDone) { }

                if (string.IsNullOrEmpty(www.error))
                {
                    documentText = www.text;
                }
                else
                {
                    if (UnityEngine.Debug.isDebugBuild)
                    {
                        Debug.LogError("Error Loading LocFile: " + path + ". Error: " + www.error);
                        Debug.Log("Trying different method to load file");
                    }
                    // If the WWW request fails, the same path is tried once more through the file
                    // system.
                    localFSPathRead();
                }
            }
            else
            {
                localFSPathRead();
            }

            return documentText;
        }
    }

    [Serializable]
    public class LocDatabaseID {
        public string id;
        public List<string> addresses = new List<string>();
    }

    /// <summary>
    /// Handler for PlayerPrefs that automatically associates and saves with specified key.
    /// </summary>
    public class SavedString {
        string key;

        /// <summary>
        /// Each get and set goes directly to PlayerPrefs under the stored key, so the value is not
        /// cached in this object.
        /// </summary>
        public string stringValue {
            get { return PlayerPrefs.GetString (key); }
            set { PlayerPrefs.SetString (key, value); }
        }

        public SavedString (string key) {
            this.key = key;
        }
    }

    /// <summary>
    /// Handler for PlayerPrefs that automatically associates and saves with specified key.
    /// </summary>
    public class SavedInt {
        string key;

        public int intValue {
            get { return PlayerPrefs.GetInt (key); }
            set { PlayerPrefs.SetInt (key, value); }
        }

        public SavedInt (string key) {
            this.key = key;
        }
    }

    [AttributeUsage (AttributeTargets.Field)]
    public class LocStringComment : Attribute
    {
        public string comment;

        public LocStringComment(string comment)
        {
            this.comment = comment;
        }
    }

    [Serializable]
    public class LocString {
        public string value;

        [Tooltip("This value should be uniqued, and unchanged by the user. \nIf duplicated, leave id empty and export Master file to generate a unique id.")]
        public string id;

        /// <summary>
        /// Example LocString attribute. Helpful to filter non-scene owned objects during play mode, to lessen wait time for object population.
        /// Assumes that scene owned objects are somehow instantiated into the DontDestroyOnLoad scene (since only strings necessary for main menu should be outside)
        /// </summary>
        public bool isSceneOwned;
        /// <summary>
        /// Stays false until Init runs, and controls what the string conversion returns.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// Resolves the id through LocManager and caches the result in value.
        /// </summary>
        public void Init () {
            value = LocManager.LocalizeString(id);
            initialized = true;
        }

        /// <summary>
        /// Before Init, converting to string returns the placeholder "LOC TEXT" instead of an
        /// unresolved value.
        /// </summary>
        public static implicit operator string (LocString locString) {
            return (locString.initialized) ? locString.value : "LOC TEXT";
        }
    }
}
