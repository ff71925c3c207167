using System;
using System.IO;
using System.Linq;
using Act.Framework.Users;
using Act.UI;
using Act.UI.Core;
using PrimaryContactTool.ActPlugin;

namespace PrimaryContactTool.Example
{
    /// <summary>
    /// Does the host's part on the stand-in in stubs/: loads the plug-in, logs an administrator on,
    /// loads the contact detail view, runs the command named on the command line, logs off.
    /// Usage: PrimaryContactTool.Example.exe [workgroup folder] [command]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "PrimaryContactTool-" + Guid.NewGuid());
            var app = new ActApplication(folder);
            var administrator = new User("Administrator", app.ActFramework.Roles.Role_Administrator);
            app.ActFramework.Users.Users.Add(administrator);
            Console.WriteLine("Workgroup folder: " + folder);

            var plugin = new PrimaryContactToolPlugin();
            plugin.OnLoad(app);
            app.Logon(administrator);

            var toolbar = new CommandBar("Contact Detail");
            app.Explorer.CommandBarCollection.Add(toolbar);
            app.LoadView(new View("Contact Detail", toolbar));

            string[] commands = app.RegisteredCommands.ToArray();
            Console.WriteLine("Commands registered: " + (commands.Length == 0 ? "none" : string.Join(", ", commands)));
            if (args.Length > 1)
            {
                if (commands.Contains(args[1]))
                    app.RunCommand(args[1]);
                else
                    Console.WriteLine("No command named " + args[1] + " is registered.");
            }

            try
            {
                app.Logoff();
            }
            catch (Exception e)
            {
                Console.WriteLine("A plug-in handler failed at logoff: " + e.Message);
            }
            plugin.OnUnLoad();
        }
    }
}
