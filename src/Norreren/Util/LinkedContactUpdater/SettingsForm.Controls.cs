/*
 * Runs a settings dialog for the linked contact updater add-in inside the Act! UI. On load, it
 * fills a sorted checked list with the names of the framework's custom sub-entities. It then reads
 * the config from the workgroup's add-ins supplemental path, checks each listed name found in the
 * config's exclusion list, and shows the copy-records flag and the toolbar caption. OK builds a
 * new config from the controls and saves it to the same path. Small static helpers take plain
 * objects, cast them to the real control, framework or config type and perform one member access.
 * The Application field set in Load is what OK uses later, so Load must run before OK.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using Act.UI;

using Norreren.Util.LinkedContactUpdater.Config;
using Act.Framework.CustomEntities;
using Act.Framework.SupplementalFiles;
using SPT.Localization;

namespace Norreren.Util.LinkedContactUpdater
{
    public partial class SettingsForm : Form
    {
        #region Custom Vars
        /// <summary>
        /// Load and OK both pass this type to GetTypePath, so they resolve to the same config
        /// location.
        /// </summary>
        private const SupplementalType ConfigFileType = SupplementalType.Addins;
        /// <summary>
        /// Set only in SettingsForm_Load; OkButton_Click reads it to reach the framework again.
        /// </summary>
        private ActApplication Application;
        #endregion
        
        #region New Methods
        private void SettingsForm_Load(object o, EventArgs v)
        {
            try
            {
                // Runs before any Act call, so the group box state is set even if the lookups
                // below throw.
                SetControlEnabled(tablesGroupBox, EnableCustomTables);
                ApplyLocalizedTexts();
                
                // Cast back from object; the helper returns ActApplication.Instance.
                Application = (ActApplication)GetActApplication();
                
                // GetCustomSubEntities is cast to an array here; if it returns another type, the
                // cast throws and the catch below reports it.
                CustomEntityDescriptor[] descriptors = (CustomEntityDescriptor[])GetCustomEntityDescriptors(GetCustomEntities(GetActFramework(Application)));
                // Clearing first means a repeated Load lists each entity once rather than
                // appending duplicates.
                ClearListItems(GetListItems(tablesListBox));
                for (int i = 0; i < descriptors.Length; i++)
                {
                    CustomEntityDescriptor item = descriptors[i];
                    AddListItem(GetListItems(tablesListBox), GetDescriptorName(item));
                }
                
                ConfigManager configManager = new ConfigManager((string)GetWorkgroupTypePath(GetWorkgroup(GetSupplementalFileManager(GetActFramework(Application))), ConfigFileType, true));
                // A null result is replaced by a default ConfigItem, so the loops below always
                // have a config to read.
                ConfigItem config = (ConfigItem)LoadConfigItem(configManager);
                
                if (config == null)
                {
                    config = new ConfigItem();
                }
                
                for (int i = 0; i < GetListItemCount(GetListItems(tablesListBox)); i++)
                {
                    object listItem = GetListItemAt(GetListItems(tablesListBox), i);
                    // The match is by the list item, which is the descriptor Name, so a name saved
                    // earlier is re-checked only if an entity with that exact name still exists.
                    if (config.TablesToExlcude.Contains(listItem))
                    {
                        SetListItemChecked(tablesListBox, i, true);
                    }
                }
                
                SetCheckedState(copyRecordsCheckBox, GetCopyRecordManager(config));
                SetControlText(captionTextBox, GetToolbarCaption(config));
                
                SaveConfigItem(configManager, config);
            }
            catch (Exception e)
            {
                // Any failure above, including a bad cast in a helper, ends up here as the full
                // exception text with a stop icon; the form stays open.
                ShowMessage(e.ToString(), GetMessageCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        
        /// <summary>
        /// Replaces the designer's fixed texts with values from Messages, so the strings set in
        /// InitializeComponent are only visible if this is not reached.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            SetControlText(tablesGroupBox, GetTablesGroupText());
            SetControlText(tablesLabel, GetTablesHintText());
            SetControlText(okButton, GetOkButtonText());
            SetControlText(cancelButton, GetCancelButtonText());
            SetControlText(optionsGroupBox, GetOptionsGroupText());
            SetControlText(captionLabel, GetCaptionLabelText());
            SetControlText(copyRecordsCheckBox, GetCopyRecordsText());
            SetControlText(this, GetFormTitle());
        }
        
        private void OkButton_Click(object o, EventArgs v)
        {
            try
            {
                ConfigManager configManager = new ConfigManager((string)GetWorkgroupTypePath(GetWorkgroup(GetSupplementalFileManager(GetActFramework(Application))), ConfigFileType, true));
                // A fresh ConfigItem is used instead of the loaded one, so the saved file holds
                // only the exclusion list, the copy-records flag and the caption set below.
                ConfigItem config = new ConfigItem();
                
                // Only checked names are stored; for example, if two of five tables are checked,
                // the exclusion list gets those two names as strings.
                foreach (object item in (IEnumerable)GetCheckedItems(tablesListBox))
                {
                    config.TablesToExlcude.Add(item.ToString());
                }
                
                SetCopyRecordManager(config, IsCopyRecordsChecked(copyRecordsCheckBox));
                SetToolbarCaption(config, GetCaptionText(captionTextBox));
                
                SaveConfigItem(configManager, config);
                
                // For a modal dialog, setting DialogResult closes the form; if anything above
                // throws, this line is skipped and the dialog stays open.
                SetDialogResult(this, DialogResult.OK);
            }
            catch (Exception e)
            {
                ShowMessage(e.ToString(), GetMessageCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        
        private void CancelButton_Click(object o, EventArgs v)
        {
            // Closes without setting DialogResult; a modal form closed this way reports Cancel,
            // and no config is written.
            CloseForm(this);
        }
        #endregion
        #region Windows Code

        //////////////////////////////////////////////////////////////
        #region Default Code
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sorted and CheckOnClick on the list box are what make one click toggle a check and keep
        /// names in alphabetical order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.tablesGroupBox = new System.Windows.Forms.GroupBox();
            this.tablesLabel = new System.Windows.Forms.Label();
            this.tablesListBox = new System.Windows.Forms.CheckedListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.captionLabel = new System.Windows.Forms.Label();
            this.captionTextBox = new System.Windows.Forms.TextBox();
            this.copyRecordsCheckBox = new System.Windows.Forms.CheckBox();
            this.tablesGroupBox.SuspendLayout();
            this.optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // tablesGroupBox
            //
            this.tablesGroupBox.Controls.Add(this.tablesLabel);
            this.tablesGroupBox.Location = new System.Drawing.Point(12, 125);
            this.tablesGroupBox.Name = "tablesGroupBox";
            this.tablesGroupBox.Size = new System.Drawing.Size(585, 188);
            this.tablesGroupBox.TabIndex = 0;
            this.tablesGroupBox.TabStop = false;
            this.tablesGroupBox.Text = "OME Table Settings";
            //
            // tablesLabel
            //
            this.tablesLabel.AutoSize = true;
            this.tablesLabel.Location = new System.Drawing.Point(6, 23);
            this.tablesLabel.Name = "tablesLabel";
            this.tablesLabel.Size = new System.Drawing.Size(386, 13);
            this.tablesLabel.TabIndex = 0;
            this.tablesLabel.Text = "Räume, die vom Zuordnen für OP-Konversionen ausgenommen werden sollen:";
            //
            // tablesListBox
            //
            this.tablesListBox.CheckOnClick = true;
            this.tablesListBox.FormattingEnabled = true;
            this.tablesListBox.Location = new System.Drawing.Point(18, 164);
            this.tablesListBox.Name = "tablesListBox";
            this.tablesListBox.Size = new System.Drawing.Size(570, 139);
            this.tablesListBox.Sorted = true;
            this.tablesListBox.TabIndex = 1;
            //
            // okButton
            //
            this.okButton.Location = new System.Drawing.Point(441, 319);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.Location = new System.Drawing.Point(522, 319);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            //
            // optionsGroupBox
            //
            this.optionsGroupBox.Controls.Add(this.captionLabel);
            this.optionsGroupBox.Controls.Add(this.captionTextBox);
            this.optionsGroupBox.Controls.Add(this.copyRecordsCheckBox);
            this.optionsGroupBox.Location = new System.Drawing.Point(12, 18);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(585, 101);
            this.optionsGroupBox.TabIndex = 3;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Linked Contact Updater";
            //
            // captionLabel
            //
            this.captionLabel.AutoSize = true;
            this.captionLabel.Location = new System.Drawing.Point(6, 49);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new System.Drawing.Size(114, 13);
            this.captionLabel.TabIndex = 2;
            this.captionLabel.Text = "Schaltfläche Beschriftung:";
            //
            // captionTextBox
            //
            this.captionTextBox.Location = new System.Drawing.Point(9, 69);
            this.captionTextBox.Name = "captionTextBox";
            this.captionTextBox.Size = new System.Drawing.Size(266, 20);
            this.captionTextBox.TabIndex = 1;
            //
            // copyRecordsCheckBox
            //
            this.copyRecordsCheckBox.AutoSize = true;
            this.copyRecordsCheckBox.Location = new System.Drawing.Point(9, 19);
            this.copyRecordsCheckBox.Name = "copyRecordsCheckBox";
            this.copyRecordsCheckBox.Size = new System.Drawing.Size(399, 17);
            this.copyRecordsCheckBox.TabIndex = 0;
            this.copyRecordsCheckBox.Text = "Custom Conversions verwenden";
            this.copyRecordsCheckBox.UseVisualStyleBackColor = true;
            //
            // SettingsForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(609, 360);
            this.Controls.Add(this.tablesListBox);
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.tablesGroupBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OME Link Contact Buetton Einstellungen";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.tablesGroupBox.ResumeLayout(false);
            this.tablesGroupBox.PerformLayout();
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        //////////////////////////////////////////////////////////////
        #endregion

        #region Windows Control Definitions
        internal static void SetControlEnabled(object o, System.Boolean v)
        {
            ((System.Windows.Forms.Control)o).Enabled = v;
        }

        /// <summary>
        /// Returns the running Act UI singleton as object; callers cast it back.
        /// </summary>
        internal static object GetActApplication()
        {
            return Act.UI.ActApplication.Instance;
        }

        internal static object GetActFramework(object o)
        {
            return ((Act.UI.ActApplication)o).ActFramework;
        }

        internal static object GetCustomEntities(object o)
        {
            return ((Act.Framework.ActFramework)o).CustomEntities;
        }

        /// <summary>
        /// The result is later cast to CustomEntityDescriptor[] in Load.
        /// </summary>
        internal static object GetCustomEntityDescriptors(object o)
        {
            return ((Act.Framework.CustomEntities.CustomEntityManager)o).GetCustomSubEntities();
        }

        internal static object GetListItems(object o)
        {
            return ((System.Windows.Forms.CheckedListBox)o).Items;
        }

        internal static void ClearListItems(object o)
        {
            ((System.Windows.Forms.ListBox.ObjectCollection)o).Clear();
        }

        internal static System.Object GetDescriptorName(object o)
        {
            return ((Act.Framework.CustomEntities.CustomEntityDescriptor)o).Name;
        }

        internal static System.Int32 AddListItem(object o, System.Object v)
        {
            return ((System.Windows.Forms.ListBox.ObjectCollection)o).Add(v);
        }

        internal static object GetSupplementalFileManager(object o)
        {
            return ((Act.Framework.ActFramework)o).SupplementalFileManager;
        }

        internal static object GetWorkgroup(object o)
        {
            return ((Act.Framework.SupplementalFiles.SupplementalFileManager)o).Workgroup;
        }

        /// <summary>
        /// The returned value is cast to string by both callers and handed to ConfigManager as the
        /// config location.
        /// </summary>
        internal static object GetWorkgroupTypePath(object o, Act.Framework.SupplementalFiles.SupplementalType v, System.Boolean w)
        {
            return ((Act.Framework.SupplementalFiles.Workgroup)o).GetTypePath(v, w);
        }

        internal static object LoadConfigItem(object o)
        {
            return ((Norreren.Util.LinkedContactUpdater.Config.ConfigManager)o).LoadConfig();
        }

        /// <summary>
        /// v must lie in 0 to Count - 1, or the collection throws.
        /// </summary>
        internal static System.Object GetListItemAt(object o, System.Int32 v)
        {
            return ((System.Windows.Forms.ListBox.ObjectCollection)o)[v];
        }

        internal static void SetListItemChecked(object o, System.Int32 v, System.Boolean w)
        {
            ((System.Windows.Forms.CheckedListBox)o).SetItemChecked(v, w);
        }

        internal static System.Int32 GetListItemCount(object o)
        {
            return ((System.Windows.Forms.ListBox.ObjectCollection)o).Count;
        }

        internal static System.Boolean GetCopyRecordManager(object o)
        {
            return ((Norreren.Util.LinkedContactUpdater.Config.ConfigItem)o).CopyRecordManager;
        }

        internal static void SetCheckedState(object o, System.Boolean v)
        {
            ((System.Windows.Forms.CheckBox)o).Checked = v;
        }

        internal static object GetToolbarCaption(object o)
        {
            return ((Norreren.Util.LinkedContactUpdater.Config.ConfigItem)o).ToolbarCaption;
        }

        /// <summary>
        /// A non-string v throws InvalidCastException here.
        /// </summary>
        internal static void SetControlText(object o, System.Object v)
        {
            ((System.Windows.Forms.Control)o).Text = (System.String)v;
        }

        /// <summary>
        /// Returns SaveConfig's success flag.
        /// </summary>
        internal static System.Boolean SaveConfigItem(object o, object v)
        {
            return ((Norreren.Util.LinkedContactUpdater.Config.ConfigManager)o).SaveConfig((Norreren.Util.LinkedContactUpdater.Config.ConfigItem)v);
        }

        internal static object GetMessageCaption()
        {
            return Messages.MessageBoxTitle();
        }

        internal static System.Windows.Forms.DialogResult ShowMessage(object o, object v, System.Windows.Forms.MessageBoxButtons w, System.Windows.Forms.MessageBoxIcon x)
        {
            // Both o and v are cast to string, so only string captions and text reach
            // MessageBox.Show.
            return System.Windows.Forms.MessageBox.Show((System.String)o, (System.String)v, w, x);
        }

        internal static object GetTablesGroupText()
        {
            return Messages.GetTablesGroupText();
        }

        internal static object GetTablesHintText()
        {
            return Messages.GetTablesInfoText();
        }

        internal static object GetOkButtonText()
        {
            return Messages.GetSaveButtonText();
        }

        internal static object GetCancelButtonText()
        {
            return Messages.Cancel;
        }

        internal static object GetOptionsGroupText()
        {
            return Messages.GetOptionsGroupText();
        }

        internal static object GetCaptionLabelText()
        {
            return Messages.GetCaptionLabelText();
        }

        internal static object GetCopyRecordsText()
        {
            return Messages.GetCopyRecordText();
        }

        internal static object GetFormTitle()
        {
            return Messages.GetFormText();
        }

        /// <summary>
        /// Returns the live collection of checked items, read by OK.
        /// </summary>
        internal static object GetCheckedItems(object o)
        {
            return ((System.Windows.Forms.CheckedListBox)o).CheckedItems;
        }

        internal static System.Boolean IsCopyRecordsChecked(object o)
        {
            return ((System.Windows.Forms.CheckBox)o).Checked;
        }

        internal static void SetCopyRecordManager(object o, System.Boolean value)
        {
            ((Norreren.Util.LinkedContactUpdater.Config.ConfigItem)o).CopyRecordManager = value;
        }

        internal static System.Object GetCaptionText(object o)
        {
            return ((System.Windows.Forms.Control)o).Text;
        }

        internal static void SetToolbarCaption(object o, System.Object v)
        {
            ((Norreren.Util.LinkedContactUpdater.Config.ConfigItem)o).ToolbarCaption = (System.String)v;
        }

        internal static void SetDialogResult(object o, System.Windows.Forms.DialogResult v)
        {
            ((System.Windows.Forms.Form)o).DialogResult = v;
        }

        internal static void CloseForm(object o)
        {
            ((System.Windows.Forms.Form)o).Close();
        }

        /// <summary>
        /// Control fields are created and laid out in InitializeComponent and read through the
        /// helpers above.
        /// </summary>
        private System.Windows.Forms.GroupBox tablesGroupBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.CheckedListBox tablesListBox;
        private System.Windows.Forms.Label tablesLabel;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.CheckBox copyRecordsCheckBox;
        private System.Windows.Forms.Label captionLabel;
        private System.Windows.Forms.TextBox captionTextBox;
        /// <summary>
        /// Released in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
