/*
 * Sorts person, fact and citation triples for display, and runs a bottom panel for the selected
 * citation with three tabs: people and places, notes and media. The panel shows one child view at
 * a time, and it gets those views and the current citation from its presenter. Tab clicks,
 * Ctrl+Shift+PageUp/PageDown and event broker topics all lead to the Display*View methods. Those
 * methods restack the tabs, put one view into the content panel and record which view is active.
 * Tab counts come from the selected citation's notes and media and from the link-count event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common;
using FTM.UI.SourceModule;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;



namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Orders triples by the person's formatted name, then the person ID, then the fact type, each
    /// compared as a string.
    /// </summary>
    public class ItemToStringComparer : IComparer<Tuple<IPerson, IFact, ICitation>>
    {
        #region IComparer Members
        /// <summary>
        /// Compare 2 items by person Last Name + First Name, then person ID, then fact type
        /// </summary>
        /// <param name="x">Item 1</param>
        /// <param name="y">Item 2</param>
        /// <returns>If the first argument is less than the second argument, the return value is negative. If the first argument is equal to the second argument, the return value is zero (0). If the first argument is greater than the second argument, the return value is positive.</returns>
        public int Compare(Tuple<IPerson, IFact, ICitation> x, Tuple<IPerson, IFact, ICitation> y)
        {
            // Each later stage only runs while val is 0, so an exception (for example a null
            // person or fact) always leaves val at 0 and the pair compares as equal.
            int val = 0;
            try
            {
                string s1, s2;
                s1 = x.Item1.Name.ToString("LFM");
                s2 = y.Item1.Name.ToString("LFM");

                // string.CompareTo is culture-sensitive, so the name order follows the current
                // culture.
                val = s1.CompareTo(s2);

                if (val == 0)
                {
                    // Last Name + First Name fields are same. So sort by ID
                    s1 = x.Item1.ID.ToString();
                    s2 = y.Item1.ID.ToString();
                    // IDs are compared as text, not numbers, so an ID of 10 sorts before an ID of
                    // 9.
                    val = s1.CompareTo(s2);
                }

                if (val == 0)
                {
                    // Used only when name and ID both tie.
                    s1 = x.Item2.Type.ToString(FactTypeFormatInfo.Default);
                    s2 = y.Item2.Type.ToString(FactTypeFormatInfo.Default);
                    val = s1.CompareTo(s2);
                }
                
            }

            catch(Exception)
            {}
            return val;
        }
        #endregion        
    }

    /// <summary>
    /// Hidden from the designer toolbox and marked as a smart part for the composite UI framework.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    class SourcesBottomView : UserControl, ISourcesBottomView
    {
        /// <summary>
        /// Remembered across citation changes so that ShowHideTabs can reopen the same tab; null is
        /// treated as people and places.
        /// </summary>
        private TabButton _activeTab;
        /// <summary>
        /// Stays None until a Display*View method runs; the keyboard handling and the presenter's
        /// activation handler both check it.
        /// </summary>
        private ActiveBottomView _activeBottomView = ActiveBottomView.None;

        public ActiveBottomView ActiveBottomView { get { return _activeBottomView; } }

        #region EventHandled

        #region Event Subscriptions

        /// <summary>
        /// This handler is invoked when the SourceLinksUpdateCompleted event is fired.
        /// </summary>
        [EventSubscription("SourceLinksUpdateCompleted", ThreadOption.UserInterface)]
        public void LinksCountChanged(object sender, FTM.Shared.EventArgs<int> count)
        {
            // The link count comes from the event data, not from the citation, and the tab is
            // resized against the whole tab list so it fits its new text.
            tabPeoplePlaces.Count = count.Data;
            tabPeoplePlaces.UpdateTabSize(_tabButtonsList);
        }

        /// <summary>
        /// Each of these topics can change a note or media count or how the tabs are drawn, so all
        /// of them rebuild the tab titles.
        /// </summary>
        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        [EventSubscription("SourceNoteAdded", ThreadOption.UserInterface)]
        [EventSubscription("SourceNoteDeleted", ThreadOption.UserInterface)]
        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        [EventSubscription("MediaLinkAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaLinkDeleted", ThreadOption.UserInterface)]
        [EventSubscription("TextFontChanged", ThreadOption.UserInterface)]
        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void TabChangesEventHandler(object sender, EventArgs e)
        {
            UpdateTabsTitles();
        }

        private void UpdateTabsTitles()
        {
            // If the citation is null or is not a note or media container, the count falls back to
            // 0.
            tabNotes.Count = (_presenter.Source as INoteContainer)?.Notes?.Count ?? 0;
            tabMedia.Count = (_presenter.Source as IMediaContainer)?.Media?.CountAll ?? 0;
            // Every tab is resized, not just the two whose counts changed, since each size is
            // worked out against the full list.
            foreach (TabButton tab in _tabButtonsList)
            {
                tab.UpdateTabSize(_tabButtonsList);
            }
        }
        #endregion

        #endregion
        #region private variables
        /// <summary>
        /// Filled in the constructor in the order people and places, notes, media.
        /// </summary>
        private List<TabButton> _tabButtonsList;
        /// <summary>
        /// Windows WM_KEYDOWN message id (0x100); ProcessCmdKey only handles shortcuts for this
        /// message.
        /// </summary>
        const int WM_KEYDOWN = 256; // Key down constant
        /// <summary>
        /// Assigned only through the Presenter setter; most members read the citation and child
        /// views through it.
        /// </summary>
        private SourcesBottomViewPresenter _presenter;

        #endregion
        #region Constructor
        public SourcesBottomView()
        {
            InitializeComponent();
            // Image index 0 is the up arrow and index 1 is the down arrow.
            imageListUpDownButton.Images.Add(Shared.GlobalResources.circle_up_btn);
            imageListUpDownButton.Images.Add(Shared.GlobalResources.circle_down_btn);

            // Built after InitializeComponent because the tab fields are created there.
            _tabButtonsList = new List<TabButton>()
            {
                tabPeoplePlaces, tabNotes, tabMedia
            };
            // Replaces the designer's fixed panel colour with the colour from the current
            // settings.
            SetDisplayColors();
        }

        #endregion
        #region Properties
        /// <summary>
        /// ObjectBuilder creates a new presenter and injects it here. Assigning View lets the
        /// presenter create its child views in its OnViewSet override, so they exist before
        /// ShowHideTabs displays one.
        /// </summary>
        [CreateNew]
        public SourcesBottomViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                ShowHideTabs();
            }
        }
        #endregion
        #region private methods

        void ISourcesBottomView.PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // The settings value is a flags enum; only a change to display colours causes a
            // repaint.
            if ((info & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.DisplayColors) > 0)
            {
                SetDisplayColors();
            }
        }

        private void SetDisplayColors()
        {
            contentPanel.BackColor = Shared.Settings.Default.ControlLightColor;

            // The tabs are repainted so they pick up the new colours.
            tabPeoplePlaces.Invalidate();
            tabMedia.Invalidate();
            tabNotes.Invalidate();
        }

        /// <summary>
        /// Makes one tab look selected; passing null leaves every tab in the normal state.
        /// </summary>
        private void ActivateTab(TabButton activeTab)
        {
            _activeTab = activeTab;

            // Send all the tabs to the back and set the order
            tabNotes.SendToBack();
            // Each SendToBack moves its tab behind the others, so after the three calls the
            // stacking is notes, then people and places, then media at the very back.
            tabPeoplePlaces.SendToBack();
            tabMedia.SendToBack();

            // Set all the tabs to inactive
            tabNotes.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            tabPeoplePlaces.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            tabMedia.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;

            // Make the active tab active
            if (_activeTab != null)
            {
                // Bringing the active tab to the front lets it overlap its neighbours.
                _activeTab.BringToFront();
                _activeTab.State = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
            }
        }


        void ISourcesBottomView.ReceiveFocus()
        {
            // Moves focus forward from the hosted view to the next tab-stop control, including
            // nested controls and wrapping around; an empty panel does nothing.
            if (contentPanel.Controls.Count > 0)
            {
                contentPanel.SelectNextControl(contentPanel.Controls[0], true, true, true, true);
            }
        }

        /// <summary>
        /// Puts a single view into the content panel. Unless force is set, asking for the view that
        /// is already the only child does nothing, which avoids a needless clear and re-add.
        /// </summary>
        private void ActivateView(Control view, bool force)
        {
            // Don't activate it if it is the same control
            if (!force && (view != null && contentPanel.Controls.Count == 1 && contentPanel.Controls[0] == view))
                return;

            // Clear removes the previous view from the panel without disposing it, so the
            // presenter's view instances can be shown again later.
            contentPanel.Controls.Clear();


            if (view != null)
            {
                contentPanel.Controls.Add(view);
                // Leaves a 3-pixel margin on each side; for example, a 400×200 panel gives a
                // 394×194 view placed at (3,3).
                view.Size = new System.Drawing.Size(contentPanel.Width - 6, contentPanel.Height - 6);
             
                contentPanel.Controls[0].Location = new System.Drawing.Point(3, 3);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// With no citation selected, the tabs are disabled and the panel is emptied. Otherwise the
        /// counts are refreshed and the previously active tab is shown again, with people and
        /// places as the default.
        /// </summary>
        public void ShowHideTabs()
        {
            bool hasSource = _presenter.Source != null;
            tabPeoplePlaces.Enabled = hasSource;
            tabNotes.Enabled = hasSource;
            tabMedia.Enabled = hasSource;

            if (!hasSource)
            {
                contentPanel.Controls.Clear();
                return;
            }

            UpdateTabsTitles();

            // Show the view of the tab that was active last time
            if (_activeTab == null || _activeTab == tabPeoplePlaces)
                DisplayPeoplePlacesView();
            else if (_activeTab == tabNotes)
                DisplayNotesView();
            else
                DisplayMediaView();
        }

        public void DisplayNotesView()
        {
            ActivateTab(tabNotes);
            // The active tab sits at Top 0 and the others at Top 1, so the selected tab stands one
            // pixel higher.
            tabNotes.Top = 0;
            tabMedia.Top = 1;
            tabPeoplePlaces.Top = 1;
            ActivateView(_presenter.NotesView, false);
            _activeBottomView = ActiveBottomView.Notes;
            // The view is placed first and then filled with the current citation's notes.
            _presenter.NotesView.DisplayNote(_presenter.Source, false);
        }

        public void DisplayPeoplePlacesView()
        {
            ActivateTab(tabPeoplePlaces);
            tabNotes.Top = 1;
            tabMedia.Top = 1;
            tabPeoplePlaces.Top = 0;
            // Unlike notes and media, this view is not given the citation here.
            ActivateView(_presenter.PeoplePlaceView, false);
            _activeBottomView = ActiveBottomView.PeoplePlaces;
        }

        public void DisplayMediaView()
        {
            ActivateTab(tabMedia);
            tabNotes.Top = 1;
            tabMedia.Top = 0;
            tabPeoplePlaces.Top = 1;
            ActivateView(_presenter.MediaView, false);
            _activeBottomView = ActiveBottomView.Media;
            // Reloads the media for the current citation each time the tab is shown.
            _presenter.MediaView.DisplayMedia(_presenter.Source);
        }
        #endregion

        #region Control event handlers
        /// <summary>
        /// Any TabButton other than notes or people and places opens media. The presenter is told
        /// about the press even when the sender is not a TabButton, and the mouse arguments are not
        /// used.
        /// </summary>
        private void Tabs_MouseClick(object sender, MouseEventArgs e)
        {
            TabButton tab = sender as TabButton;
            if (tab != null)
            {
                if (tab == tabNotes)
                    DisplayNotesView();
                else if (tab == tabPeoplePlaces)
                    DisplayPeoplePlacesView();
                else
                    DisplayMediaView();
            }
            _presenter.TabPressed();
        }

        private void contentPanel_Resize(object sender, EventArgs e)
        {
            // Keeps the single hosted view sized with the same 3-pixel margin that ActivateView
            // uses.
            if (contentPanel.Controls.Count == 1)
            {
                contentPanel.Controls[0].Size = new System.Drawing.Size(contentPanel.Width - 6, contentPanel.Height - 6);
            }
        }

        private void buttonUpDown_Click(object sender, EventArgs e)
        {
        }

        private void SourcesBottomView_SizeChanged(object sender, EventArgs e)
        {
        }

        private void tab_Click(object sender, EventArgs e)
        {
            // Click events are sent to the mouse handler with null arguments, which that handler
            // never reads.
            Tabs_MouseClick(sender, null);
        }
        #endregion

        #region UserControl overrides

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only key-down messages trigger tab switching; all other messages go to the base
            // class unchanged.
            if (msg.Msg == WM_KEYDOWN)
            {
                switch (keyData)
                {
                    // Ctrl+Shift+PageUp goes backwards: people and places to media, notes to
                    // people and places, media to notes. Nothing happens while no view is active.
                    case (Keys.Control | Keys.Shift | Keys.PageUp):
                        switch (_activeBottomView)
                        {
                            case ActiveBottomView.PeoplePlaces:
                                tab_Click(tabMedia, EventArgs.Empty);
                                break;
                            case ActiveBottomView.Notes:
                                tab_Click(tabPeoplePlaces, EventArgs.Empty);
                                break;
                            case ActiveBottomView.Media:
                                tab_Click(tabNotes, EventArgs.Empty);
                                break;
                        }
                        break;
                    case (Keys.Control | Keys.Home):
						if (_activeBottomView == ActiveBottomView.None)
                            return base.ProcessKeyMessage(ref msg);
                        return base.ProcessCmdKey(ref msg, keyData);
                }
                // Ctrl+Shift+PageDown goes forwards: people and places to notes, notes to media,
                // media to people and places.
                if (keyData == (Keys.Control | Keys.Shift | Keys.PageDown))
                {
                    switch (_activeBottomView)
                    {
                        case ActiveBottomView.PeoplePlaces:
                            tab_Click(tabNotes, EventArgs.Empty);
                            break;
                        case ActiveBottomView.Notes:
                            tab_Click(tabMedia, EventArgs.Empty);
                            break;
                        case ActiveBottomView.Media:
                            tab_Click(tabPeoplePlaces, EventArgs.Empty);
                            break;
                    }
                }
                // The key still goes to the base class after switching, so it is not marked as
                // handled here.
                return base.ProcessCmdKey(ref msg, keyData);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view owns the presenter created for it, so the presenter is disposed
                // together with the view.
                if (_presenter!=null)
                    _presenter.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private IContainer components;
        private TabButtonWithCount tabNotes;
        private TabButtonWithCount tabPeoplePlaces;
        private TabButtonWithCount tabMedia;
        private Panel3D contentPanel;
        private Button buttonUpDown;
        private ImageList imageListUpDownButton;
        private Label lblMedia;

        /// <summary>
        /// Designer layout: texts, sizes and positions come from the resource file through
        /// ApplyResources. All three tabs send Click to tab_Click, and the people and places tab
        /// starts in the Hot state until ActivateTab resets it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SourcesBottomView));
            buttonUpDown = new Button();
            imageListUpDownButton = new ImageList(components);
            contentPanel = new Panel3D();
            tabNotes = new TabButtonWithCount();
            tabMedia = new TabButtonWithCount();
            tabPeoplePlaces = new TabButtonWithCount();
            lblMedia = new Label();
            SuspendLayout();
            // 
            // buttonUpDown
            // 
            buttonUpDown.Cursor = Cursors.Hand;
            buttonUpDown.FlatAppearance.BorderSize = 0;
            buttonUpDown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            buttonUpDown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(buttonUpDown, "buttonUpDown");
            buttonUpDown.ImageList = imageListUpDownButton;
            buttonUpDown.Name = "buttonUpDown";
            buttonUpDown.TabStop = false;
            buttonUpDown.UseVisualStyleBackColor = true;
            buttonUpDown.Click += new EventHandler(buttonUpDown_Click);
            // 
            // imageListUpDownButton
            // 
            imageListUpDownButton.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imageListUpDownButton, "imageListUpDownButton");
            imageListUpDownButton.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // contentPanel
            // 
            resources.ApplyResources(contentPanel, "contentPanel");
            contentPanel.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
            contentPanel.Draw3D = false;
            contentPanel.GradientBegin = System.Drawing.Color.FromArgb(242, 245, 249);
            contentPanel.GradientEnd = System.Drawing.Color.FromArgb(204, 220, 238);
            contentPanel.Name = "contentPanel";
            contentPanel.Resize += new EventHandler(contentPanel_Resize);
            // 
            // tabNotes
            // 
            tabNotes.Cursor = Cursors.Hand;
            resources.ApplyResources(tabNotes, "tabNotes");
            tabNotes.Name = "tabNotes";
            tabNotes.UseVisualStyleBackColor = false;
            tabNotes.Click += new EventHandler(tab_Click);
            // 
            // tabMedia
            // 
            tabMedia.Cursor = Cursors.Hand;
            resources.ApplyResources(tabMedia, "tabMedia");
            tabMedia.Name = "tabMedia";
            tabMedia.UseVisualStyleBackColor = false;
            tabMedia.Click += new EventHandler(tab_Click);
            // 
            // tabPeoplePlaces
            // 
            tabPeoplePlaces.Cursor = Cursors.Hand;
            resources.ApplyResources(tabPeoplePlaces, "tabPeoplePlaces");
            tabPeoplePlaces.Name = "tabPeoplePlaces";
            tabPeoplePlaces.State = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
            tabPeoplePlaces.UseVisualStyleBackColor = false;
            tabPeoplePlaces.Click += new EventHandler(tab_Click);
            // 
            // lblMedia
            // 
            resources.ApplyResources(lblMedia, "lblMedia");
            lblMedia.Name = "lblMedia";
            // 
            // SourcesBottomView
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(lblMedia);
            Controls.Add(tabPeoplePlaces);
            Controls.Add(buttonUpDown);
            Controls.Add(contentPanel);
            Controls.Add(tabNotes);
            Controls.Add(tabMedia);
            resources.ApplyResources(this, "$this");
            Name = "SourcesBottomView";
            SizeChanged += new EventHandler(SourcesBottomView_SizeChanged);
            ResumeLayout(false);
        }
        #endregion
    }
}
