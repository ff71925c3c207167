using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using PrimaryContactTool.ActPlugin;
using SPT.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PrimaryContactTool
{
    /// <summary>
    /// Form used to find Primary Contacts sharing an email address with other contacts. If duplicates found, they are displayed in the Contacts tab for the user to review and evaluate.
    /// </summary>
    public partial class FindDupesForms : Form
    {
        #region Class Variables

        private ContactList primaryContacts;
        private Act.UI.ActApplication _actApp;
        private BackgroundWorker bkWorker;
        private HashSet<Guid> processedIDs = new HashSet<Guid>();
        private int progressBarMax = 0;
        private bool slowMode = false;
        #endregion Class Variables

        /// <summary>
        /// Constructor for FindDupesForms.
        /// </summary>
        public FindDupesForms()
        {
            InitializeComponent();
            _actApp = Act.UI.ActApplication.Instance;
        }

        #region Events
        /// <summary>
        /// Handles the Load event of the FindDupesForm.
        /// </summary>
        /// <param name="sender">The object which sent this event.</param>
        /// <param name="e">The event args.</param>
        private void FindDupesForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Display the localized texts on the form.
                localizeForm();

                // Clear the count message on the form.
                this.lbl_CountMessage.Text = "";

                // The worker is built on load, after the form's handle exists, so its progress and
                // completion events are marshalled to the UI thread.
                this.bkWorker = new BackgroundWorker();

                // Allow user to cancel process.
                this.bkWorker.WorkerSupportsCancellation = true;

                // Allow BackgroundWorker to report it's progress. Important since we have a progress bar to display it.
                this.bkWorker.WorkerReportsProgress = true;

                // Do the work to check if individual has duplicates or not.
                this.bkWorker.DoWork += new DoWorkEventHandler(bkWorker_DoWork);

                // When it's done run this method to display any duplicates found.
                this.bkWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkWorker_RunWorkerCompleted);

                this.bkWorker.ProgressChanged += new ProgressChangedEventHandler(bkWorker_ProgressChanged);

                primaryContacts = getPrimaryContactsList();

                // Closing here and returning keeps RunWorkerAsync from starting with nothing to
                // process.
                if (primaryContacts == null || primaryContacts.Count == 0)
                {
                    MessageBox.Show(Messages.NoPrimaryContactsWarning(), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    this.Close();
                    return;
                }

                // The bar's Maximum equals the contact count, so each ReportProgress value maps
                // one step per primary contact.
                progressBarMax = primaryContacts.Count;

                this.pb_Progress.Maximum = progressBarMax;
                this.pb_Progress.Value = 0;

                // Small lists finish too fast for the progress to be seen, so they run in slow
                // mode.
                if (progressBarMax < 50)
                {
                    slowMode = true;
                }

                // Async because, while it's running, this method will not execute.
                // It gets called one time and once it's done executing the form can be updated.
                bkWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Any failure while loading closes the form, so no worker is left running.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                this.Close();
            }
        }

        /// <summary>
        /// Sets the localized texts of the form and its controls.
        /// </summary>
        private void localizeForm()
        {
            this.btn_Cancel.Text = Messages.Cancel;
            this.lbl_CountMessage.Text = "";
            this.Text = Strings.FindDuplicates;
        }

        /// <summary>
        /// Event fired when the progress bar is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread via ProgressChanged, so the label can be set directly here.
            pb_Progress.Value = e.ProgressPercentage;
            lbl_CountMessage.Text = string.Format(Strings.PrimaryContactsProgress, e.ProgressPercentage, progressBarMax);
        }

        /// <summary>
        /// Event thrown by the background worker when async work is finished, whether an error occured or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bkWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            //Check the state of the backgroundworker and update the form's controls accordingly.
            if (e.Error != null)
            {
                //There was an error during the operation.
                string errorMessage = Strings.AnErrorOccurred + e.Error.Message;

                MessageBox.Show(errorMessage);

                // The form is closed on every outcome of the worker: error, cancel or success.
                this.Close();
            }
            else if (e.Cancelled)
            {
                //The operation was cancelled by the user.
                this.Close();
            }
            else
            {
                displayDupes();

                this.Close();
            }
        }

        /// <summary>
        /// Displays dupes in Contacts tab nice and large like.
        /// </summary>
        private void displayDupes()
        {
            //Operation successful..report result
            //Hide the form, feature is done.
            this.btn_Cancel.Visible = false;

            // The form is hidden and DoEvents pumps pending messages so it disappears before the
            // contacts list view takes focus.
            this.Visible = false;

            System.Windows.Forms.Application.DoEvents();

            // processedIDs only holds contacts from groups of two or more, so an empty set means
            // no shared addresses were found.
            if (processedIDs.Count > 0)
            {
                // An empty SortCriteria array leaves the order unspecified.
                ContactList contactsToDisplay = _actApp.ActFramework.Contacts.GetContactsByID(new Act.Shared.Collections.SortCriteria[] { }, processedIDs.ToArray());

                _actApp.UILookupManager.LookupContacts(contactsToDisplay);

                _actApp.UIContactManager.ShowListView();
            }
            else
            {
                MessageBox.Show(Strings.NoDuplicateEmailAddressesFoundAmongPrimaryContacts);
            }
        }

        /// <summary>
        /// This is the function that checks for duplicates. 
        /// It's async but because we have to check all, it's kind of like just running all the code in this method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bkWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            int progress = 0;

            foreach (Contact pri in primaryContacts)
            {
                progress++;

                // ReportProgress is passed the running count, not a percentage; since the bar's
                // Maximum is the contact count, the bar fills exactly, and the label shows the
                // count out of the total (e.g. "30 of 120").
                bkWorker.ReportProgress(progress);

                if (slowMode)
                {
                    // With fewer than 50 primary contacts, each step pauses 250 ms so the progress
                    // stays visible; 40 contacts adds about 10 seconds.
                    Thread.Sleep(250);
                }

                // Cancellation is checked once per primary contact, so after Cancel is clicked the
                // loop stops within one step; setting e.Cancel makes RunWorkerCompleted report
                // Cancelled.
                if (bkWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Don't process anything with the same email address more than one time. Save time and don't cause duplicate displays.
                if (!processedIDs.Contains(pri.ID))
                {
                    // Look up contacts with the current contact's valid email address.
                    string emailToLookup = pri.ValidEmailAddress;

                    // Empty or null addresses return null here, so contacts without an email are
                    // skipped and never counted.
                    ContactList dupes = lookupByEmail(emailToLookup);

                    // A count of 1 is the contact itself; only two or more matches mean a shared
                    // address, and every match, including the primary contact, is recorded.
                    if (dupes != null && dupes.Count > 1)
                    {
                        foreach (Contact dup in dupes)
                        {
                            if (bkWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // The HashSet ignores repeats, so a contact matched through several
                            // primaries is listed once; a primary already added this way is
                            // skipped by the check above.
                            processedIDs.Add(dup.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns every contact whose primary-contact field equals true.
        /// </summary>
        private ContactList getPrimaryContactsList()
        {
            // We're only interested in displaying Primary Contacts so create a new list of all Primary Contacts.
            MutableEntityFieldDescriptor primaryContactField = PrimaryContactToolPlugin.GetFavField();

            return _actApp.ActFramework.Contacts.GetContacts(new Act.Shared.Collections.SortCriteria[] { }, new Act.Framework.IFilterCriteria[] 
                { new ComparisonFilterCriteria(primaryContactField, ComparisonFilterCriteria.Operation.IsEqualTo, true) });
        }

        private ContactList lookupByEmail(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }
            else
            {
                // Matching uses the same ValidEmailAddress field that the DoWork loop reads from
                // each primary contact.
                MutableEntityFieldDescriptor emailField = _actApp.ActFramework.Contacts.GetMutableEntityFieldDescriptor("ValidEmailAddress", FieldNameType.RealName);

                CriteriaColumn criteriaColumn = _actApp.ActFramework.Lookups.GetCriteriaColumn(emailField);

                Criteria criteria = new Criteria(LogicalOperator.NONE, 0, 0, criteriaColumn, 
                    OperatorEnum.EQUAL, emailAddress);

                // Return, from database, a list of contacts containing the same email as the contact.
                return _actApp.ActFramework.Lookups.LookupContactsReplace(new Criteria[] { criteria }, true, true).GetContacts(new Act.Shared.Collections.SortCriteria[] { });
            }
        }

        /// <summary>
        /// Cancel button was clicked by user so handle it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending; the loop in DoWork ends the work at its
            // next check.
            bkWorker.CancelAsync();
        }
        #endregion Events
    }
}
