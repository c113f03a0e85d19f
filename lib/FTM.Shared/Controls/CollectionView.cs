using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.WinForms;

namespace FTM.UI.Common
{
    /// <summary>
    /// The four-pane layout of a workspace: a tab bar (two tabs on the left, <see cref="deckWorkspaceTopRight"/>
    /// on the right) above <see cref="splitContainer1"/> = left pane | (<see cref="splitContainer2"/> =
    /// (<see cref="splitContainer3"/> = center above center-bottom) | right pane). The deck workspaces are
    /// named "DeckWorkspaceLeft", "DeckWorkspaceCenter", "DeckWorkspaceCenterBottom", "DeckWorkspaceRight"
    /// and "DeckWorkspaceTopRight", under which the builder registers them.
    /// </summary>
    public class CollectionView : UserControl
    {
        #region Layout parts
        /// <summary>Left pane | the rest.</summary>
        public SplitContainer splitContainer1;
        /// <summary>Center panes | right pane.</summary>
        public SplitContainer splitContainer2;
        /// <summary>Center pane above the center-bottom pane.</summary>
        public SplitContainer splitContainer3;
        /// <summary>The left pane.</summary>
        public DeckWorkspace deckWorkspaceLeft;
        /// <summary>The center pane.</summary>
        public DeckWorkspace deckWorkspaceCenter;
        /// <summary>The pane below the center pane.</summary>
        public DeckWorkspace deckWorkspaceCenterBottom;
        /// <summary>The right pane.</summary>
        public DeckWorkspace deckWorkspaceRight;
        /// <summary>The right end of the tab bar.</summary>
        public DeckWorkspace deckWorkspaceTopRight;
        /// <summary>The first tab of the tab bar (active).</summary>
        public TabButton _TabButtonPrimary;
        /// <summary>The second tab of the tab bar.</summary>
        public TabButton _TabButtonSecondary;
        #endregion

        private readonly Panel _tabBar;

        /// <summary>Creates the layout.</summary>
        public CollectionView()
        {
            SuspendLayout();
            Size = new Size(1000, 700);

            deckWorkspaceLeft = NewDeck("DeckWorkspaceLeft");
            deckWorkspaceCenter = NewDeck("DeckWorkspaceCenter");
            deckWorkspaceCenterBottom = NewDeck("DeckWorkspaceCenterBottom");
            deckWorkspaceRight = NewDeck("DeckWorkspaceRight");
            deckWorkspaceTopRight = NewDeck("DeckWorkspaceTopRight");
            deckWorkspaceTopRight.Dock = DockStyle.Right;
            deckWorkspaceTopRight.Width = 240;

            _TabButtonPrimary = new TabButton { Name = "_TabButtonPrimary", Location = new Point(8, 4), Size = new Size(100, 26), State = PushButtonState.Pressed, TabStop = false };
            _TabButtonSecondary = new TabButton { Name = "_TabButtonSecondary", Location = new Point(108, 4), Size = new Size(100, 26), TabStop = false };
            _TabButtonPrimary.Click += Tab_Click;
            _TabButtonSecondary.Click += Tab_Click;

            _tabBar = new Panel { Name = "panelTabs", Dock = DockStyle.Top, Height = 30 };
            _tabBar.Controls.Add(_TabButtonPrimary);
            _tabBar.Controls.Add(_TabButtonSecondary);
            _tabBar.Controls.Add(deckWorkspaceTopRight);

            splitContainer3 = new SplitContainer { Name = "splitContainer3", Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, FixedPanel = FixedPanel.Panel2, SplitterWidth = 10 };
            splitContainer3.Panel1.Controls.Add(deckWorkspaceCenter);
            splitContainer3.Panel2.Controls.Add(deckWorkspaceCenterBottom);

            splitContainer2 = new SplitContainer { Name = "splitContainer2", Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2, SplitterWidth = 8 };
            splitContainer2.Panel1.Controls.Add(splitContainer3);
            splitContainer2.Panel2.Controls.Add(deckWorkspaceRight);

            splitContainer1 = new SplitContainer { Name = "splitContainer1", Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, SplitterWidth = 10, Panel1MinSize = 0 };
            splitContainer1.Panel1.Controls.Add(deckWorkspaceLeft);
            splitContainer1.Panel2.Controls.Add(splitContainer2);

            Controls.Add(splitContainer1);
            Controls.Add(_tabBar);
            ResumeLayout(false);
            PerformLayout();

            splitContainer1.SplitterDistance = 250;
            splitContainer2.SplitterDistance = Math.Max(0, splitContainer2.Width - 270 - splitContainer2.SplitterWidth);
            splitContainer3.SplitterDistance = Math.Max(0, splitContainer3.Height - 200 - splitContainer3.SplitterWidth);

            SetDisplayColors();
        }

        /// <summary>Applies changed program settings (colours) to the layout.</summary>
        public virtual void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & (ProgramSettingsInfoChanged.SettingsChanged.DisplayColors | ProgramSettingsInfoChanged.SettingsChanged.fColors)) != 0)
            {
                SetDisplayColors();
            }
        }

        private void SetDisplayColors()
        {
            BackColor = Settings.Default.ControlLightColor;
            _tabBar.BackColor = Settings.Default.ControlLightColor;
            foreach (SplitContainer split in new[] { splitContainer1, splitContainer2, splitContainer3 })
            {
                split.BackColor = Settings.Default.ControlColor;
                split.Panel1.BackColor = Settings.Default.ControlLightColor;
                split.Panel2.BackColor = Settings.Default.ControlLightColor;
            }
            _TabButtonPrimary.Invalidate();
            _TabButtonSecondary.Invalidate();
            Invalidate(true);
        }

        private void Tab_Click(object sender, EventArgs e)
        {
            _TabButtonPrimary.State = sender == _TabButtonPrimary ? PushButtonState.Pressed : PushButtonState.Normal;
            _TabButtonSecondary.State = sender == _TabButtonSecondary ? PushButtonState.Pressed : PushButtonState.Normal;
        }

        private static DeckWorkspace NewDeck(string name) => new DeckWorkspace { Name = name, Dock = DockStyle.Fill };
    }
}
