/*
 * Stores one settings object as JSON in a fixed-name file inside a given folder. The constructor
 * makes sure the folder exists and fixes the file path. LoadConfig and SaveConfig then read and
 * replace that file. Each wraps any failure in a new exception that keeps the original as its
 * inner exception.
 */
using System.IO;
using Newtonsoft.Json;

namespace Norreren.Util.LinkedContactUpdater.Config
{
    public class ConfigManager
    {
        /// <summary>
        /// Shared by every instance; changing it affects paths built afterwards, not ones already
        /// built.
        /// </summary>
        public static string sConfigFileName = "pcu.cfg";
        public string sConfigPath;

        public ConfigManager(string folderPath)
        {
            sConfigPath = "";

            if (Directory.Exists(folderPath))
            {
                sConfigPath = Path.Combine(folderPath, sConfigFileName);
            }
            else
            {
                // Creating the folder here lets a later SaveConfig write the file without a
                // missing-directory failure.
                Directory.CreateDirectory(folderPath);
                sConfigPath = Path.Combine(folderPath, sConfigFileName);
            }
        }

        public ConfigItem LoadConfig()
        {
            ConfigItem cfi = null;

            try
            {
                if (File.Exists(sConfigPath))
                {
                    var jsonString = "";
                    using (var sr = new StreamReader(sConfigPath, System.Text.Encoding.UTF8))
                    {
                        string sLine;
                        // Line breaks are dropped when joining, which JSON parsing tolerates
                        // between tokens.
                        while ((sLine = sr.ReadLine()) != null)
                        {
                            jsonString = jsonString + sLine;
                        }
                    }
                    cfi = JsonConvert.DeserializeObject<ConfigItem>(jsonString);
                }
                else
                {
                    // Returns null, not a default ConfigItem, when no file exists yet; callers
                    // must handle that.
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Unable to load Configuration. " + ex.Message, ex);
            }
            return (cfi);
        }
        public bool SaveConfig(ConfigItem config)
        {
            try
            {
                var json = JsonConvert.SerializeObject(config);
                if (File.Exists(sConfigPath))
                {
                    File.Delete(sConfigPath);
                }
                using (TextWriter tw = File.CreateText(sConfigPath))
                {
                    tw.Write(json);
                }
                return (true);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Unable to save Configuration. " + ex.Message, ex);
            }
        }
    }
}
