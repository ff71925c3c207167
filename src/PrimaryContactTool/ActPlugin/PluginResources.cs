/*
 * Returns the plug-in's fixed command captions and its icons. The three icon methods all go
 * through PlaceholderIcon, which builds a new Icon from the same embedded resource, read from a
 * fresh manifest stream on each call.
 */
using System.Drawing;

namespace PrimaryContactTool.ActPlugin
{
    /// <summary>
    /// Command names and icons of the plug-in. The icons are one blank placeholder.
    /// </summary>
    public static class PluginResources
    {
        public static string SettingsCaption() => "Primary Contact Settings";
        public static string LookupCaption() => "Lookup Primary Contacts";
        public static string SetPrimaryCaption() => "Set Primary Contacts";

        public static Icon SettingsIcon() => PlaceholderIcon();
        public static Icon FindDuplicatesIcon() => PlaceholderIcon();
        public static Icon ToolbarIcon() => PlaceholderIcon();

        private static Icon PlaceholderIcon()
        {
            return new Icon(typeof(PluginResources).Assembly.GetManifestResourceStream("PrimaryContactTool.ActPlugin.Blank.ico"));
        }
    }
}
