/*
 * This form edits the add-on's saved settings. Clicking OK builds a new ConfigItem from the
 * current state of the form: the checked table entries, the copy checkbox and the caption text. It
 * then writes that item through a ConfigManager rooted at the workgroup's supplemental Script
 * path. InitializeLegacyComponent builds the control tree and takes control names and texts from
 * StringTable by numeric id. LocalizeControls later replaces the visible texts with Messages
 * strings. Errors raised while saving are shown in a message box instead of being thrown to the
 * caller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Norreren.Util.LinkedContactUpdater.Config;
using Act.Framework.CustomEntities;
using Act.Framework.SupplementalFiles;
using Act.UI;
using SPT.Localization;

namespace Norreren.Util.LinkedContactUpdater
{
    /// <summary>
    /// Dialog that edits the add-on's settings file in the workgroup Addins folder: excluded custom
    /// tables, the record manager copy option and the toolbar caption.
    /// </summary>
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// Supplies the ActFramework that the OK handler uses to find the workgroup path. If it is
        /// null when OK is clicked, the resulting exception is caught and shown in the error box,
        /// and nothing is saved.
        /// </summary>
        private ActApplication _ActApplication;
        /// <summary>
        /// This is the backing field for EnableCustomTables. The shown code reads and writes it
        /// only through that property.
        /// </summary>
        private bool m_enableCustomTables;

        private GroupBox groupBox1;
        private CheckedListBox checkedListBox1;
        private Label label1;
        private GroupBox groupBox2;
        private CheckBox checkAssociatedContactBox;
        private Label label2;
        private TextBox textBox1;

        public bool EnableCustomTables
        {
            get { return m_enableCustomTables; }
            set { m_enableCustomTables = value; }
        }

        #region event handlers
        

        /// <summary>
        /// The constructor only creates the controls. No saved settings are loaded here.
        /// </summary>
        public SettingsForm()
        {
            //
            // Required for Windows Forms Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// On success, DialogResult becomes OK. On failure, it is left unset, so this handler does
        /// not close the dialog.
        /// </summary>
        private void OKButton_Click(object o, EventArgs v)
        {
            try
            {
                // The second argument passed to GetTypePath is true. The resulting folder path
                // decides where SaveConfig writes the settings.
                ConfigManager configManager = new ConfigManager(
                    _ActApplication.ActFramework.SupplementalFileManager.Workgroup.
                        GetTypePath(SupplementalType.Script, true));

                // A fresh ConfigItem is built on each save, so the result reflects only what the
                // form shows now. A previously excluded table that is unchecked or not listed is
                // dropped from the exclusions.
                ConfigItem config = new ConfigItem();

                // copy each checked item in the form in to the account settings according to table caption, and save!

                foreach (object checkedTable in checkedListBox1.CheckedItems)
                {

                    // The stored value is each entry's ToString text. Because the list is Sorted,
                    // checking "Projects" and then "Assets" adds "Assets" first and "Projects"
                    // second.
                    config.TablesToExlcude.Add(checkedTable.ToString());
                }

                config.CopyRecordManager = checkAssociatedContactBox.Checked;
                // The caption is saved exactly as typed, with no trimming or validation.
                config.ToolbarCaption = textBox1.Text;

                // Saving happens before DialogResult is set, so OK is reported only after
                // SaveConfig returns without throwing.
                configManager.SaveConfig(config);

                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // ex.ToString() shows the exception type, message and stack trace, not just the
                // message.
                System.Windows.Forms.MessageBox.Show(ex.ToString(),
                    Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #endregion

        /// <summary>
        /// These texts overwrite the ones set in InitializeLegacyComponent, so this must run after
        /// it. textBox1 and checkedListBox1 are not changed here.
        /// </summary>
        private void LocalizeControls()
        {
            groupBox1.Text = Messages.GetTablesGroupText();
            label1.Text = Messages.GetTablesInfoText();
            okButton.Text = Messages.GetSaveButtonText();
            cancelButton.Text = Messages.Cancel;
            groupBox2.Text = Messages.GetOptionsGroupText();
            label2.Text = Messages.GetCaptionLabelText();
            checkAssociatedContactBox.Text = Messages.GetCopyRecordText();
            this.Text = Messages.GetFormText();
        }

        /// <summary>
        /// This is a thin pass-through to StringTable.Get. The numeric ids used below are passed
        /// unchanged.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return StringTable.Get(id);
        }

        private void InitializeLegacyComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.checkedListBox1 = new CheckedListBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox2 = new GroupBox();
            this.label2 = new Label();
            this.textBox1 = new TextBox();
            this.checkAssociatedContactBox = new CheckBox();
            // Layout stays suspended until the matching ResumeLayout calls at the end, so the many
            // property changes below do not each trigger a relayout.
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(12, 125);
            this.groupBox1.Name = GetResourceString(2728);
            this.groupBox1.Size = new Size(585, 188);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = GetResourceString(2750);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 23);
            this.label1.Name = GetResourceString(2796);
            this.label1.Size = new Size(386, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = GetResourceString(2812);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            // The list is added to the form itself, not to groupBox1. Its vertical span of 164 to
            // 303 lies inside the group's span of 125 to 313, so it appears within the group.
            this.checkedListBox1.Location = new Point(18, 164);
            this.checkedListBox1.Name = GetResourceString(2974);
            this.checkedListBox1.Size = new Size(570, 139);
            // Items are shown in alphabetical order, and CheckedItems follows that same order when
            // the OK handler reads it.
            this.checkedListBox1.Sorted = true;
            this.checkedListBox1.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(441, 319);
            this.okButton.Name = GetResourceString(2998);
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = GetResourceString(3016);
            this.okButton.UseVisualStyleBackColor = true;
            // This wires the save path. The Cancel handler wired below is separate and does not
            // write settings.
            this.okButton.Click += new EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(522, 319);
            this.cancelButton.Name = GetResourceString(116);
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = GetResourceString(3030);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.textBox1);
            this.groupBox2.Controls.Add(this.checkAssociatedContactBox);
            this.groupBox2.Location = new Point(12, 18);
            this.groupBox2.Name = GetResourceString(3048);
            this.groupBox2.Size = new Size(585, 101);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = GetResourceString(3070);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 49);
            this.label2.Name = GetResourceString(3106);
            this.label2.Size = new Size(114, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = GetResourceString(3122);
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(9, 69);
            this.textBox1.Name = GetResourceString(3170);
            this.textBox1.Size = new Size(266, 20);
            this.textBox1.TabIndex = 1;
            // 
            // checkAssociatedContactBox
            // 
            this.checkAssociatedContactBox.AutoSize = true;
            this.checkAssociatedContactBox.Location = new Point(9, 19);
            this.checkAssociatedContactBox.Name = GetResourceString(3192);
            this.checkAssociatedContactBox.Size = new Size(399, 17);
            this.checkAssociatedContactBox.TabIndex = 0;
            this.checkAssociatedContactBox.Text = GetResourceString(3236);
            this.checkAssociatedContactBox.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(609, 360);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox1);
            // The icon is read from the form's resource set, using a key that is itself fetched
            // from the string table.
            this.Icon = (Icon)resources.GetObject(GetResourceString(3392));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = GetResourceString(3416);
            // The dialog opens centred on its parent window.
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = GetResourceString(3444);
            this.Load += new EventHandler(this.SettingsForm_Load);
            // Each container resumes without an immediate relayout, then PerformLayout applies the
            // pending layout once, before the form itself resumes.
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
