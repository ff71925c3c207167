// Stand-in for the host CRM's program and user interface (namespaces Act.UI.*), which can't be had
// here: the plug-in's commands, command bars, views and the logon, logoff and view-loaded events,
// with the few members a host uses to raise them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Users;
using Act.UI.Core;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public delegate void CommandHandler(string command);

    public enum RegisterType { AlwaysEnabled, AllViews }

    public interface IView
    {
        string Name { get; }
        CommandBar[] GetCommandBarCollection();
    }

    /// <summary>A view of the program, with its command bars.</summary>
    public class View : IView
    {
        private readonly CommandBar[] commandBars;

        public View(string name, params CommandBar[] commandBars)
        {
            Name = name;
            this.commandBars = commandBars;
        }

        public string Name { get; }

        public CommandBar[] GetCommandBarCollection() => commandBars;
    }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(IView view)
        {
            View = view;
        }

        public IView View { get; }
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public class Explorer
    {
        public CommandBarCollection CommandBarCollection { get; } = new CommandBarCollection();
    }

    public class ApplicationState
    {
        public ContactList CurrentContactList { get; set; }
        public Contact CurrentContact { get; set; }
    }

    public class UILookupManager
    {
        private readonly ActApplication app;

        internal UILookupManager(ActApplication app)
        {
            this.app = app;
        }

        /// <summary>Makes the contacts the current contact list.</summary>
        public void LookupContacts(ContactList contacts) => app.ApplicationState.CurrentContactList = contacts;
    }

    public class UIContactManager
    {
        public const string ListViewName = "Contact List";

        private readonly ActApplication app;

        internal UIContactManager(ActApplication app)
        {
            this.app = app;
        }

        /// <summary>
        /// In this stub, showing the list view only loads a view with that name and no command
        /// bars, which raises ViewLoaded; nothing is drawn on screen as the host would draw it.
        /// </summary>
        public void ShowListView() => app.LoadView(new View(ListViewName));
    }

    /// <summary>The program that loads the plug-in.</summary>
    public class ActApplication
    {
        private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>();

        public ActApplication(string workgroupFolder)
        {
            ActFramework = new ActFramework(workgroupFolder);
            UILookupManager = new UILookupManager(this);
            UIContactManager = new UIContactManager(this);
            Instance = this;
        }

        public static ActApplication Instance { get; private set; }

        public ActFramework ActFramework { get; }
        public Explorer Explorer { get; } = new Explorer();
        public ApplicationState ApplicationState { get; } = new ApplicationState();
        public UILookupManager UILookupManager { get; }
        public UIContactManager UIContactManager { get; }
        public IView CurrentView { get; private set; }
        public string CurrentViewName => CurrentView?.Name;
        public IEnumerable<string> RegisteredCommands => commands.Keys.ToList();

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event ViewEventHandler ViewLoaded;

        public void Logon(User user)
        {
            ActFramework.CurrentUser = user;
            AfterLogon?.Invoke(this, EventArgs.Empty);
        }

        public void Logoff()
        {
            try
            {
                BeforeLogoff?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                ActFramework.CurrentUser = null;
            }
        }

        public void LoadView(IView view)
        {
            CurrentView = view;
            ViewLoaded?.Invoke(this, new ViewEventArgs(view));
        }

        public void RefreshView(string viewName)
        {
            if (viewName == CurrentViewName)
                LoadView(CurrentView);
        }

        /// <summary>
        /// The register type is not kept in this stub, so a command can run at any time.
        /// Registering a name again silently replaces its handler.
        /// </summary>
        public void RegisterCommand(string name, CommandHandler handler, RegisterType type) => commands[name] = handler;

        public void RevokeCommand(string name) => commands.Remove(name);

        public void RunCommand(string name) => commands[name](name);
    }
}

namespace Act.UI.Core
{
    public class CommandBarControl
    {
        public enum ItemDisplayStyle { Image, ImageAndText }

        public delegate void ItemClicked(object sender, EventArgs e);

        public event ItemClicked Click;

        public string Name { get; protected set; }
        public string Text { get; set; }
        public Icon Icon { get; set; }
        public ItemDisplayStyle DisplayStyle { get; set; }
        public bool HasSeparator { get; set; }
        public bool IsVisible { get; set; } = true;
        public List<CommandBarControl> SubItems { get; } = new List<CommandBarControl>();

        public void AddSubItem(CommandBarControl control) => SubItems.Add(control);

        public void AddSubItem(CommandBarControl control, int position) => SubItems.Insert(Math.Min(position, SubItems.Count), control);

        public void RemoveSubItem(CommandBarControl control) => SubItems.Remove(control);

        /// <summary>What the host does when the user clicks the control.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class CommandBarButton : CommandBarControl
    {
        /// <summary>
        /// The tooltip text and category are not kept in this stub, so no tooltip is shown over the
        /// button as the host would show it.
        /// </summary>
        public CommandBarButton(string text, string toolTipText, Icon icon, string name, string category)
        {
            Text = text;
            Icon = icon;
            Name = name;
        }

        public CommandBarButton(string text, string toolTipText, Icon icon, string name, string category, string command)
            : this(text, toolTipText, icon, name, category)
        {
        }
    }

    /// <summary>Controls keyed by name; a name is looked up among the sub-items too.</summary>
    public class ControlCollection
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        public CommandBarControl this[string name] => Find(controls, name);

        public bool Contains(string name) => this[name] != null;

        public void Add(CommandBarControl control) => controls.Add(control);

        public void Remove(CommandBarControl control) => controls.Remove(control);

        private static CommandBarControl Find(IEnumerable<CommandBarControl> list, string name)
        {
            foreach (CommandBarControl control in list)
            {
                CommandBarControl found = control.Name == name ? control : Find(control.SubItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class CommandBar
    {
        public CommandBar(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public ControlCollection ControlCollection { get; } = new ControlCollection();
        public bool IsVisible { get; set; } = true;
    }

    /// <summary>Command bars keyed by name.</summary>
    public class CommandBarCollection
    {
        private readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar>();

        public CommandBar this[string name] => bars.TryGetValue(name, out CommandBar bar) ? bar : null;

        public void Add(CommandBar bar) => bars[bar.Name] = bar;
    }
}
