using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The strip above the groups list that switches between the groups and the history of citations.
    /// </summary>
    [ToolboxItem(false)]
    public class SourcesStackView : ToolStrip
    {
        /// <summary>
        /// The button names are their keys in Items, so Items["btnGroups"] and Items["btnHistory"]
        /// find them.
        /// </summary>
        public SourcesStackView()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Items.Add(new ToolStripButton(Properties.Resources.StackGroups) { Name = "btnGroups" });
            Items.Add(new ToolStripButton(Properties.Resources.StackHistory) { Name = "btnHistory" });
        }
    }
}
