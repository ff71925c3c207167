/*
 * Settings object that ConfigManager stores as JSON.
 */
using System.Collections.Generic;
using SPT.Localization;

namespace Norreren.Util.LinkedContactUpdater.Config
{
    public class ConfigItem
    {
        public List<string> TablesToExlcude { get; set; }
        public bool CopyRecordManager { get; set; }
        public string ToolbarCaption { get; set; }
        /// <summary>
        /// Json.NET deserialization runs this constructor first, so settings absent from the file
        /// keep these defaults.
        /// </summary>
        public ConfigItem()
        {
            //set defaults

            TablesToExlcude = new List<string>();
            ToolbarCaption = Strings.MakePrimaryContact;
        }
    }
}
