/*
 * Settings object that ConfigManager saves and loads as JSON, with defaults set at construction.
 */
using System.Collections.Generic;

namespace Norreren.Util.LinkedContactUpdater.Config
{
	public class ConfigItem
	{
		public List<string> TablesToExlcude { get; set; }
		public bool CopyRecordManager { get; set; }
		public string ToolbarCaption { get; set; }

		/// <summary>
		/// Newtonsoft calls this constructor first, so properties absent from the JSON keep these
		/// defaults.
		/// </summary>
		public ConfigItem()
		{
			TablesToExlcude = new List<string>();
			ToolbarCaption = SPT.Localization.Strings.MakePrimaryContact;
		}
	}
}
