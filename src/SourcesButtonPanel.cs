using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The buttons shown at the top right of the Sources workspace.
    /// </summary>
    [SmartPart, ToolboxItem(false)]
    public class SourcesButtonPanel : UserControl
    {
        /// <summary>The panel holding the buttons.</summary>
        public ButtonPanel _SourcesButtonPanel = new ButtonPanel();

        public SourcesButtonPanel()
        {
            _SourcesButtonPanel.Dock = DockStyle.Fill;
            Controls.Add(_SourcesButtonPanel);
            Height = 28;
        }

        /// <summary>
        /// The print and share buttons; what they do belongs to the program's reports, outside this workspace.
        /// </summary>
        public class ButtonPanel : FlowLayoutPanel
        {
            /// <summary>
            /// Created disabled; SourcesController enables both after creating the panel.
            /// </summary>
            public Button buttonPrint = new Button { Text = "Print", Enabled = false, AutoSize = true };

            public Button buttonShare = new Button { Text = "Share", Enabled = false, AutoSize = true };

            public ButtonPanel()
            {
                // Right-to-left flow puts the first added button, Share, at the far right, with
                // Print to its left.
                FlowDirection = FlowDirection.RightToLeft;
                Controls.Add(buttonShare);
                Controls.Add(buttonPrint);
            }
        }
    }
}
