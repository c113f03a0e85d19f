/*
 * Fixed English texts for the Sources workspace's tool strip, tooltip, menu item, tab, stack
 * labels and rating title, each a static property that returns a constant.
 */
namespace FTM.UI.SourceModule.Properties
{
    /// <summary>
    /// The Sources workspace's own texts.
    /// </summary>
    public class Resources
    {
        public static string Sources_ViewToolStripText => "Sources";

        public static string Sources_ViewTooltip => "Go to the Sources workspace";

        /// <summary>
        /// In WinForms menu text, "&amp;" marks the next letter as the access key.
        /// </summary>
        public static string Sources_ViewMenuItemText => "&Sources";

        public static string CollectionTabLabel => "Citations";

        public static string StackGroups => "&Groups";

        public static string StackHistory => "&History";

        public static string RateSourceTitle => "Rate citation";
    }
}
