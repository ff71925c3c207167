using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrimaryContactTool.Tests
{
    /// <summary>
    /// The host's part for the tests: the stand-in program with a fresh workgroup folder and an
    /// administrator, and a UI thread whose message boxes the test dismisses and reads.
    /// </summary>
    internal class Host
    {
        public readonly ActApplication App;
        public readonly User Administrator;
        public readonly MutableEntityFieldDescriptor PrimaryFlag;

        public Host()
        {
            App = new ActApplication(Path.Combine(Path.GetTempPath(), "pct-" + Guid.NewGuid()));
            Administrator = new User("Administrator", App.ActFramework.Roles.Role_Administrator);
            App.ActFramework.Users.Users.Add(Administrator);
            PrimaryFlag = App.ActFramework.Contacts.DefineField("CMFAVRECORD", "Primary Contact", FieldDataType.YesNo);
        }

        public string AddinsFolder => App.ActFramework.SupplementalFileManager.Workgroup.GetTypePath(SupplementalType.Addins, true);

        public void AddContact(string name, string email, bool primary)
        {
            var contact = App.ActFramework.Contacts.CreateContact();
            contact.FullName = name;
            contact.ValidEmailAddress = email;
            PrimaryFlag.SetValue(contact, primary);
            contact.Update();
        }

        /// <summary>
        /// The one UI thread of all tests, as the host has one: Mono's WinForms hands a background
        /// worker's events to the first thread that ran a form.
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>Runs the body on the UI thread, as the host runs the plug-in.</summary>
        public static void OnUiThread(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs the body on the current UI thread, closes every message box that it shows and
        /// returns their texts. Mono keeps a message box's text in a field of its form.
        /// </summary>
        public static List<string> MessageBoxesShownBy(Action body)
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try { body(); }
            finally { timer.Dispose(); }
            return texts;
        }

        public static IEnumerable<T> ControlsOf<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (T inner in ControlsOf<T>(child))
                    yield return inner;
            }
        }
    }
}
