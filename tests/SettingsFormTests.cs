/*
 * Tests SettingsForm against settings files in the Host's add-ins folder. Each test may save a
 * ConfigItem first, then shows the dialog modally on the shared UI thread. Once the dialog is
 * shown, the test works its controls. Afterwards the tests check the dialog result, any message
 * boxes, and what ConfigManager loads back from the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norreren.Util.LinkedContactUpdater;
using Norreren.Util.LinkedContactUpdater.Config;
using SPT.Localization;
using Xunit;

namespace PrimaryContactTool.Tests
{
    public class SettingsFormTests
    {
        private readonly Host host = new Host();
        private DialogResult result;

        /// <summary>
        /// Three custom sub-entities are defined so the tables list has items. The dialog lists
        /// them sorted, as SavedSettingsShowUp expects.
        /// </summary>
        public SettingsFormTests()
        {
            foreach (string table in new[] { "Visits", "Orders", "Assets" })
                host.App.ActFramework.CustomEntities.DefineCustomSubEntity(table);
        }

        /// <summary>
        /// Each access creates a new ConfigManager on the add-ins folder. The tests expect the
        /// dialog to read and write the same file.
        /// </summary>
        private ConfigManager Settings => new ConfigManager(host.AddinsFolder);

        /// <summary>Shows the dialog as the plug-in does; the action works its controls once it is shown.</summary>
        private List<string> ShowDialog(bool enableCustomTables, Action<SettingsForm> whenShown)
        {
            List<string> boxes = null;
            Host.OnUiThread(() =>
            {
                using (var form = new SettingsForm { EnableCustomTables = enableCustomTables })
                {
                    form.Shown += (s, e) => whenShown(form);
                    boxes = Host.MessageBoxesShownBy(() => result = form.ShowDialog());
                }
            });
            return boxes;
        }

        /// <summary>
        /// Each helper uses Single, so it also asserts that the form has exactly one such control.
        /// Buttons are picked by their caption instead.
        /// </summary>
        private static CheckedListBox Tables(Form form) => Host.ControlsOf<CheckedListBox>(form).Single();
        private static CheckBox CopyRecordManager(Form form) => Host.ControlsOf<CheckBox>(form).Single();
        private static TextBox Caption(Form form) => Host.ControlsOf<TextBox>(form).Single();
        private static GroupBox TablesGroup(Form form) => Host.ControlsOf<GroupBox>(form).Single(g => g.Text == Messages.GetTablesGroupText());
        private static Button Button(Form form, string text) => Host.ControlsOf<Button>(form).Single(b => b.Text == text);

        [Fact]
        public void SavedSettingsShowUp()
        {
            // "Dropped" names no defined table, so it is not listed, and only "Orders" comes up
            // checked.
            Settings.SaveConfig(new ConfigItem { TablesToExlcude = new List<string> { "Orders", "Dropped" }, CopyRecordManager = true, ToolbarCaption = "Primary!" });

            ShowDialog(true, form =>
            {
                Assert.Equal(Messages.GetFormText(), form.Text);
                Assert.True(TablesGroup(form).Enabled);
                Assert.Equal(new[] { "Assets", "Orders", "Visits" }, Tables(form).Items.Cast<string>());
                Assert.Equal(new[] { "Orders" }, Tables(form).CheckedItems.Cast<string>());
                Assert.True(CopyRecordManager(form).Checked);
                Assert.Equal("Primary!", Caption(form).Text);
                form.Close();
            });
        }

        [Fact]
        public void WithNoFileTheDefaultsShowAndAreWritten()
        {
            // Passing false leaves the tables group disabled. With no settings file, the dialog
            // shows empty checks, an unticked box and the default caption.
            ShowDialog(false, form =>
            {
                Assert.False(TablesGroup(form).Enabled);
                Assert.Empty(Tables(form).CheckedItems);
                Assert.False(CopyRecordManager(form).Checked);
                Assert.Equal(Strings.MakePrimaryContact, Caption(form).Text);
                form.Close();
            });

            // The default caption is saved even though the dialog was closed without Save.
            Assert.Equal(Strings.MakePrimaryContact, Settings.LoadConfig().ToolbarCaption);
        }

        [Fact]
        public void OkSavesOnlyWhatIsCheckedNow()
        {
            // After Orders is unchecked and Visits checked, the saved list is ["Visits"].
            // "Dropped" is gone as well, because the list is rebuilt from the current checks.
            Settings.SaveConfig(new ConfigItem { TablesToExlcude = new List<string> { "Orders", "Dropped" } });

            ShowDialog(true, form =>
            {
                Tables(form).SetItemChecked(Tables(form).Items.IndexOf("Orders"), false);
                Tables(form).SetItemChecked(Tables(form).Items.IndexOf("Visits"), true);
                CopyRecordManager(form).Checked = true;
                Caption(form).Text = "Make primary";
                Button(form, Messages.GetSaveButtonText()).PerformClick();
            });

            ConfigItem saved = Settings.LoadConfig();
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(new[] { "Visits" }, saved.TablesToExlcude);
            Assert.True(saved.CopyRecordManager);
            Assert.Equal("Make primary", saved.ToolbarCaption);
        }

        [Fact]
        public void CancelSavesNothing()
        {
            Settings.SaveConfig(new ConfigItem { TablesToExlcude = new List<string> { "Orders" } });
            // The raw file text is compared afterwards, so any rewrite that changes the text would
            // fail the test.
            string before = File.ReadAllText(Settings.sConfigPath);

            ShowDialog(true, form =>
            {
                Tables(form).SetItemChecked(Tables(form).Items.IndexOf("Visits"), true);
                Caption(form).Text = "Changed";
                Button(form, Messages.Cancel).PerformClick();
            });

            // The test asserts only that the result is not OK, not that it is specifically Cancel.
            Assert.NotEqual(DialogResult.OK, result);
            Assert.Equal(before, File.ReadAllText(Settings.sConfigPath));
        }

        [Fact]
        public void AnUnreadableFileShowsTheErrorAndTheDialogStillOpens()
        {
            File.WriteAllText(Settings.sConfigPath, "{ not json");
            bool shown = false;

            List<string> boxes = ShowDialog(true, form =>
            {
                shown = true;
                form.Close();
            });

            // The load error appears in exactly one box, and the Shown action still ran, so the
            // dialog opened after the error.
            Assert.Contains("Unable to load Configuration", Assert.Single(boxes));
            Assert.True(shown);
        }
    }
}
