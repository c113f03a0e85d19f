using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>Connects controls to topics of the program's help file.</summary>
    public static class HelpUtility
    {
        private static readonly ConditionalWeakTable<Control, string> _keywords = new ConditionalWeakTable<Control, string>();

        /// <summary>Gives <paramref name="control"/> (and the controls inside it) a help topic.</summary>
        public static void SetHelpKeyword(Control control, string keyword)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            _keywords.Remove(control);
            _keywords.Add(control, keyword);
        }

        /// <summary>
        /// HelpRequested handler: opens the topic of the sender, or of the nearest parent that has one.
        /// </summary>
        public static void HandleHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            for (Control c = sender as Control; c != null; c = c.Parent)
            {
                if (_keywords.TryGetValue(c, out string keyword))
                {
                    ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, keyword);
                    if (hlpevent != null) hlpevent.Handled = true;
                    return;
                }
            }
        }

        /// <summary>Opens the help file at a topic when the file exists; otherwise does nothing.</summary>
        public static void ShowHelp(string helpNamespace, HelpNavigator navigator, string keyword)
        {
            if (string.IsNullOrEmpty(helpNamespace) || !File.Exists(helpNamespace)) return;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Help.ShowHelp(null, helpNamespace, navigator, keyword);
            }
            else
            {
                // No help viewer with topics here: open the file itself.
                Utils.ShellOpen(helpNamespace);
            }
        }
    }
}
