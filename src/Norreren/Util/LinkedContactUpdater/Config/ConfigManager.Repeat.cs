/*
 * Keeps one JSON settings file in a folder, and the constructor creates that folder so saves can
 * write there. Loading returns null if the file is absent. Load and save both rethrow failures
 * wrapped in a new exception, with the original kept as the inner exception.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace Norreren.Util.LinkedContactUpdater.Config
{
	public class ConfigManager
	{
		public static string sConfigFileName = "UpdateLinkedContactConfig.json";
		public string sConfigPath = "";

		public ConfigManager(string folderPath)
		{
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			sConfigPath = Path.Combine(folderPath, sConfigFileName);
		}

		public ConfigItem LoadConfig()
		{
			try
			{
				if (!File.Exists(sConfigPath))
				{
					// Callers get null here, not a default ConfigItem, when no file has been saved
					// yet.
					return null;
				}
				string text = "";
				using (StreamReader streamReader = new StreamReader(sConfigPath, Encoding.UTF8))
				{
					string jsonLine;
					// ReadLine strips line breaks, so the lines are joined with no separator,
					// which JSON accepts outside string values.
					while ((jsonLine = streamReader.ReadLine()) != null)
					{
						text += jsonLine;
					}
				}
				return JsonConvert.DeserializeObject<ConfigItem>(text);
			}
			catch (Exception ex)
			{
				throw new Exception("Error: " + ex.Message, ex);
			}
		}

		public bool SaveConfig(ConfigItem config)
		{
			try
			{
				string text = JsonConvert.SerializeObject(config);
				if (File.Exists(sConfigPath))
				{
					File.Delete(sConfigPath);
				}
				using (TextWriter writer = File.CreateText(sConfigPath))
				{
					writer.Write(text);
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Exception("Error: " + ex.Message, ex);
			}
		}
	}
}
