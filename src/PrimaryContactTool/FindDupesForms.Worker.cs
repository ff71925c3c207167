/*
 * Finds contacts that share an email address among those the plugin marks as primary, and lists
 * them. On load the form fetches the primary contacts, sizes the progress bar and starts a
 * BackgroundWorker. DoWork walks each primary contact and looks up every contact with the same
 * email. When a lookup returns more than one match, it adds all their IDs to _checkedContacts. On
 * success the completion handler opens those IDs as a contact list, and the form closes whatever
 * the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Act.Framework;
using Act.UI;
using Act.Framework.Entities;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;
using SPT.Localization;

namespace PrimaryContactTool
{
    public partial class FindDupesForms : Form
    {
        /// <summary>
        /// Host application whose framework runs every contact query and whose UI managers display
        /// the result.
        /// </summary>
        private ActApplication _actApplication;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Filled in Load before the worker starts and only read by DoWork afterwards.
        /// </summary>
        private ContactList _primaryContacts;
        /// <summary>
        /// IDs of every contact found sharing an email with another. DoWork uses it to skip primary
        /// contacts already collected, and ShowDupeReport uses its count to choose between a
        /// message and the list view.
        /// </summary>
        private HashSet<Guid> _checkedContacts;
        /// <summary>
        /// Serves as the progress bar Maximum and as the total shown in the status text.
        /// </summary>
        private int _contactCount;
        private bool _slowMode;
        private void FindDupesForms_Load(object sender, EventArgs e)
        {
            try
            {
                UpdateText();

                _labelStatus.Text = "";
                _progressBar.Value = 0;

                // The handlers and both flags must be set before RunWorkerAsync, since CancelAsync
                // and ReportProgress throw when the matching flag is off.
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
                _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.WorkerReportsProgress = true;

                _primaryContacts = GetPrimaryContacts();
                // With nothing to scan, the form warns and closes without ever starting the
                // worker.
                if (_primaryContacts == null || _primaryContacts.Count == 0)
                {
                    MessageBox.Show(Messages.NoPrimaryContactsWarning(), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Close();
                    return;
                }

                _contactCount = _primaryContacts.Count;
                _progressBar.Maximum = _contactCount;
                // Fewer than 50 contacts turns on the per-contact pause in
                // _backgroundWorker_DoWork.
                if (_contactCount < 50)
                {
                    _slowMode = true;
                }

                _backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Any failure during setup is shown and ends the form.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Close();
            }
        }

        private void UpdateText()
        {
            //Update labels on form
            _buttonCancel.Text = Messages.Cancel;
            _labelStatus.Text = "";
            Text = Strings.FindDuplicates;
        }

        void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage carries the running contact count from DoWork, not a percentage.
            // This works because Maximum is the contact count, so 7 of 120 sets the bar to 7.
            _progressBar.Value = e.ProgressPercentage;
            _labelStatus.Text = String.Format(Strings.PrimaryContactsProgress, e.ProgressPercentage, _contactCount);
        }

        void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Every branch closes the form; only a clean finish shows results.
            if (e.Error != null)
            {
                MessageBox.Show(Strings.AnErrorOccurred + "\r\n\r\n" + e.Error.Message);
                this.Close();
            }
            else if (e.Cancelled)
            {
                this.Close();
            }
            else
            {
                ShowDupeReport();
                this.Close();
            }
        }

        private void ShowDupeReport()
        {
            //display results
            this.Visible = false;
            _buttonCancel.Visible = false;
            Application.DoEvents();

            if (_checkedContacts.Count == 0)
            {
                MessageBox.Show(Strings.NoDuplicateEmailAddressesFoundAmongPrimaryContacts);
            }
            else
            {
                // Loads the collected IDs as one list and makes it the current lookup before
                // switching to the list view.
                ContactList cl = (ContactList)_actApplication.ActFramework.Contacts.GetContactsByID(new SortCriteria[] { }, _checkedContacts.ToArray());
                _actApplication.UILookupManager.LookupContacts(cl);
                _actApplication.UIContactManager.ShowListView();
            }
        }

        void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int i = 0;
            

            foreach (Contact primaryContact in _primaryContacts)
            {
                // Incremented before reporting, so the first report is 1 and the last equals
                // _contactCount, filling the bar.
                i++;
                _backgroundWorker.ReportProgress(i);

                // Adds 250 ms per contact on small sets; 40 contacts take about 10 extra seconds.
                if (_slowMode)
                    System.Threading.Thread.Sleep(250);

                // Setting e.Cancel makes RunWorkerCompleted see Cancelled instead of running the
                // report.
                if (_backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // A contact already collected through an earlier match needs no second lookup of
                // the same address.
                if(!_checkedContacts.Contains(primaryContact.ID))
                {
                    string email = primaryContact.ValidEmailAddress;
                    ContactList contactsByEmail = FindContactsByEmail(email);
                    // Null means the contact has no email, and a single match is not a duplicate.
                    // Every member of a larger group is recorded, including contacts that are not
                    // primary.
                    if (contactsByEmail != null && contactsByEmail.Count > 1)
                    {
                        foreach (Contact c in contactsByEmail)
                        {
                            // Cancellation is also checked inside a group, so a large group can be
                            // abandoned midway.
                            if (_backgroundWorker.CancellationPending == true)
                            {
                                e.Cancel = true;
                                return;
                            }
                            else
                            {
                                _checkedContacts.Add(c.ID);
                            }
                        }
                    }
                }
            }
        }

        private ContactList GetPrimaryContacts()
        {            
            // Primary contacts are those whose plugin-supplied field equals true.
            MutableEntityFieldDescriptor mefd = PrimaryContactTool.ActPlugin.PrimaryContactToolPlugin.GetFavField();
            return (ContactList)_actApplication.ActFramework.Contacts.GetContacts(new SortCriteria[] { },
                new Act.Framework.IFilterCriteria[]{ new ComparisonFilterCriteria(mefd, ComparisonFilterCriteria.Operation.Equals, true) });
        }

        private ContactList FindContactsByEmail(string email)
        {
            // Returning null here is treated by DoWork as no duplicates.
            if (String.IsNullOrEmpty(email)) return null;
            // Resolves the primary email field by alias and builds a single equality criterion on
            // it.
            MutableEntityFieldDescriptor mefd = 
                _actApplication.ActFramework.Contacts.GetMutableEntityFieldDescriptor(Strings.PrimaryEMail, Act.Framework.MutableEntities.FieldNameType.Alias);
            CriteriaColumn cc = _actApplication.ActFramework.Lookups.GetCriteriaColumn(mefd);
            Criteria[] criteria = new Criteria[]
            {
                new Criteria(LogicalOperator.And, 0, 0, cc, OperatorEnum.EQUAL, email)
            };

            return (ContactList)_actApplication.ActFramework.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(new SortCriteria[]{});
        }

        private void _buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests a stop; DoWork honours it at its next check, then the completion
            // handler closes the form.
            _backgroundWorker.CancelAsync();
        }
    }
}
