/*
 * Tests the plug-in's entry points against a Host: logon after OnLoad, and the licence check.
 */
using System.Collections.Generic;
using PrimaryContactTool.ActPlugin;
using Xunit;

namespace PrimaryContactTool.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LogonStopsAtTheHiddenLegacyCommandNameAndRegistersNoCommand()
        {
            var host = new Host();
            var plugin = new PrimaryContactToolPlugin();
            plugin.OnLoad(host.App);

            List<string> boxes = null;
            // Logon runs on the UI thread so its message box can be read and closed. The test
            // expects exactly one box, with "2248" in its text, and no registered command.
            Host.OnUiThread(() => boxes = Host.MessageBoxesShownBy(() => host.App.Logon(host.Administrator)));

            Assert.Contains("2248", Assert.Single(boxes));
            Assert.Empty(host.App.RegisteredCommands);
        }

        [Fact]
        public void LicenceCheckFailsWithTheRefusingLicence()
        {
            // A newly created plug-in's licence check must return false in this host.
            Assert.False(new PrimaryContactToolPlugin().IsCTLicenseActivated());
        }
    }
}
