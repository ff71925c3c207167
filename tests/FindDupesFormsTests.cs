/*
 * Tests the duplicate-address search form by showing it modally on the shared UI thread, the way
 * the plug-in's command does. The tests dismiss and collect any message boxes the form raises.
 * Afterwards they check the contact list left in the application state, the current view, and the
 * final progress label and bar. Each test starts from a fresh Host, so contacts never carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Act.UI;
using SPT.Localization;
using Xunit;

namespace PrimaryContactTool.Tests
{
    public class FindDupesFormsTests
    {
        private readonly Host host = new Host();
        /// <summary>
        /// Search sets this and progressValue after the dialog closes, so assertions can read them
        /// once Search returns.
        /// </summary>
        private string progressText;
        private int progressValue;

        /// <summary>Shows the search as the plug-in's command does; the action runs once it is shown.</summary>
        private List<string> Search(Action<Form> whenShown = null)
        {
            List<string> boxes = null;
            // All forms run on the single thread that Host keeps for the UI, because the form's
            // background work reports back to the thread that first ran a form.
            Host.OnUiThread(() =>
            {
                using (var form = new FindDupesForms())
                {
                    // The action runs from Shown so it acts on a visible dialog. The cancel test
                    // uses this to click the form's only button.
                    form.Shown += (s, e) => whenShown?.Invoke(form);
                    boxes = Host.MessageBoxesShownBy(() => form.ShowDialog());
                    // This reads the controls before the using block disposes the form. Single
                    // also asserts that the form has exactly one label and one progress bar.
                    progressText = Host.ControlsOf<Label>(form).Single().Text;
                    progressValue = Host.ControlsOf<ProgressBar>(form).Single().Value;
                }
            });
            return boxes;
        }

        [Fact]
        public void TheContactsOfEachSharedAddressAreListed()
        {
            host.AddContact("Ann", "ann@example.org", true);
            host.AddContact("Ann's assistant", "ann@example.org", false);
            host.AddContact("Bob", "bob@example.org", true);
            host.AddContact("Carl", null, true);
            host.AddContact("Dora", "dora@example.org", false);

            // Ann, Bob and Carl are primary contacts, and only Ann's address is shared, with her
            // non-primary assistant. The list therefore holds those two, and no message box
            // appears. The expected 3 of 3 equals the number of primary contacts, Carl included
            // even though he has no address.
            Assert.Empty(Search());

            Assert.Equal(new[] { "Ann", "Ann's assistant" }, host.App.ApplicationState.CurrentContactList.Select(c => c.FullName).OrderBy(n => n));
            Assert.Equal(UIContactManager.ListViewName, host.App.CurrentViewName);
            Assert.Equal(3, progressValue);
            Assert.Equal(string.Format(Strings.PrimaryContactsProgress, 3, 3), progressText);
        }

        [Fact]
        public void WithNoSharedAddressTheMessageShowsAndNoList()
        {
            host.AddContact("Ann", "ann@example.org", true);
            host.AddContact("Bob", "bob@example.org", true);

            // When no address is shared, exactly one box appears with that text, and no contact
            // list is set.
            Assert.Equal(new[] { Strings.NoDuplicateEmailAddressesFoundAmongPrimaryContacts }, Search());
            Assert.Null(host.App.ApplicationState.CurrentContactList);
        }

        [Fact]
        public void WithNoPrimaryContactTheWarningShows()
        {
            host.AddContact("Ann", "ann@example.org", false);

            Assert.Equal(new[] { Messages.NoPrimaryContactsWarning() }, Search());
        }

        [Fact]
        public void CancelStopsTheSearchWithoutAResult()
        {
            host.AddContact("Ann", "ann@example.org", true);
            host.AddContact("Ann's assistant", "ann@example.org", false);

            // The button is clicked as soon as the form is shown. The result is no message boxes
            // and no contact list.
            List<string> boxes = Search(form => Host.ControlsOf<Button>(form).Single().PerformClick());

            Assert.Empty(boxes);
            Assert.Null(host.App.ApplicationState.CurrentContactList);
        }
    }
}
