/*
 * Holds the SDK's editor settings and persists them as JSON at
 * StreamingAssets/Quarafen/QuarafenSettings.json under Application.dataPath, using JsonUtility on
 * the public fields. Loading returns defaults when the file is missing, and each setter reloads
 * the file, changes one flag and saves. ValidateUserSettings rewrites an existing file whenever
 * reserializing it gives different text, which adds any fields the file lacks.
 */
using System.IO;
using UnityEngine;

namespace Quarafen.Internal
{
    /// <summary>
    /// Quarafen configuration settings, used by the QuarafenEditor
    /// </summary>
    public class UserConfiguration
    {
        private const string RELATIVE_FILE_PATH = "/StreamingAssets/Quarafen/";
        private const string FILE_NAME = "QuarafenSettings.json";
        /// <summary>
        /// Both paths are built once from Application.dataPath on first use and cached for the rest
        /// of the run.
        /// </summary>
        private static string _fullFileName = null;
        private static string _fullFilePath = null;

        private static string FullFilePath
        {
            get
            {
                if (_fullFilePath == null)
                {
                    _fullFilePath = Application.dataPath + RELATIVE_FILE_PATH;
                }
                return _fullFilePath;
            }
        }
        private static string FullFileName
        {
            get
            {
                if (_fullFileName == null)
                {
                    _fullFileName = Application.dataPath + RELATIVE_FILE_PATH + FILE_NAME;
                }
                return _fullFileName;
            }
        }

        /// <summary>
        /// Config constructor
        /// </summary>
        public UserConfiguration() { }

        /// <summary>
        /// Copies all six public settings; a newly added setting must be copied here as well.
        /// </summary>
        public UserConfiguration(UserConfiguration config)
        {
            apiKey = config.apiKey;
            appId = config.appId;
            streamMode = config.streamMode;
            verbosity = config.verbosity;
            suppressMrWarning = config.suppressMrWarning;
            suppressPlayerWarning = config.suppressPlayerWarning;
        }

        public string apiKey = string.Empty;
        public string appId = string.Empty;
        /// <summary>
        /// Stored as the enum member's name, for example "Disabled", not as its numeric value.
        /// </summary>
        public string streamMode = InternalStreamMode.Disabled.ToString();
        public string verbosity = Verbosity.Info.ToString();
        public bool suppressMrWarning = false;
        public bool suppressPlayerWarning = false;

        public void Save()
        {
            // Creates the folder on the first save; Directory.CreateDirectory does nothing if the
            // folder already exists.
            Directory.CreateDirectory(FullFilePath);
            if (File.Exists(FullFileName))
            {
                File.Delete(FullFileName);
            }

            string jsonString = JsonUtility.ToJson(this);
            File.WriteAllText(FullFileName, jsonString);
        }

        public static UserConfiguration EditorLoadFileOrDefault()
        {
            string json;
            if (TryLoadConfigFromFile(out json))
            {
                return JsonUtility.FromJson<UserConfiguration>(json);
            }
            // A missing file yields defaults in memory only; nothing is written here.
            return new UserConfiguration();
        }

        /// <summary>
        /// This is used to add any new variables into the user's config file if they added new variables to this class
        /// </summary>
        public static void ValidateUserSettings()
        {
            string json;
            
            if (!TryLoadConfigFromFile(out json))
            {
                UserConfiguration config = new UserConfiguration();
                config.Save();
            }
            else
            {
                UserConfiguration config = new UserConfiguration();
                // Overwriting a fresh default object means keys absent from the file keep their
                // initializer values, so a file without suppressPlayerWarning reserializes with
                // "suppressPlayerWarning":false.
                JsonUtility.FromJsonOverwrite(json, config);

                string reserializedJson = JsonUtility.ToJson(config);

                // This is a plain text comparison, so any difference in whitespace or key order
                // also triggers a rewrite, and keys the class lacks are dropped from the new file.
                if (json != reserializedJson)
                {
                    //Users config file doesn't match the current UserConfiguration.
                    //Important because if different, this code ultimately adds missing fields to the existing file.

                    File.Delete(FullFileName);

                    File.WriteAllText(FullFileName, reserializedJson);
                }
            }
        }

        public static void SetMrWarningSuppression(bool value)
        {
            // Loading, modifying and saving keeps the other settings from the file; with no file,
            // the rest are defaults.
            var config = EditorLoadFileOrDefault();
            config.suppressMrWarning = value;
            config.Save();
        }

        public static void SetPlayerWarningSuppression(bool value)
        {
            var config = EditorLoadFileOrDefault();
            config.suppressPlayerWarning = value;
            config.Save();
        }

        private static bool TryLoadConfigFromFile(out string text)
        {
            if (File.Exists(FullFileName))
            {
                text = File.ReadAllText(FullFileName);
                return true;
            }
            else
            {
                text = null;
                return false;
            }
        }
    }
}
