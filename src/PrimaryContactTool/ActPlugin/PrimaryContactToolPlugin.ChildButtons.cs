/*
 * Adds primary-contact commands to the Act! menus and contact toolbar after logon, shows or hides
 * them as views load, and removes them again before logoff. OnAfterLogon reads the license flag,
 * builds the ConfigManager, loads the configuration, registers the menu child buttons and
 * subscribes the view handlers. The command and toolbar handlers then mark one contact or every
 * contact in the current list as primary through SetPrimaryContact, optionally relinking
 * sub-entity records. Their state is shared through _app, _mgr, _cfgItem, _mainButtons and hasLic,
 * so OnAfterLogon must run before any handler fires.
 */
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Entities;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.Shared.Licensing;
using Act.UI;
using Act.UI.Core;
using Norreren.Util.LinkedContactUpdater.Config;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Act.Shared.Collections;
using SPT.Localization;
using System.Drawing;

namespace PrimaryContactTool.ActPlugin
{
    public partial class PrimaryContactToolPlugin : IPlugin
    {
        private const FieldDataType YesNoFieldType = (FieldDataType)0;
        private const FieldDataType CharacterFieldType = (FieldDataType)1;
        private const FieldDataType InitialCapsFieldType = (FieldDataType)2;
        private const FieldDataType LowercaseFieldType = (FieldDataType)3;
        private const FieldDataType UppercaseFieldType = (FieldDataType)4;
        private const FieldDataType PhoneFieldType = (FieldDataType)5;
        private const FieldDataType UrlFieldType = (FieldDataType)6;
        private const FieldDataType NumberFieldType = (FieldDataType)7;
        private const FieldDataType CurrencyFieldType = (FieldDataType)8;
        private const FieldDataType DecimalFieldType = (FieldDataType)9;
        private const FieldDataType DateFieldType = (FieldDataType)10;
        private const FieldDataType DateTimeFieldType = (FieldDataType)11;
        private const FieldDataType TimeFieldType = (FieldDataType)12;
        private const FieldDataType AnnualEventFieldType = (FieldDataType)13;
        private const FieldDataType EmailFieldType = (FieldDataType)16;
        private const FieldDataType AddressFieldType = (FieldDataType)17;

        /// <summary>
        /// FindOrCreateCompany combines these into a single criterion that requires the company
        /// name field to equal the given name exactly.
        /// </summary>
        private const LogicalOperator CompanyLookupLogic = LogicalOperator.And;
        private const OperatorEnum CompanyLookupOperator = OperatorEnum.EqualTo;

        private ActApplication _app;
        /// <summary>
        /// Filled by LoadFavField at the end of logon; ShowPrimaryContacts_Command lists the
        /// contacts for which this field equals true.
        /// </summary>
        private MutableEntityFieldDescriptor _fav;
        private CommandBarButton _contactButton;
        private CommandBar _cmdBar;
        private string _buttonKey;
        private ConfigManager _mgr;
        private ConfigItem _cfgItem;
        /// <summary>
        /// Child buttons that follow the current view; buttons registered with isAlwaysVisible set
        /// to true are kept out of this list and so are never hidden.
        /// </summary>
        private List<CommandBarButton> _mainButtons;
        /// <summary>
        /// Set once per logon; it enables custom tables in the settings dialog and gates the relink
        /// prompt in both set-primary handlers.
        /// </summary>
        private bool hasLic = false;

        #region IPlugin Members

        private void OnAfterLogon(object o, EventArgs v)
        {
            try
            {
                this.hasLic = IsCTLicenseActivated();

                this.RemoveObsoleteCommand();

                _mainButtons = new List<CommandBarButton>();

                // Removing each handler before adding it keeps a repeated logon from subscribing
                // it twice, because delegate removal matches on target and method.
                _app.ViewLoaded -= new ViewEventHandler(AddToolbarButton);
                _app.ViewLoaded += new ViewEventHandler(AddToolbarButton);
                _app.ViewLoaded -= new ViewEventHandler(_app_ViewLoaded);
                _app.ViewLoaded += new ViewEventHandler(_app_ViewLoaded);

                _mgr = new ConfigManager(_app.ActFramework.SupplementalFileManager.Workgroup.GetTypePath(SupplementalType.CompanionFile, true));

                // A missing configuration falls back to a default ConfigItem, so later code can
                // read _cfgItem.ToolbarCaption without a null check.
                this._cfgItem = _mgr.LoadConfig();
                if (this._cfgItem == null)
                    this._cfgItem = new ConfigItem();

                // Only the manager and administrator roles get the Settings entry, and it is
                // registered as always visible so view changes never hide it.
                Guid currentRoleID = this._app.ActFramework.CurrentUser.Role.RoleID;
                if (currentRoleID == this._app.ActFramework.Roles.Role_Manager.RoleID || currentRoleID == this._app.ActFramework.Roles.Role_Administrator.RoleID)
                {
                    this.RegisterChildButton(GetSettingsCaption(), GetSettingsTooltip(), GetSettingsIcon(), false, new CommandHandler(this.Settings), 0, true);
                }

                // Position 3 places the lookup entry at that index in the parent menu; the other
                // entries use 0, which appends them.
                this.RegisterChildButton(GetLookupCaption(), GetLookupTooltip(), GetSettingsIcon(), false, new CommandHandler(this.ShowPrimaryContacts_Command), 3, false);
                this.RegisterChildButton(GetSetPrimaryCaption(), GetSetPrimaryTooltip(), null, false, new CommandHandler(this.UpdateContacts_Command), 0, false);
                this.RegisterChildButton(GetResourceString(2116), SPT.Localization.Strings.FindDuplicatePrimaryContacts, GetFindDuplicatesIcon(), false, new CommandHandler(this.ProcessDupes_Command), 0, false);

                // Runs last, after the buttons exist; if it throws, the error is shown in the
                // message box but the buttons stay registered.
                this.LoadFavField();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ProcessDupes_Command(string obj)
        {
            // Blocks until the duplicates dialog closes; the using block disposes it on every
            // path.
            using (var f = new FindDupesForms())
            {
                f.ShowDialog();
                f.Dispose();
            }
        }

        private void RemoveObsoleteCommand()
        {
            this.UnregisterCommand(GetResourceString(2248));
        }

        private void _app_ViewLoaded(object sender, ViewEventArgs e)
        {

            try
            {
                // The view is identified by its runtime type name, so only these two contact views
                // match; any other view hides every button in _mainButtons.
                var viewName = e.View.GetType().FullName;

                // Show buttons only on nav view and detail views
                if (viewName == "Act.UI.Contacts.NavigationView" || viewName == "Act.UI.Contacts.DetailView")
                {
                    foreach (var b in _mainButtons)
                    {
                        b.IsVisible = true;
                    }
                }
                else
                {
                    foreach (var b in _mainButtons)
                    {
                        b.IsVisible = false;
                    }
                }
            }
            catch
            {
            }
        }

        private void AddToolbarButton(object sender, ViewEventArgs e)
        {
            // The contact navigation view is skipped and the handler stays subscribed, so the
            // button is added at the first other view that loads.
            if (e.View.GetType().FullName == "Act.UI.Contacts.NavigationView")
                return;

            _buttonKey = "PrimaryContactTool_Menu_";

            this._contactButton = new CommandBarButton(_cfgItem.ToolbarCaption, "", null, _buttonKey, string.Empty);
            this._contactButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.Image;
            this._contactButton.Icon = GetToolbarIcon();
            this._contactButton.Click += new CommandBarControl.ItemClicked(this._contactButton_Click);

            // The view's first command bar only supplies a name; the button goes onto the explorer
            // bar with that name.
            CommandBar viewBar = (CommandBar)((IView)e.View).GetCommandBarCollection()[0];
            this._cmdBar = this._app.Explorer.CommandBarCollection[viewBar.Name];

            // An earlier button with the same key is removed first so the bar holds one such
            // button.
            if (this._cmdBar.ControlCollection.Contains(_buttonKey))
            {
                this._cmdBar.ControlCollection.Remove(this._cmdBar.ControlCollection[_buttonKey]);
            }

            this._cmdBar.ControlCollection.Add(this._contactButton);

            // Switching the bar off and on again leaves it visible after the control change.
            this._cmdBar.IsVisible = false;
            this._cmdBar.IsVisible = true;

            // Unsubscribing here means the button is added once per logon; OnAfterLogon subscribes
            // the handler again at the next logon.
            _app.ViewLoaded -= new ViewEventHandler(AddToolbarButton);
        }

        #endregion

        /// <summary>
        /// After the dialog returns OK the configuration is read again through _mgr, and the
        /// toolbar caption follows the stored value if the toolbar button exists.
        /// </summary>
        private void Settings(string obj)
        {
            using (var settingsDialog = new Norreren.Util.LinkedContactUpdater.SettingsForm() { EnableCustomTables = hasLic })
            {
                if (settingsDialog.ShowDialog() == DialogResult.OK)
                {
                    _cfgItem = _mgr.LoadConfig();
                    if (_contactButton != null)
                        _contactButton.Text = _cfgItem.ToolbarCaption;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Registers a command and a matching sub-item under the parent menu derived from the
        /// alias; _mainButtons must already exist, since any exception here is swallowed and leaves
        /// the entry unregistered without a message.
        /// </summary>
        private void RegisterChildButton(String alias, String text, System.Drawing.Icon icon, Boolean hasSep, CommandHandler handler, Int32 menuPosition = 0, Boolean isAlwaysVisible = false)
        {
            try
            {
                // Re-registering an alias first revokes its command and removes its old sub-item,
                // so repeated logons do not stack entries.
                if (this.ButtonExists(alias))
                {
                    this.UnregisterCommand(alias);
                }

                CommandBarControl parentMenu = this._app.Explorer.CommandBarCollection["WCM_MENU"].ControlCollection[GetParentMenuKey(alias)];

                CommandBarButton childButton = new CommandBarButton(text, text, null, alias, null, null);
                childButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.Image;
                if (icon != null)
                    childButton.Icon = icon;
                childButton.HasSeparator = hasSep;

                this._app.RegisterCommand(alias, new CommandHandler(handler), Act.UI.RegisterType.AllViews);

                if (menuPosition == 0)
                {
                    parentMenu.AddSubItem(childButton);
                }
                else
                {
                    parentMenu.AddSubItem(childButton, menuPosition);
                }

                if (!isAlwaysVisible)
                {
                    _mainButtons.Add(childButton);
                }
            }
            catch
            {
            }

        }

        private Boolean ButtonExists(String alias)
        {
            // Looks the alias up directly in the control collection of the bar keyed WCM_MENU.
            return this._app.Explorer.CommandBarCollection["WCM_MENU"].ControlCollection[alias] != null;
        }

        /// <summary>
        /// Returns the text before the last "Menubar" in the name, for example "AbcMenubarX" gives
        /// "Abc"; a name without "Menubar" makes LastIndexOf return -1 and Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private String GetParentMenuKey(String name)
        {
            return name.Substring(0, name.LastIndexOf("Menubar"));
        }

        /// <summary>
        /// Revokes the command even when no menu control exists, then removes the sub-item from its
        /// parent only if the control is found.
        /// </summary>
        private void UnregisterCommand(String alias)
        {
            this._app.RevokeCommand(alias);
            CommandBarControl control = this._app.Explorer.CommandBarCollection["WCM_MENU"].ControlCollection[alias];
            if (control != null)
                this._app.Explorer.CommandBarCollection["WCM_MENU"].ControlCollection[GetParentMenuKey(alias)].RemoveSubItem(control);
        }

        #endregion

        private void UpdateContacts_Command(string o)
        {
            try
            {
                ContactList contacts = _app.ApplicationState.CurrentContactList;

                if (contacts == null || contacts.Count == 0)
                {
                    MessageBox.Show(GetNoContactsMessage(), GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // The confirmation shows the list size; any answer other than Yes ends the command
                // before a contact is changed.
                if (MessageBox.Show(string.Format(GetConfirmMessageFormat(), contacts.Count), GetMessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                bool relinkToPrimary = false;
                // The relink prompt is shown only with a license and when fewer tables are
                // excluded than there are sub-entity tables, so at least one table is relinked.
                if (this.hasLic)
                {
                    CustomEntityDescriptor[] subEntities = _app.ActFramework.CustomEntities.GetCustomSubEntities();
                    int totalTables = subEntities == null ? 0 : subEntities.Length;

                    _cfgItem = _mgr.LoadConfig();
                    // With null-conditional access a missing config or exclusion list turns the
                    // comparison false, so no prompt is shown; for example with 5 sub-entity
                    // tables, 2 exclusions prompt while 5 do not.
                    if (_cfgItem?.TablesToExlcude?.Count < totalTables)
                        if (MessageBox.Show(GetExcludedTablesPrompt(), GetMessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            relinkToPrimary = true;
                }

                // Contacts are processed one by one; if SetPrimaryContact throws partway, earlier
                // contacts stay changed and only the error message is shown.
                foreach (Contact c in contacts)
                {
                    this.SetPrimaryContact(c.ID, relinkToPrimary);
                }

                MessageBox.Show(GetCompletedMessage(), GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void _contactButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The keystrokes from the string table are sent and processed before the current
                // contact is read.
                SendKeys.SendWait(GetResourceString(2616));

                // A null current contact makes the ID access throw, which the catch block reports
                // in an error box.
                Contact contact = _app.ApplicationState.CurrentContact;
                bool relinkToPrimary = false;

                if (this.hasLic)
                {
                    CustomEntityDescriptor[] subEntities = _app.ActFramework.CustomEntities.GetCustomSubEntities();
                    int totalTables = subEntities == null ? 0 : subEntities.Length;

                    _cfgItem = _mgr.LoadConfig();
                    if (_cfgItem?.TablesToExlcude?.Count < totalTables)
                        if (MessageBox.Show(GetConfirmSetPrimaryPrompt(), GetMessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            relinkToPrimary = true;
                }

                this.SetPrimaryContact(contact.ID, relinkToPrimary);

                // The format string receives the contact as {0} and its company as {1}; the view
                // is refreshed afterwards so the change shows.
                MessageBox.Show(string.Format(GetPrimaryContactSetFormat(), contact, contact.Company), GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                _app.RefreshView(_app.CurrentViewName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GetMessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private string GetFieldValueString(MutableEntityFieldDescriptor field, Entity entity)
        {
            // Null values become an empty string rather than null.
            object value = field.GetValue(entity);
            if (value != null)
                return value.ToString();
            return "";
        }

        /// <summary>
        /// Returns the first company field whose display name matches regardless of case, or null
        /// when none matches.
        /// </summary>
        private MutableEntityFieldDescriptor FindCompanyField(string name)
        {
            CompanyFieldDescriptor[] fields = _app.ActFramework.Companies.GetCompanyFieldDescriptors();
            foreach (CompanyFieldDescriptor field in fields)
            {
                if (field.DisplayName.ToLower() == name.ToLower())
                    return field;
            }
            return null;
        }

        /// <summary>
        /// Same case-insensitive first-match search as FindCompanyField, over contact fields.
        /// </summary>
        private ContactFieldDescriptor FindContactField(string name)
        {
            ContactFieldDescriptor[] fields = _app.ActFramework.Contacts.GetContactFieldDescriptors();
            foreach (ContactFieldDescriptor field in fields)
            {
                if (field.DisplayName.ToLower() == name.ToLower())
                    return field;
            }
            return null;
        }

        private Company FindOrCreateCompany(string companyName)
        {
            Company company = null;
            List<Criteria> criteria = new List<Criteria>();
            // The field to match is looked up by a display name taken from the string table.
            CriteriaColumn column = _app.ActFramework.Lookups.GetCriteriaColumn((CompanyFieldDescriptor)_app.ActFramework.Companies.GetCompanyFieldDescriptor(GetResourceString(2652), true));
            criteria.Add(new Criteria(CompanyLookupLogic, 0, 0, column, CompanyLookupOperator, companyName));

            // When several companies match, the first in the unsorted result is used; with no
            // match a company is created with that name and saved by Update.
            CompanyList companies = _app.ActFramework.Lookups.LookupCompaniesReplace(criteria.ToArray()).GetCompanies(new SortCriteria[0]);
            if (companies != null && companies.Count > 0)
            {
                company = companies[0];
            }
            else
            {
                company = _app.ActFramework.Companies.CreateCompany();
                company.Name = companyName;
                company.Update();
            }
            return company;
        }

        private void ShowPrimaryContacts_Command(string o)
        {
            // Filters every contact on _fav equal to true, with no sort order.
            ContactList primaryContactList = _app.ActFramework.Contacts.GetContacts(new SortCriteria[0], new IFilterCriteria[] { new ComparisonFilterCriteria(_fav, ComparisonFilterCriteria.Operation.Equal, true) });

            if (primaryContactList == null || primaryContactList.Count == 0)
            {
                // An empty result ends the command with a warning whose title is empty, leaving
                // the current lookup unchanged.
                MessageBox.Show(GetNoContactsFoundMessage(), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The primary contacts become the current lookup, then the list view is opened to show
            // them.
            _app.UILookupManager.LookupContacts(primaryContactList);
            _app.UIContactManager.ShowListView();
        }

        /// <summary>
        /// Unregisters the same four aliases that OnAfterLogon registers; the settings alias is
        /// included even when the user's role did not get that button.
        /// </summary>
        private void OnBeforeLogoff(object o, EventArgs v)
        {
            this.UnregisterCommand(GetSettingsCaption());
            this.UnregisterCommand(GetLookupCaption());
            this.UnregisterCommand(GetSetPrimaryCaption());
            this.UnregisterCommand(GetResourceString(2116));
        }

        /// <summary>
        /// Every caption, tooltip, icon and message below is read through one of these thin static
        /// wrappers.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return StringTable.Get(id);
        }

        private static string GetSettingsCaption()
        {
            return PluginResources.SettingsCaption();
        }

        private static string GetSettingsTooltip()
        {
            return Messages.SettingsTooltip();
        }

        private static Icon GetSettingsIcon()
        {
            return PluginResources.SettingsIcon();
        }

        private static string GetLookupCaption()
        {
            return PluginResources.LookupCaption();
        }

        private static string GetLookupTooltip()
        {
            return Messages.LookupTooltip();
        }

        private static string GetSetPrimaryCaption()
        {
            return PluginResources.SetPrimaryCaption();
        }

        private static string GetSetPrimaryTooltip()
        {
            return Messages.SetPrimaryTooltip();
        }

        private static Icon GetFindDuplicatesIcon()
        {
            return PluginResources.FindDuplicatesIcon();
        }

        private static Icon GetToolbarIcon()
        {
            return PluginResources.ToolbarIcon();
        }

        private static string GetMessageBoxTitle()
        {
            return Messages.MessageBoxTitle();
        }

        private static string GetNoContactsMessage()
        {
            return Messages.NoContactsMessage();
        }

        private static string GetConfirmMessageFormat()
        {
            return Messages.ConfirmMessageFormat();
        }

        private static string GetExcludedTablesPrompt()
        {
            return Messages.ExcludedTablesPrompt();
        }

        private static string GetCompletedMessage()
        {
            return Messages.CompletionMessage();
        }

        private static string GetConfirmSetPrimaryPrompt()
        {
            return Messages.ConfirmSetPrimaryPrompt();
        }

        private static string GetPrimaryContactSetFormat()
        {
            return Messages.PrimaryContactSetFormat();
        }

        private static string GetNoCompanyMessage()
        {
            return Messages.NoCompanyMessageFormat();
        }

        private static string GetNoContactsFoundMessage()
        {
            return Messages.NoPrimaryContactsWarning();
        }
    }
}
