/*
 * Adds primary-contact handling to the Act! desktop client: a contact can be flagged as the
 * primary contact of its company, and that contact's linked field values are pushed to the company
 * and then to every contact of the company. OnLoad only hooks logon and logoff. AfterFormLoaded
 * then reads the license tier and the add-in configuration, registers the menu commands and
 * subscribes to view changes, which add a toolbar button and show or hide the commands. Both the
 * toolbar button and the bulk menu command end in SetPrimaryContact. BeforeLogoff removes the same
 * commands again, so every logon starts from a clean menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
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
using Act.Shared.Collections;
using Act.Shared.Licensing;
using Act.UI;
using Act.UI.Core;
using Norreren.Util.LinkedContactUpdater;
using Norreren.Util.LinkedContactUpdater.Config;
using SPT.Localization;

namespace PrimaryContactTool.ActPlugin
{
    /// <summary>
    /// Primary Contact Tool - Plugin
    /// </summary>
    public partial class PrimaryContactToolPlugin : IPlugin
    {
        #region "Private Member(s)"
        
        /// <summary>
        /// Host application, set once in OnLoad and used by every handler afterwards.
        /// </summary>
        private ActApplication m_actApp;
        /// <summary>
        /// Descriptor of the yes/no contact field that marks a primary contact. It is filled by
        /// LoadFavField at logon and must be set before SetPrimaryContact or LookupPrimaryContacts
        /// runs.
        /// </summary>
        private MutableEntityFieldDescriptor m_FavField = null;
        /// <summary>
        /// Toolbar button built by OnViewChanged. ShowSettingsForm renames it when the caption
        /// setting changes.
        /// </summary>
        private CommandBarButton m_contactButton;
        private CommandBar m_commandBar;
        /// <summary>
        /// Control key of the toolbar button, used to find and replace an earlier copy of the
        /// button on the command bar.
        /// </summary>
        private string buttonKey;
        /// <summary>
        /// Reads the add-in configuration from the workgroup Addins folder. It is created anew at
        /// each logon.
        /// </summary>
        private ConfigManager _cm;
        /// <summary>
        /// Cached configuration. It is reloaded before each exclusion check and after the settings
        /// dialog is confirmed.
        /// </summary>
        private ConfigItem _configitem;
        /// <summary>
        /// Menu buttons registered without alwaysVisible. UpdateButtonVisibility shows or hides all
        /// of them depending on the loaded view.
        /// </summary>
        private List<CommandBarButton> m_ControlButtons;
        /// <summary>
        /// Cached at logon. It gates the custom-table prompts and enables the custom-table part of
        /// the settings dialog.
        /// </summary>
        private bool lctLicenseActivated;

        #endregion

        #region "Public Methods"

        /// <summary>
        /// This event fires when the Act! UI is loaded and allows the plugin code to set up the cmd bars among other items.
        /// </summary>
        /// <param name="actApp"></param>
        public void OnLoad(ActApplication actApp)
        {
            // Only the events are wired here, because menus and framework data are only usable
            // after a logon.
            this.m_actApp = actApp;

            //set up an event to tell us after form loaded to set up our menus
            m_actApp.AfterLogon += new EventHandler(AfterFormLoaded);

            //unregister our commands when u logoff to avoid null reference exceptions
            m_actApp.BeforeLogoff += new EventHandler(BeforeLogoff);
        }

        /// <summary>
        /// Mirrors the four RegisterCommand calls in AfterFormLoaded. For a user who never got the
        /// settings command, RemoveCommand finds no control and skips the menu removal.
        /// </summary>
        void BeforeLogoff(object sender, EventArgs e)
        {
            RemoveCommand(PluginResources.SettingsCaption());
            RemoveCommand(PluginResources.LookupCaption());
            RemoveCommand(PluginResources.SetPrimaryCaption());
            RemoveCommand(StringTable.Get(2116));
        }


        /// <summary>
        /// Runs on every logon, so it first detaches its view handlers before attaching them again.
        /// Removing a handler that is not attached does nothing, so each handler stays attached
        /// exactly once.
        /// </summary>
        void AfterFormLoaded(object sender, EventArgs e)
        {
            try
            {
                // Read once per session; the prompts in SetPrimaryContacts and ContactButton_Click
                // rely on this cached value.
                lctLicenseActivated = IsCTLicenseActivated();
                RemoveLegacyCommand();

                // Recreated per logon so buttons from an earlier session are not toggled.
                m_ControlButtons = new List<CommandBarButton>();

                //build menus once the form has loaded
                m_actApp.ViewLoaded -= new ViewEventHandler(OnViewChanged);
                // OnViewChanged detaches itself after building the toolbar button, and is attached
                // again here at the next logon.
                m_actApp.ViewLoaded += new ViewEventHandler(OnViewChanged);
                m_actApp.ViewLoaded -= new ViewEventHandler(UpdateButtonVisibility);
                m_actApp.ViewLoaded += new ViewEventHandler(UpdateButtonVisibility);

                // The second argument of GetTypePath is passed as true; the same path is built
                // again in SetPrimaryContact.
                _cm = new ConfigManager(m_actApp.ActFramework.SupplementalFileManager.Workgroup.GetTypePath(SupplementalType.Addins, true));
                _configitem = _cm.LoadConfig();

                //start with a default configuration when none has been saved yet
                if (_configitem == null)
                    _configitem = new ConfigItem();

                //only administrators and managers may change the settings
                if ((m_actApp.ActFramework.CurrentUser.Role.RoleID == m_actApp.ActFramework.Roles.Role_Administrator.RoleID
                    || m_actApp.ActFramework.CurrentUser.Role.RoleID == m_actApp.ActFramework.Roles.Role_Manager.RoleID))
                {
                    // Registered with alwaysVisible true, so this command stays out of
                    // m_ControlButtons and is never hidden by the view.
                    RegisterCommand(PluginResources.SettingsCaption(),
                        Messages.SettingsTooltip(),
                        PluginResources.SettingsIcon(),
                        false, new CommandHandler(ShowSettingsForm), 0, true);
                }

                // Position 3 places this item at that index in its parent menu; the other commands
                // use the default 0 and are appended.
                RegisterCommand(PluginResources.LookupCaption(),
                    Messages.LookupTooltip(),
                    PluginResources.SettingsIcon(),
                    false, new CommandHandler(LookupPrimaryContacts), 3);

                RegisterCommand(PluginResources.SetPrimaryCaption(),
                    Messages.SetPrimaryTooltip(),
                    null,
                    false, new CommandHandler(SetPrimaryContacts));

                RegisterCommand(StringTable.Get(2116),
                    SPT.Localization.Strings.FindDuplicatePrimaryContacts,
                    PluginResources.FindDuplicatesIcon(),
                    false, new CommandHandler(DeDupes));

                // Must run before any command handler uses m_FavField. Any exception in this
                // method, including one here, is shown to the user and ends the setup early.
                LoadFavField();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Opens the duplicate finder modally and disposes it when the dialog closes.
        /// </summary>
        private void DeDupes(string o)
        {
            using (FindDupesForms fdf = new FindDupesForms())
            {
                fdf.ShowDialog();
            }
        }

        /// <summary>
        /// Determines if CT license activated
        /// </summary>
        /// <returns></returns>
        public bool IsCTLicenseActivated()
        {
            // The license is treated as active only when the tier is Premier and the serial is
            // premium plus. Any exception while reading the license counts as not active.
            try
            {
                LicenseManager lm = new LicenseManager();
                if (lm.ProductTier == ProductTier.Premier &&
                    lm.IsSerialPremiumPlus)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        private void RemoveLegacyCommand()
        {
            // Removes a menu item kept under an older caption so it does not stand beside the
            // current commands.
            RemoveCommand(StringTable.Get(2248));
        }

        /// <summary>
        /// Every button in m_ControlButtons is shown when the loaded view's type matches one of the
        /// two configured type names, and hidden for any other view. Exceptions are swallowed so
        /// that view loading continues.
        /// </summary>
        private void UpdateButtonVisibility(object o, ViewEventArgs v)
        {
            try
            {
                string viewType = v.View.GetType().FullName;
                if (viewType == StringTable.Get(2352)
                    || viewType == StringTable.Get(2430))
                {
                    foreach (CommandBarButton cbb in m_ControlButtons)
                    {
                        cbb.IsVisible = true;
                    }
                }
                else
                {
                    foreach (CommandBarButton cbb in m_ControlButtons)
                    {
                        cbb.IsVisible = false;
                    }

                }
            }
            catch 
            { }
        }

        /// <summary>
        /// Adds the configurable toolbar button to the command bar of the contact detail view.
        /// </summary>
        private void OnViewChanged(object o, ViewEventArgs v)
        {
            //the toolbar button only belongs to the contact detail view
            if (v.View.GetType().FullName != StringTable.Get(2352))
                return;

            // A fixed key lets the Contains check below detect a button left by an earlier logon.
            buttonKey = StringTable.Get(2504);

            //build our toolbar button
            m_contactButton = new CommandBarButton(_configitem.ToolbarCaption, "", null, buttonKey, string.Empty);
            m_contactButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText;
            m_contactButton.Icon = PluginResources.ToolbarIcon();
            m_contactButton.Click += new CommandBarControl.ItemClicked(ContactButton_Click);

            // The view's first command bar only supplies the name. The explorer's own command bar
            // with that name is the one that gets modified.
            CommandBar cb = (CommandBar)((object[])(v.View.GetCommandBarCollection()))[0];
            m_commandBar = m_actApp.Explorer.CommandBarCollection[cb.Name];

            //check if control exists in command bar collection before removing
            if (m_commandBar.ControlCollection.Contains(buttonKey))
                m_commandBar.ControlCollection.Remove(m_commandBar.ControlCollection[buttonKey]);

            // The button is added after any earlier copy was removed, so the bar holds one button
            // with this key.
            m_commandBar.ControlCollection.Add(m_contactButton);

            //refresh the toolbar and make it visible
            m_commandBar.IsVisible = false;
            // Toggling visibility off and on redraws the bar with the new button.
            m_commandBar.IsVisible = true;

            //the button only needs to be built once
            m_actApp.ViewLoaded -= new ViewEventHandler(OnViewChanged);
        }

        /// <summary>
        /// Caches the descriptor so that the flag is not looked up again per contact.
        /// </summary>
        private void LoadFavField()
        {
            m_FavField = GetFavField();
        }

        /// <summary>
        /// Gets the fav field.
        /// </summary>
        /// <returns></returns>
        public static MutableEntityFieldDescriptor GetFavField()
        {
            // Uses the static ActApplication.Instance rather than m_actApp, so it can be called
            // without a plugin instance.
            return Act.UI.ActApplication.Instance.ActFramework.Contacts.GetMutableEntityFieldDescriptor("CMFAVRECORD", true);
        }

        /// <summary>
        /// Makes every contact of the current contact list the primary contact of its company.
        /// </summary>
        /// <param name="o">The o.</param>
        private void SetPrimaryContacts(string o)
        {
            // Bulk version of ContactButton_Click. It asks once, then runs SetPrimaryContact for
            // each contact in the current list in list order.
            try
            {
                ContactList cl = (ContactList)m_actApp.ApplicationState.CurrentContactList;

                // A missing or empty list only shows a warning and changes nothing.
                if ((cl == null) || (cl.Count == 0))
                {
                    MessageBox.Show(Messages.NoContactsMessage(), Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The confirmation text is formatted with the contact count.
                if (MessageBox.Show(string.Format(Messages.ConfirmMessageFormat(), cl.Count), Messages.MessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                bool enforceExclusions = false;

                //Check custom entities that are not excluded in the settings
                if (lctLicenseActivated)
                {
                    CustomEntityDescriptor[] subEntities = m_actApp.ActFramework.CustomEntities.GetCustomSubEntities();
                    int numberOfTablesSetup = subEntities == null ? 0 : subEntities.Length;
                    // The configuration is reloaded so that exclusions saved in the settings
                    // dialog take effect.
                    _configitem = _cm.LoadConfig();
                    // The prompt appears only when fewer tables are excluded than exist. Example:
                    // with 5 custom sub-entities and 2 excluded, 2 < 5 asks the question; with all
                    // 5 excluded there is no prompt. If the configuration or its list is null, the
                    // lifted comparison is false and there is no prompt either.
                    if (_configitem?.TablesToExlcude?.Count < numberOfTablesSetup
                        && MessageBox.Show(Messages.ExcludedTablesPrompt(), Messages.MessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        enforceExclusions = true;
                    }
                }

                // One exception stops the remaining contacts. The contacts before it keep their
                // changes, and the error is shown by the catch below.
                foreach (Contact ct in cl)
                {
                    SetPrimaryContact(ct.ID, enforceExclusions);
                }

                // Shown only when every contact was processed without an exception.
                MessageBox.Show(Messages.CompletionMessage(), Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ContactButton_Click(object o, EventArgs v)
        {
            try
            {
                // The keys are sent first so the current contact is saved before it is reread.
                SendKeys.SendWait(StringTable.Get(2616));

                // Read after the keys were sent, so the contact reflects what was just saved.
                Contact contact = m_actApp.ApplicationState.CurrentContact;
                bool enforceExclusions = false;

                //Check custom entities that are not excluded in the settings
                if (lctLicenseActivated)
                {
                    CustomEntityDescriptor[] subEntities = m_actApp.ActFramework.CustomEntities.GetCustomSubEntities();
                    int numberOfTablesSetup = subEntities == null ? 0 : subEntities.Length;
                    _configitem = _cm.LoadConfig();
                    // Same exclusion rule as in SetPrimaryContacts, but with a single-contact
                    // prompt text.
                    if (_configitem?.TablesToExlcude?.Count < numberOfTablesSetup
                        && MessageBox.Show(Messages.ConfirmSetPrimaryPrompt(), Messages.MessageBoxTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        enforceExclusions = true;
                    }
                }

                SetPrimaryContact(contact.ID, enforceExclusions);

                // The message is formatted with the contact and its company name.
                MessageBox.Show(string.Format(Messages.PrimaryContactSetFormat(), contact, contact.Company), Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Refreshes the current view so the changed flag and linked fields are shown.
                m_actApp.RefreshView(m_actApp.CurrentViewName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Messages.MessageBoxTitle(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the contact as primary contact of its company, clears the flag on the other contacts of the company
        /// and copies the linked fields from the primary contact to the company and from there to all its contacts.
        /// </summary>
        /// <param name="contactId">The id of the new primary contact.</param>
        /// <param name="enforceExclusions">Whether custom table records are relinked to the primary contact.</param>
        private void SetPrimaryContact(Guid contactId, bool enforceExclusions)
        {
            // Steps run in a fixed order. First the new primary is flagged and linked to a
            // company. Next, for every contact of that company, custom records are relinked and
            // the flag is cleared. Then the contact's linked fields go to the company, and finally
            // the company values go back to every contact.
            Company company = null;
            Contact primaryContact = m_actApp.ActFramework.Contacts.GetContactsByID(new SortCriteria[0], new Guid[] { contactId })[0];
            // Captured up front so the other contacts can receive the primary contact's record
            // manager.
            Guid primaryRecordManagerID = primaryContact.RecordManagerID;
            CustomEntityDescriptor[] subEntities = m_actApp.ActFramework.CustomEntities.GetCustomSubEntities();

            // set primary
            m_FavField.SetValue(primaryContact, true);
            // Saved immediately so the flag is stored even if a later step throws.
            primaryContact.Update();

            if (primaryContact.CompanyID != Guid.Empty)
            {
                company = m_actApp.ActFramework.Companies.GetCompaniesByID(new SortCriteria[0], new Guid[] { primaryContact.CompanyID })[0];
            }
            else
            {
                // A contact with neither a company link nor a company name cannot be handled, and
                // the exception ends the whole operation for this contact.
                if (string.IsNullOrEmpty(primaryContact.Company))
                    throw new Exception(string.Format(Messages.NoCompanyMessageFormat(), primaryContact));

                // link the contact to the company of the same name
                company = GetOrCreateCompany(primaryContact.Company);
                // After this link, company.GetContacts below includes the primary contact.
                primaryContact.SetCompanyLink(company);
                primaryContact.Update();
            }

            // Loaded separately from _configitem. A missing file falls back to a default
            // ConfigItem.
            ConfigItem config = new ConfigManager(m_actApp.ActFramework.SupplementalFileManager.Workgroup.GetTypePath(SupplementalType.Addins, true)).LoadConfig();
            if (config == null)
                config = new ConfigItem();

            // Contacts of the company, including the primary one.
            foreach (Contact ct in company.GetContacts(new SortCriteria[0]))
            {
                // relink the records of the custom tables that are not excluded
                if (subEntities != null)
                {
                    foreach (CustomEntityDescriptor ced in subEntities)
                    {
                        // Tables named in TablesToExlcude are skipped entirely, so their records
                        // keep their links.
                        if (config.TablesToExlcude.Contains(ced.Name))
                            continue;

                        CustomEntityList<CustomSubEntity> subEntityRecords = m_actApp.ActFramework.CustomEntities.GetSubEntityManager<CustomSubEntity>(ced).GetCustomSubEntities(ct, new SortCriteria[0]);

                        if (subEntityRecords != null)
                        {
                            foreach (CustomSubEntity se in subEntityRecords)
                            {
                                try
                                {
                                    // With enforceExclusions set, each record is reassigned to the
                                    // primary contact alone. Otherwise only the company link below
                                    // is replaced.
                                    if (enforceExclusions)
                                    {
                                        se.SetContacts(m_actApp.ActFramework.Contacts.GetContactAsContactList(primaryContact));
                                        se.Update();
                                    }

                                    // Every relinked record is tied to this one company. A record
                                    // that fails to update is skipped silently and the loop goes
                                    // on.
                                    se.SetCompanies(m_actApp.ActFramework.Companies.GetCompanyAsCompanyList(company));
                                    se.Update();
                                }
                                catch { }
                            }
                        }
                    }
                }

                // The flag is cleared on every other contact, so the company keeps one flagged
                // contact.
                if (ct.ID != primaryContact.ID)
                {
                    // clear primary
                    m_FavField.SetValue(ct, false);
                    ct.Update();

                    // hand over the record manager of the primary contact, only if the config file has this option enabled
                    if (config.CopyRecordManager)
                    {
                        User rm = m_actApp.ActFramework.Users.Users.FirstOrDefault(x => x.ID == primaryRecordManagerID);
                        if (rm != null)
                        {
                            try
                            {
                                // update record mgr on company
                                company.SetRecordManager(rm);
                                company.Update();
                            }
                            catch { }

                            try
                            {
                                // update record mgr on contact, it is necessary to update the company first
                                ct.SetRecordManager(rm);
                                ct.Update();
                            }
                            catch { }
                        }
                    }
                }
            }

            // get the fields
            CompanyContactMapItem[] linkedFields = (CompanyContactMapItem[])m_actApp.ActFramework.Contacts.GetLinkedCompanyContactFieldsMap();
            // The company-to-contact field map of the database, resolved once into descriptors and
            // reused by both copy passes.
            List<LinkedFieldObject> linkedFieldObjects = new List<LinkedFieldObject>();

            // build local list
            for (int i = 0; i < linkedFields.Length; i++)
            {
                var item = linkedFields[i];

                var obj = new LinkedFieldObject();
                obj.ContactFieldName = item.ContactFieldName;
                obj.CompanyFieldName = item.CompanyFieldName;
                // Both names are matched case-insensitively against field display names. A name
                // with no matching field gives null.
                obj.ContactFD = GetContactField(obj.ContactFieldName);
                obj.CompanyFD = GetCompanyField(obj.CompanyFieldName);
                linkedFieldObjects.Add(obj);
            }

            // copy the linked fields of the primary contact to the company
            for (int i = 0; i < linkedFieldObjects.Count; i++)
            {
                // Each mapped field is read from the primary contact as text and written to the
                // company. The company is saved after every field.
                FieldHistory fh = new FieldHistory();
                LinkedFieldObject lfo = linkedFieldObjects[i];

                // A null company value is recorded as an empty text.
                object originalValue = lfo.CompanyFD.GetValue(company);
                if (originalValue == null)
                    originalValue = "";

                fh.FieldName = lfo.CompanyFieldName;
                fh.NewValue = GetValue(lfo.ContactFD, primaryContact);
                fh.OriginalValue = originalValue.ToString();
                // Values travel as text, so SetFieldValue converts them back to the field type.
                // Example: a decimal 12.50 becomes "12.50" and then 12.50 again.
                SetFieldValue(fh.NewValue, lfo.CompanyFD, company);
                company.Update();
            }

            // copy the company values to all contacts of the company
            foreach (Contact ct in company.GetContacts(new SortCriteria[0]))
            {
                for (int i = 0; i < linkedFieldObjects.Count; i++)
                {
                    FieldHistory fh = new FieldHistory();
                    LinkedFieldObject lfo = linkedFieldObjects[i];

                    fh.FieldName = lfo.CompanyFieldName;
                    fh.NewValue = GetValue(lfo.CompanyFD, company);
                    SetFieldValue(fh.NewValue, lfo.ContactFD, ct);
                    ct.Update();
                }
            }
        }

        /// <summary>
        /// Writes a text value into a field, converted to the data type of the field.
        /// </summary>
        private void SetFieldValue(string value, MutableEntityFieldDescriptor descriptor, Entity entity)
        {
            // Read-only fields are left unchanged without an error.
            if (descriptor.IsReadOnly)
                return;

            // The value is trimmed before conversion. GetValue never returns null, so this call is
            // safe for its callers here.
            value = value.Trim();

            switch (descriptor.ACTFieldType)
            {
                case FieldDataType.YesNo:
                    // An empty value clears the field. A value that matches one of three
                    // configured texts (two of them compared in upper case) sets true. Any other
                    // text sets false.
                    if (string.IsNullOrEmpty(value))
                    {
                        descriptor.SetValue(entity, null);
                    }
                    else if (value.ToUpper().Equals(StringTable.Get(2624))
                        || value.ToUpper().Equals(StringTable.Get(2634))
                        || value.Equals(StringTable.Get(2646)))
                    {
                        descriptor.SetValue(entity, true);
                    }
                    else
                    {
                        descriptor.SetValue(entity, false);
                    }
                    break;

                // Text-like fields take the trimmed text as it is.
                case FieldDataType.Character:
                case FieldDataType.Email:
                case FieldDataType.Phone:
                case FieldDataType.URL:
                case FieldDataType.InitialCaps:
                case FieldDataType.Uppercase:
                case FieldDataType.Lowercase:
                case FieldDataType.Memo:
                    descriptor.SetValue(entity, value);
                    break;

                // An empty value clears the field. Text that is not an integer is ignored, so the
                // field keeps its old value. Example: "12" stores 12, while "12.5" makes
                // Convert.ToInt32 throw, the exception is swallowed and nothing is written.
                case FieldDataType.Number:
                    try
                    {
                        int? intValue = null;
                        if (!string.IsNullOrEmpty(value))
                            intValue = Convert.ToInt32(value);

                        descriptor.SetValue(entity, intValue);
                    }
                    catch { }
                    break;

                // No catch here, so a value that is not a decimal throws up to the caller and ends
                // the operation with an error message.
                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    decimal? decimalValue = null;
                    if (!string.IsNullOrEmpty(value))
                        decimalValue = Convert.ToDecimal(value);

                    descriptor.SetValue(entity, decimalValue);
                    break;

                // Empty clears the field. A value that is not a date throws to the caller, as in
                // the decimal case. Field types without a case are left unchanged.
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.Time:
                case FieldDataType.AnnualEvent:
                    DateTime? dateValue = null;
                    if (!string.IsNullOrEmpty(value))
                        dateValue = Convert.ToDateTime(value);

                    descriptor.SetValue(entity, dateValue);
                    break;
            }
        }

        /// <summary>
        /// Returns the value of a field as text, an empty text if it has none.
        /// </summary>
        private string GetValue(MutableEntityFieldDescriptor descriptor, Entity entity)
        {
            // A null value becomes an empty text, so callers can trim and compare without a null
            // check.
            object value = descriptor.GetValue(entity);
            if (value != null)
                return value.ToString();

            return "";
        }

        /// <summary>
        /// Loops through the available fields on the contact object and returns the correct one
        /// </summary>
        /// <param name="sname"></param>
        /// <returns></returns>
        private ContactFieldDescriptor GetContactField(string sname)
        {
            // The first field whose display name matches, ignoring case, is returned; null means
            // no match.
            ContactFieldDescriptor[] fields = m_actApp.ActFramework.Contacts.GetContactFieldDescriptors();
            for (int i = 0; i < fields.Length; i++)
            {
                ContactFieldDescriptor cfd = fields[i];
                if (cfd.DisplayName.ToLower() == sname.ToLower())
                    return cfd;
            }

            return null;
        }

        /// <summary>
        /// Loops through company fields and returns the one with the given display name
        /// </summary>
        /// <param name="sname"></param>
        /// <returns></returns>
        private MutableEntityFieldDescriptor GetCompanyField(string sname)
        {

            // Same matching rule as GetContactField, applied to company fields.
            CompanyFieldDescriptor[] fields = m_actApp.ActFramework.Companies.GetCompanyFieldDescriptors();
            for (int i = 0; i < fields.Length; i++)
            {
                CompanyFieldDescriptor cfd = fields[i];
                if (cfd.DisplayName.ToLower() == sname.ToLower())
                    return cfd;
            }
            return null;
        }

        /// <summary>
        /// Returns the company with the given name and creates it when none exists.
        /// </summary>
        private Company GetOrCreateCompany(string companyName)
        {
            // An existing company is reused so that contacts with the same company name share one
            // record.
            Company company = null;

            List<Criteria> criteria = new List<Criteria>();
            // The criterion compares one company field, looked up by a configured name, for
            // equality with companyName.
            CriteriaColumn column = m_actApp.ActFramework.Lookups.GetCriteriaColumn(m_actApp.ActFramework.Companies.GetCompanyFieldDescriptor(StringTable.Get(2652), true));
            criteria.Add(new Criteria(LogicalOperator.And, 0, 0, column, OperatorEnum.EqualTo, companyName));

            CompanyList companies = m_actApp.ActFramework.Lookups.LookupCompaniesReplace(criteria.ToArray()).GetCompanies(new SortCriteria[0]);

            // When several companies match, the first one returned is used.
            if (companies != null && companies.Count > 0)
            {
                company = companies[0];
            }
            else
            {
                // The new company is saved right away so it has an ID before contacts are linked
                // to it.
                company = m_actApp.ActFramework.Companies.CreateCompany();
                company.Name = companyName;
                company.Update();
            }

            return company;
        }

        /// <summary>
        /// Looks up all contacts that are marked as primary contact and shows them in the contact list.
        /// </summary>
        /// <param name="o">The o.</param>
        private void LookupPrimaryContacts(string o)
        {
            // Filters every contact whose primary flag equals true. This relies on m_FavField
            // having been loaded at logon.
            ContactList cl = m_actApp.ActFramework.Contacts.GetContacts(new SortCriteria[0], new IFilterCriteria[] { new ComparisonFilterCriteria(m_FavField, ComparisonFilterCriteria.Operation.EqualTo, true) });

            if ((cl == null) || (cl.Count == 0))
            {
                // An empty result only warns and leaves the current lookup as it is.
                MessageBox.Show(Messages.NoPrimaryContactsWarning(), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Replaces the displayed lookup with the found contacts and switches to the list view.
            m_actApp.UILookupManager.LookupContacts(cl);
            m_actApp.UIContactManager.ShowListView();
        }
        
        /// <summary>
        /// Adds a menu item under the parent menu derived from commandName and binds commandName to
        /// the handler. Any exception is swallowed, so a failed registration only leaves the item
        /// missing.
        /// </summary>
        private void RegisterCommand(
            string commandName,
            string toolbarText,
            System.Drawing.Icon toolStripIcon,
            bool showToolbarSeparator,
            CommandHandler commandHandler, int position = 0, bool alwaysVisible = false
            )
        {
            try
            {
                //remove a command of the same name that is still registered
                if (IsCommandRegistered(commandName))
                    RemoveCommand(commandName);

                // The caption holds its own menu path: everything before the last separator names
                // the parent menu on the configured command bar.
                CommandBarControl parentMenu = m_actApp.Explorer.CommandBarCollection[StringTable.Get(2688)].ControlCollection[GetParentMenuName(commandName)];

                // The command name doubles as the control key, which is how IsCommandRegistered
                // and RemoveCommand find the button later.
                CommandBarButton button = new CommandBarButton(toolbarText, toolbarText, null, commandName, null, null);
                button.DisplayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText;

                if (toolStripIcon != null)
                {
                    button.Icon = toolStripIcon;
                }

                button.HasSeparator = showToolbarSeparator;

                // Registered as always enabled; hiding is handled through IsVisible in
                // UpdateButtonVisibility instead.
                m_actApp.RegisterCommand(commandName, new CommandHandler(commandHandler.Invoke), RegisterType.AlwaysEnabled);

                // Position 0 means append at the end of the parent menu.
                if (position != 0)
                    parentMenu.AddSubItem(button, position);
                else
                    parentMenu.AddSubItem(button);

                //buttons that are not always visible are toggled by the current view
                if (!alwaysVisible)
                    m_ControlButtons.Add(button);
            }
            catch
            {
                //intentionally left blank
            }    
        }
        #endregion

        /// <summary>
        /// Checks the menu control collection by key, not the command registration.
        /// </summary>
        private bool IsCommandRegistered(string commandName)
        {
            return m_actApp.Explorer.CommandBarCollection[StringTable.Get(2688)].ControlCollection[commandName] != null;
        }

        /// <summary>
        /// Returns the text before the last separator. Example: if the separator first appears at
        /// index 10, the first 10 characters are returned. A name without the separator makes
        /// Substring throw.
        /// </summary>
        private string GetParentMenuName(string commandName)
        {
            return commandName.Substring(0, commandName.LastIndexOf(StringTable.Get(2722)));
        }

        /// <summary>
        /// The handler is revoked first, then the menu control is detached from its parent if it
        /// exists. A missing control skips the second step.
        /// </summary>
        private void RemoveCommand(string tool)
        {
            m_actApp.RevokeCommand(tool);

            CommandBarControl control = m_actApp.Explorer.CommandBarCollection[StringTable.Get(2688)].ControlCollection[tool];
            if (control != null)
                m_actApp.Explorer.CommandBarCollection[StringTable.Get(2688)].ControlCollection[GetParentMenuName(tool)].RemoveSubItem(control);
        }

        /// <summary>
        /// This method opens settings form.
        /// </summary>
        /// <param name="o">The o.</param>
        private void ShowSettingsForm(string o)
        {
            // The custom-table options are enabled only with the premium license read at logon.
            using (SettingsForm sf = new SettingsForm() { EnableCustomTables = lctLicenseActivated })
            {
                // Cancelling leaves the cached configuration and the toolbar caption unchanged.
                if (sf.ShowDialog() != DialogResult.OK)
                    return;

                // reload settings
                _configitem = _cm.LoadConfig();

                // update contact button
                if (m_contactButton != null)
                    m_contactButton.Text = _configitem.ToolbarCaption;

            }
        }

        /// <summary>
        /// Nothing is released here; the menu cleanup runs at each logoff in BeforeLogoff.
        /// </summary>
        public void OnUnLoad()
        {
        }
    }
}
