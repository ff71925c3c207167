/*
 * Checks that ConfigManager keeps settings across a save and a load, returns null when no settings
 * file exists, and raises its load error for a file it cannot parse. Every test works in its own
 * temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Norreren.Util.LinkedContactUpdater.Config;
using Xunit;

namespace PrimaryContactTool.Tests
{
    public class ConfigManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets an unused folder named
        /// after a new Guid. That is why NoFileLoadsAsNull finds no file.
        /// </summary>
        private readonly ConfigManager manager = new ConfigManager(Path.Combine(Path.GetTempPath(), "pct-" + Guid.NewGuid()));

        [Fact]
        public void SavedSettingsLoadBackTheSame()
        {
            manager.SaveConfig(new ConfigItem { TablesToExlcude = new List<string> { "Orders", "Visits" }, CopyRecordManager = true, ToolbarCaption = "Make primary" });

            ConfigItem loaded = manager.LoadConfig();

            Assert.Equal(new[] { "Orders", "Visits" }, loaded.TablesToExlcude);
            Assert.True(loaded.CopyRecordManager);
            Assert.Equal("Make primary", loaded.ToolbarCaption);
        }

        [Fact]
        public void NoFileLoadsAsNull()
        {
            Assert.Null(manager.LoadConfig());
        }

        [Fact]
        public void UnreadableFileFailsWithTheLoadError()
        {
            File.WriteAllText(manager.sConfigPath, "{ not json");

            // Assert.Throws<Exception> passes only when the thrown type is exactly Exception, not
            // a subclass.
            Exception error = Assert.Throws<Exception>(() => manager.LoadConfig());

            Assert.StartsWith("Unable to load Configuration", error.Message);
        }
    }
}
