/*
 * Lays out the sources workspace: Run creates the host view and five child views, places them in
 * named workspaces, and wires mouse, paint, size and splitter events on the host's three split
 * containers. splitContainer1 sizes the left index pane, splitContainer2 the right pane and
 * splitContainer3 the bottom panel. The left and bottom panes open and close when their painted
 * icons are clicked, and double-clicking a grip resets that pane's size. Sizes and open states
 * live in Properties.Settings.Default, where -1 means no saved size and selects a computed
 * default, and they are reapplied on each activation. Shared flags tell the SplitterMoved handlers
 * whether a move came from the user and should be saved, or came from this controller.
 */
using System;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

using System.Drawing;
using System.Windows.Forms;
using FTM.UI.Common;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// SourcesController sets up the sources workspace views and handles their splitters.
    /// </summary>
    public class SourcesController : WorkItemController
    {
        /// <summary>
        /// Host view that owns the three split containers and the four deck workspaces. It is
        /// created in AddViews, and every handler below dereferences it.
        /// </summary>
        private SourceCollectionView _view;
        private SourcesButtonPanel sourcesButtonPanel;
        private EditSourceView _editSourceView;
        private SourcesListView _listView;
        private SourcesBottomView _bottomView;
        private SourceListCollectionView _collectionView;

        //Add tooltip
        private ToolTip tooltip;
        /// <summary>
        /// Kind of tooltip currently shown, shared by all three split containers. MouseMove
        /// handlers show a tooltip only when this differs from the kind wanted and _tooltipShowing
        /// is false, so it appears once rather than on every mouse move. Leave and SplitterMoved
        /// handlers reset it to None.
        /// </summary>
        private SliderTooltipType tooltipType;
        private bool _tooltipShowing = false;

        /// <summary>
        /// True while this controller moves a splitter itself (icon toggle, snap-closed or tab
        /// press), so the SplitterMoved handlers do not store those moves as user sizes. Each place
        /// that sets it resets it to false after its own moves.
        /// </summary>
        private bool _bSlamming = false;
        /// <summary>
        /// Both initialized flags are raised only at the end of WorkItem_Activated. Until then the
        /// SplitterMoved handlers ignore the moves made during layout. splitContainer1's handler
        /// reads _splitter2Initialized, and both it and splitContainer2's handler clear that flag
        /// briefly while they restore a saved distance.
        /// </summary>
        private bool _splitter3Initialized = false;
        private bool _splitter2Initialized = false;
        /// <summary>
        /// Raised by MouseDown on the matching container to mark the next SplitterMoved as a user
        /// drag whose size is to be stored. Double-clicking a grip clears the flag, and the right
        /// and bottom flags are also cleared once their move has been handled.
        /// </summary>
        private bool _userChangedBottom = false;
        private bool _userChangedRight = false;
        private bool _userChangedLeft = false;
        /// <summary>
        /// One flag serves both splitContainer1 and splitContainer2, so while either SplitterMoved
        /// handler is running, a SplitterMoved from the other container returns at once as well.
        /// </summary>
        private bool _handlingSplitterMoved = false; // Paranoid control: Flag to prevent re-entering splitterMoved event handlers.

        #region Events fired by this workitem and its views...
        /// <summary>
        /// Fires FocusSourceCollectionView to set focus to View
        /// </summary>
        [EventPublication("FocusSourceCollectionView")]
        public event System.EventHandler<System.EventArgs> FocusSourceCollectionView;

        /// <summary>
        /// Fires FocusSourceEditView to set focus to View
        /// </summary>
        [EventPublication("FocusSourceEditView")]
        public event System.EventHandler<System.EventArgs> FocusSourceEditView;

        /// <summary>
        /// Fires FocusSourceTabView to set focus to View
        /// </summary>
        [EventPublication("FocusSourceTabView")]
        public event System.EventHandler<System.EventArgs> FocusSourceTabView;

        /// <summary>
        /// Fires FocusSourceListView to set focus to View
        /// </summary>
        [EventPublication("FocusSourceListView")]
        public event System.EventHandler<System.EventArgs> FocusSourceListView;

        [EventPublication("SourceCitationSelected")]
#pragma warning disable 67

        public event System.EventHandler<FTM.Shared.EventArgs<ICitation>> SourceCitationSelected;
#pragma warning restore 67
        #endregion

        /// <summary>
        /// One ToolTip instance is reused for every splitter. Starting at None lets the first hover
        /// show a tooltip.
        /// </summary>
        public SourcesController()
        {
            tooltip = new ToolTip();
            tooltipType = SliderTooltipType.None;
        }

        /// <summary>
        /// The activation handlers are attached before AddViews creates _view. The help keyword and
        /// HelpRequested handler come after it because both need _view.
        /// </summary>
        public override void Run()
        {
            WorkItem.Activated += WorkItem_Activated;
            WorkItem.Deactivated += WorkItem_Deactivated;

            AddViews();

            HelpUtility.SetHelpKeyword(this._view,
                @"z_CS_Help\the_sources_workspace.htm");

            this._view.HelpRequested += new HelpEventHandler(HelpUtility.HandleHelpRequested);
        }

        /// <summary>
        /// The view is disabled and hidden only when workspace switching is off. In workspace mode
        /// it is left alone, and WorkItem_Activated shows it again in MainWorkspace.
        /// </summary>
        private void WorkItem_Deactivated(object sender, EventArgs e)
        {
            if (FTMApplicationContext.IsUsingWorkspaceEnabled == false)
            {
                this._view.Enabled = false;
                this._view.Visible = false;
            }
        }

        /// <summary>
        /// Reapplies the saved layout on every activation. The four deck workspaces are hidden
        /// while the splitter distances are set and made visible again at the end. The initialized
        /// flags are raised only after all three containers are positioned, so the SplitterMoved
        /// events fired during this layout are not saved as user sizes.
        /// </summary>
        private void WorkItem_Activated(object sender, EventArgs e)
        {

            this._view.deckWorkspaceLeft.Visible = false;
            this._view.deckWorkspaceCenter.Visible = false;
            this._view.deckWorkspaceCenterBottom.Visible = false;
            this._view.deckWorkspaceRight.Visible = false;

            if (FTMApplicationContext.IsUsingWorkspaceEnabled == false)
            {
                this._view.Enabled = true;
                this._view.Visible = true;
            }
            else
            {
                // In workspace mode the view is shown again in MainWorkspace instead of only being
                // re-enabled.
                this.WorkItem.Workspaces["MainWorkspace"].Show(this._view);
            }

            _view.Focus();


            // A closed index pane is represented by distance 0. An open one gets its saved
            // distance, or keeps its current distance when none is saved (-1).
            if (Properties.Settings.Default.IsSourceIndexOpen == false)
            {
                if (_view.splitContainer1.SplitterDistance != 0) { _view.splitContainer1.SplitterDistance = 0; }
            }
            else
            {
                if (Properties.Settings.Default.SourceIndexSplitDistance != -1)
                {
                    _view.splitContainer1.SplitterDistance = Properties.Settings.Default.SourceIndexSplitDistance;
                }
            }

            // A closed bottom panel leaves only Panel2MinSize, which AddViews sets to 24, so
            // Height 700 gives distance 676. The val > -1 check skips containers shorter than that
            // minimum.
            if (Properties.Settings.Default.IsSourceBottomPanelOpen == false)
            {
                var val = _view.splitContainer3.Height - _view.splitContainer3.Panel2MinSize;
                if (val > -1) { _view.splitContainer3.SplitterDistance = val; }
            }
            else
            {
                // SourceBottomPanelSize holds the Panel2 height, so the distance is Height minus
                // that value: Height 700 with size 200 gives 500. With no saved size, the
                // height-based default is applied.
                if (Properties.Settings.Default.SourceBottomPanelSize > -1)
                {
                    var val = _view.splitContainer3.Height - Properties.Settings.Default.SourceBottomPanelSize;
                    if (val > -1) { _view.splitContainer3.SplitterDistance = val; }
                }
                else
                {
                    SetInitialBottomPanelSpiltDistance();
                }
            }

            // SourceCollectionVerticalPanelSize holds the right pane width (Panel2.Width), which
            // is turned into a distance from the container width. If applying it throws, the catch
            // falls back to the default width.
            if (Properties.Settings.Default.SourceCollectionVerticalPanelSize > -1)
            {
                try
                {
                    var val = _view.splitContainer2.Width
                        - Properties.Settings.Default.SourceCollectionVerticalPanelSize;
                    if (val > -1) { _view.splitContainer2.SplitterDistance = val; }
                }
                catch
                {
                    // The default right pane is 27% of the whole view width, capped at 600, and is
                    // applied only when it is narrower than splitContainer2. View 1200 gives 324,
                    // so a 900-wide container gets distance 576; view 3000 gives 810, which is
                    // capped to 600.
                    var rightPanelWidth = _view.Width * 0.27;
                    if (rightPanelWidth > 600) { rightPanelWidth = 600; }
                    if ((int)rightPanelWidth < _view.splitContainer2.Width)
                    {
                        var val = _view.splitContainer2.Width - (int)rightPanelWidth;
                        if (val > -1) { _view.splitContainer2.SplitterDistance = val; }
                    }
                }
            }
            else
            {
                var rightPanelWidth = _view.Width * 0.27;
                if (rightPanelWidth > 600) { rightPanelWidth = 600; }
                if ((int)rightPanelWidth < _view.splitContainer2.Width)
                {
                    var val = _view.splitContainer2.Width - (int)rightPanelWidth;
                    if (val > -1) { _view.splitContainer2.SplitterDistance = val; }
                }
            }
            // From here on, SplitterMoved handlers treat moves as candidates for saving or
            // restoring.
            _splitter3Initialized = true;
            _splitter2Initialized = true;

            // Lowered only after the right pane's distance has been applied during layout.
            _view.splitContainer2.Panel2MinSize = 5;

            this._view.deckWorkspaceLeft.Visible = true;
            this._view.deckWorkspaceCenter.Visible = true;
            this._view.deckWorkspaceCenterBottom.Visible = true;
            this._view.deckWorkspaceRight.Visible = true;
        }


        /// <summary>
        /// Each view is created through WorkItem.Items.AddNew and shown in a workspace looked up by
        /// name. _view is created first but shown in MainWorkspace last, after every splitter
        /// handler is attached. The print and share buttons are enabled when the button panel is
        /// created.
        /// </summary>
        private void AddViews()
        {
            _view = WorkItem.Items.AddNew<SourceCollectionView>();

            sourcesButtonPanel = WorkItem.Items.AddNew<SourcesButtonPanel>();
            this.sourcesButtonPanel._SourcesButtonPanel.buttonPrint.Enabled = true;
            this.sourcesButtonPanel._SourcesButtonPanel.buttonShare.Enabled = true;
            WorkItem.Workspaces["DeckWorkspaceTopRight"].Show(this.sourcesButtonPanel);

            _editSourceView = WorkItem.Items.AddNew<EditSourceView>();
            WorkItem.Workspaces["DeckWorkspaceRight"].Show(_editSourceView);

            _collectionView = WorkItem.Items.AddNew<SourceListCollectionView>();
            WorkItem.Workspaces["DeckWorkspaceCenter"].Show(_collectionView);

            _bottomView = WorkItem.Items.AddNew<SourcesBottomView>();
            WorkItem.Workspaces["DeckWorkspaceCenterBottom"].Show(_bottomView);

            _listView = WorkItem.Items.AddNew<SourcesListView>();
            WorkItem.Workspaces["DeckWorkspaceLeft"].Show(_listView);

            this._view._TabButtonSecondary.Visible = false;
            this._view._TabButtonPrimary.Text = Properties.Resources.CollectionTabLabel;
            this._view._TabButtonPrimary.Width = 100;

            // Every splitter handler is attached here, once per Run call; attaching a second time
            // would run each handler twice per event.
            _view.splitContainer1.MouseDown += this.splitContainer1_MouseDown;
            _view.splitContainer1.MouseMove += this.splitContainer1_MouseMove;
            _view.splitContainer1.MouseLeave += this.splitContainer1_MouseLeave;
            _view.splitContainer1.Paint += this.splitContainer1_Paint;
            _view.splitContainer1.SizeChanged += this.splitContainer1_SizeChanged;
            _view.splitContainer1.SplitterMoved += this.splitContainer1_SplitterMoved;
            _view.splitContainer1.MouseDoubleClick += this.splitContainer1_MouseDoubleClick;
            _view.splitContainer2.Paint += this.splitContainer2_Paint;
            _view.splitContainer2.MouseMove += this.splitContainer2_MouseMove;
            _view.splitContainer2.MouseDown += this.splitContainer2_MouseDown;
            _view.splitContainer2.SplitterMoved += this.splitContainer2_SplitterMoved;
            _view.splitContainer2.MouseLeave += this.splitContainer2_MouseLeave;
            _view.splitContainer2.SizeChanged += this.splitContainer2_SizeChanged;
            _view.splitContainer2.MouseDoubleClick += this.splitContainer2_MouseDoubleClick;
            _view.splitContainer3.Paint += this.splitContainer3_Paint;
            _view.splitContainer3.MouseDown += this.splitContainer3_MouseDown;
            _view.splitContainer3.MouseMove += this.splitContainer3_MouseMove;
            _view.splitContainer3.SplitterMoved += this.splitContainer3_SplitterMoved;
            _view.splitContainer3.MouseLeave += this.splitContainer3_MouseLeave;
            _view.splitContainer3.SizeChanged += this.splitContainer3_SizeChanged;
            _view.splitContainer3.MouseDoubleClick += this.splitContainer3_MouseDoubleClick;
            // 24 pixels is the height the bottom panel keeps when collapsed; every collapse below
            // sets the distance to Height minus this value.
            _view.splitContainer3.Panel2MinSize = 24;
            _view.splitContainer2.Panel1.Padding = new Padding(0, 0, 0, 0);

            this.WorkItem.Workspaces["MainWorkspace"].Show(_view);
        }

        #region ProgramSettingsChange - listener
        /// <summary>
        /// This event handler processes the change in program setting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // Passes the changed setting straight on to the host view.
            this._view.PreferencesChanged(e.Data);
        }

        #endregion ProgramSettingsChange - listener

        /// <summary>
        /// This event handler processes user selection of Sources Bottom Panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        [EventSubscription("SourceDetailsBottomPanelTabPressed", ThreadOption.UserInterface)]
        public void OnSourceDetailsBottomPanelTabPressed(object sender, System.EventArgs eventArgs)
        {
            // This only opens the bottom panel. When the panel is closed, it restores the saved
            // height and flips the flag to open; when it is already open, nothing changes. With no
            // saved size (-1) the distance is left as it is, but the flag still flips. _bSlamming
            // keeps the resulting SplitterMoved from being saved.
            this._bSlamming = true;

            if (Properties.Settings.Default.IsSourceBottomPanelOpen == false)
            {
                if (Properties.Settings.Default.SourceBottomPanelSize > -1)
                {
                    _view.splitContainer3.SplitterDistance = _view.splitContainer3.Height - Properties.Settings.Default.SourceBottomPanelSize;
                }
                _view.splitContainer3.Invalidate();
                Properties.Settings.Default.IsSourceBottomPanelOpen = !Properties.Settings.Default.IsSourceBottomPanelOpen;
            }
            this._bSlamming = false;
        }

        #region Event Subscription to move focus to UI Components

        /// <summary>
        /// This event handler processes Focus request forUI Component in Workspace Center
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// 
        [EventSubscription("FocusCollectionWorkspaceCenter", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceCenter(object sender, System.EventArgs eventArgs)
        {
            // These four subscriptions republish broker focus requests for the centre, right,
            // bottom and left workspaces under source-specific topics, passing null event args.
            OnFocusSourceCollectionView(null);
        }

        /// <summary>
        /// This event handler processes Focus request forUI Component in Workspace Right
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// 
        [EventSubscription("FocusCollectionWorkspaceRight", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceRight(object sender, System.EventArgs eventArgs)
        {
            OnFocusSourceEditView(null);
        }

        /// <summary>
        /// This event handler processes Focus request forUI Component in Workspace Bottom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// 
        [EventSubscription("FocusCollectionWorkspaceBottom", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceBottom(object sender, System.EventArgs eventArgs)
        {
            OnFocusSourceTabView(null);
        }

        /// <summary>
        /// This event handler processes Focus request forUI Component in Workspace Left
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// 
        [EventSubscription("FocusCollectionWorkspaceLeft", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceLeft(object sender, System.EventArgs eventArgs)
        {
            OnFocusSourceListView(null);
        }
        #endregion Event Subscription to move focus to UI Components

        #region Event Publication to move focus to UI Components

        /// <summary>
        /// Raised only when there is a subscriber and this work item is active, so focus requests
        /// do not reach the source views while the work item is not active.
        /// </summary>
        protected virtual void OnFocusSourceCollectionView(System.EventArgs eventArgs)
        {
            if (this.FocusSourceCollectionView != null && WorkItem.Status == WorkItemStatus.Active)
            {
                FocusSourceCollectionView(this, eventArgs);
            }
        }

        protected virtual void OnFocusSourceEditView(System.EventArgs eventArgs)
        {
            if (this.FocusSourceEditView != null && WorkItem.Status == WorkItemStatus.Active)
            {
                FocusSourceEditView(this, eventArgs);
            }
        }

        protected virtual void OnFocusSourceTabView(System.EventArgs eventArgs)
        {
            if (this.FocusSourceTabView != null && WorkItem.Status == WorkItemStatus.Active)
            {
                FocusSourceTabView(this, eventArgs);
            }
        }

        protected virtual void OnFocusSourceListView(System.EventArgs eventArgs)
        {
            if (this.FocusSourceListView != null && WorkItem.Status == WorkItemStatus.Active)
            {
                FocusSourceListView(this, eventArgs);
            }
        }
        #endregion Event Publication to move focus to UI Components

        #region Events handling for the left hand panel
        /// <summary>
        /// Any press marks later moves of this splitter as user-made. Presses within the icon's
        /// height from the top toggle the index: when open, the current distance is saved and the
        /// pane collapses to 0; when closed, SourceIndexSplitDistance is restored. _bSlamming spans
        /// the moves and the repaint so SplitterMoved does not save the 0.
        /// </summary>
        private void splitContainer1_MouseDown(object sender, MouseEventArgs e)
        {
            _userChangedLeft = true;
            // Toggle the collapsed states of the panes when the user moves the splitter to 0 or 
            // the 'show' icon.
            if (e.Y <= GlobalResources.vertical_splitter_hide.Height)
            {
                _bSlamming = true;
                if (Properties.Settings.Default.IsSourceIndexOpen)
                {
                    Properties.Settings.Default.SourceIndexSplitDistance = _view.splitContainer1.SplitterDistance;
                    if (_view.splitContainer1.SplitterDistance != 0) { _view.splitContainer1.SplitterDistance = 0; }
                }
                else
                {
                    // Remembered split position is restored here.
                    _view.splitContainer1.SplitterDistance = Properties.Settings.Default.SourceIndexSplitDistance;
                }
                _view.splitContainer1.Invalidate();
                Properties.Settings.Default.IsSourceIndexOpen =
                    !Properties.Settings.Default.IsSourceIndexOpen;
                _bSlamming = false;
            }
        }

        /// <summary>
        /// Picks the hide or show icon by IsSourceIndexOpen and draws it at the top of the
        /// splitter, one pixel in from its left edge. The centred grip is drawn only when the
        /// splitter is taller than five grip heights, so a 10-pixel grip needs a splitter over 50
        /// pixels high.
        /// </summary>
        private void splitContainer1_Paint(object sender, PaintEventArgs e)
        {
            Image imageTab = Properties.Settings.Default.IsSourceIndexOpen ? GlobalResources.vertical_splitter_hide :
                    GlobalResources.vertical_splitter_show;

            Rectangle r = this._view.splitContainer1.SplitterRectangle;
            r.X = r.X + 1; //padding for the splitter line width
            r.Width = imageTab.Width;
            r.Height = imageTab.Height;
            e.Graphics.DrawImage(imageTab, r);

            Image gripImage = GlobalResources.vertical_split_grip;
            if (this._view.splitContainer1.SplitterRectangle.Height > gripImage.Height * 5)
            {
                Rectangle rs = this._view.splitContainer1.SplitterRectangle;
                rs.X = rs.X + ((rs.Width - gripImage.Width) / 2);
                rs.Y = rs.Y + ((rs.Height - gripImage.Height) / 2);
                rs.Width = gripImage.Width;
                rs.Height = gripImage.Height;
                e.Graphics.DrawImage(gripImage, rs);
            }
        }

        /// <summary>
        /// Over the icon area inside the splitter strip, the cursor becomes a hand and the
        /// open/close tooltip appears to the right of the splitter top. Anywhere else the cursor
        /// resets and any tooltip is hidden.
        /// </summary>
        private void splitContainer1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Y <= GlobalResources.vertical_splitter_hide.Height && _view.splitContainer1.SplitterRectangle.Contains(e.Location))
            {
                _view.splitContainer1.Cursor = Cursors.Hand;
                Rectangle r = this._view.splitContainer1.SplitterRectangle;
                if (SliderTooltipType.OpenClosePanel != tooltipType &&
                    _tooltipShowing == false)
                {
                    _tooltipShowing = true;
                    this.tooltip.Show(GlobalStrings.TT_OpenCloseLeftPanel, _view.splitContainer1, r.X + r.Width, r.Y);
                    tooltipType = SliderTooltipType.OpenClosePanel;
                }
            }
            else
            {
                _view.splitContainer1.Cursor = Cursors.Default;
                if (tooltipType != SliderTooltipType.None)
                {
                    _tooltipShowing = false;
                    this.tooltip.Hide(_view.splitContainer1);
                    tooltipType = SliderTooltipType.None;
                }
            }
        }

        /// <summary>
        /// Resets the cursor and clears the shared tooltip state so the next hover can show a
        /// tooltip again.
        /// </summary>
        private void splitContainer1_MouseLeave(object sender, EventArgs e)
        {
            _view.splitContainer1.Cursor = Cursors.Default;
            if (tooltipType != SliderTooltipType.None)
            {
                _tooltipShowing = false;
                this.tooltip.Hide(_view.splitContainer1);
                tooltipType = SliderTooltipType.None;
            }
        }

        /// <summary>
        /// Skipped while the parent form is minimized, so the shrunken size cannot set a distance.
        /// The default is applied only when no distance is saved and the index is open: 25% of the
        /// view width capped at 200, so width 600 gives 150 and width 1000 gives 250, which is
        /// capped to 200. All three containers are repainted so their icons and grips follow the
        /// new size.
        /// </summary>
        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (-1 == Properties.Settings.Default.SourceIndexSplitDistance && Properties.Settings.Default.IsSourceIndexOpen)
            {
                double val = 0.0;
                if (Properties.Settings.Default.SourceIndexSplitDistance == -1)
                {
                    val = _view.Width * 0.25;
                }
                else
                {
                    val = Properties.Settings.Default.SourceIndexSplitDistance;
                }
                if (val > 200) { val = 200.0; }
                if (Properties.Settings.Default.IsSourceIndexOpen && _view.Width > 0)
                {
                    _view.splitContainer1.SplitterDistance = (int)val;
                }
            }
            _view.splitContainer1.Invalidate();
            _view.splitContainer2.Invalidate();
            _view.splitContainer3.Invalidate();
        }
        #endregion Events handling for the left hand panel

        #region Events handling for the middle panel
        /// <summary>
        /// Ignores toggle moves and moves made while any SplitterMoved handler is running. After
        /// layout, a user move saves the new distance. Otherwise a saved distance is reapplied,
        /// with _splitter2Initialized cleared during the set. Any exception is swallowed, and the
        /// re-entry flag is always cleared in finally.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (false == this._bSlamming && false == this._handlingSplitterMoved) // If we're not re-entering
            {
                this._handlingSplitterMoved = true;
                try
                {
                    if (false == this._bSlamming && this._splitter2Initialized) // If we're not re-entering AND
                    {
                        if (this._splitter2Initialized && this._userChangedLeft) // If this is a user-initiated splitter move
                        {
                            Properties.Settings.Default.SourceIndexSplitDistance = _view.splitContainer1.SplitterDistance;
                        }
                        else if (Properties.Settings.Default.SourceIndexSplitDistance > -1)
                        {
                            // Raising this here means every later move of this splitter is saved
                            // as a user size.
                            this._userChangedLeft = true;
                            this._splitter2Initialized = false;
                            this._view.splitContainer1.SplitterDistance = Properties.Settings.Default.SourceIndexSplitDistance;
                            this._splitter2Initialized = true;
                        }
                    }

                    _tooltipShowing = false;
                    this.tooltip.Hide(_view.splitContainer1);
                    tooltipType = SliderTooltipType.None;
                }
                catch
                {

                }
                finally
                {
                    this._handlingSplitterMoved = false;
                }
            }
        }
        /// <summary>
        /// A double-click inside the grip band resets the index. The band runs from one grip height
        /// above the splitter midpoint to half a grip height below it: a 400-high splitter with a
        /// 20-high grip needs e.Y between 180 and 210. The saved distance becomes -1 and the
        /// default (25% of width, max 200) is applied. If the index was closed or the view has no
        /// width, IsSourceIndexOpen is flipped first.
        /// </summary>
        private void splitContainer1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            double val = 0.0;
            var checkVal = _view.splitContainer1.SplitterRectangle.Height / 2;
            if ((e.Y < checkVal + GlobalResources.vertical_split_grip.Height / 2) && (e.Y > checkVal - GlobalResources.vertical_split_grip.Height))
            {
                _userChangedLeft = false;
                Properties.Settings.Default.SourceIndexSplitDistance = -1;

                val = _view.Width * 0.25;
                if (val > 200) { val = 200.0; }
                if (Properties.Settings.Default.IsSourceIndexOpen && _view.Width > 0)
                {
                    _view.splitContainer1.SplitterDistance = (int)val;
                }
                else
                {
                    Properties.Settings.Default.IsSourceIndexOpen = !Properties.Settings.Default.IsSourceIndexOpen;
                    _view.splitContainer1.SplitterDistance = (int)val;
                }
                _view.splitContainer1.Invalidate();
            }
        }

        /// <summary>
        /// Skipped while minimized. With no saved right pane width, the default (27% of view width,
        /// capped at 600) is reapplied on every resize; a saved width is not touched here. All
        /// three containers are repainted.
        /// </summary>
        private void splitContainer2_SizeChanged(object sender, EventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (Properties.Settings.Default.SourceCollectionVerticalPanelSize == -1)
            {
                double val = _view.Width * 0.27;
                if (val > 600) val = 600;
                if ((int)val < _view.splitContainer2.Width)
                {
                    _view.splitContainer2.SplitterDistance = _view.splitContainer2.Width - (int)val;
                }
            }
            _view.splitContainer1.Invalidate();
            _view.splitContainer2.Invalidate();
            _view.splitContainer3.Invalidate();
        }
        /// <summary>
        /// Uses the same grip band test as splitContainer1. It clears the saved width to -1 and
        /// drops _userChangedRight so the reset move is not stored, then applies the default width
        /// only when the container is at least that wide.
        /// </summary>
        private void splitContainer2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            double val = 0.0;
            var checkVal = _view.splitContainer2.SplitterRectangle.Height / 2;
            if ((e.Y < checkVal + GlobalResources.vertical_split_grip.Height / 2) && (e.Y > checkVal - GlobalResources.vertical_split_grip.Height))
            {
                _userChangedRight = false;
                Properties.Settings.Default.SourceCollectionVerticalPanelSize = -1;

                val = _view.Width * 0.27;
                if (val > 600) { val = 600; }
                if (_view.Width > 0 && _view.splitContainer2.Width >= (int)val)
                {
                    _view.splitContainer2.SplitterDistance = _view.splitContainer2.Width - (int)val;
                }
                _view.splitContainer2.Invalidate();
            }
        }

        /// <summary>
        /// Resets the cursor and clears the shared tooltip state for the right splitter.
        /// </summary>
        private void splitContainer2_MouseLeave(object sender, EventArgs e)
        {
            _view.splitContainer2.Cursor = Cursors.Default;
            if (tooltipType != SliderTooltipType.None)
            {
                _tooltipShowing = false;
                this.tooltip.Hide(_view.splitContainer2);
                tooltipType = SliderTooltipType.None;
            }
        }

        /// <summary>
        /// Unlike splitContainer1's handler, this one checks _bSlamming only inside the re-entry
        /// guard. A user move stores Panel2.Width, the right pane width rather than the distance,
        /// then clears _userChangedRight so only the drag after a press is saved. Any other move
        /// pins the right pane back to its saved width when that fits: saved 300 in a 1000-wide
        /// container gives distance 700.
        /// </summary>
        private void splitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (false == this._handlingSplitterMoved) // If we're not re-entering
            {
                this._handlingSplitterMoved = true;
                try
                {
                    if (!this._bSlamming && this._splitter2Initialized) // If we're not re-entering AND
                    {
                        if (this._splitter2Initialized && this._userChangedRight) // If this is a user-initiated splitter move
                        {
                            Properties.Settings.Default.SourceCollectionVerticalPanelSize = _view.splitContainer2.Panel2.Width;

                            this._userChangedRight = false;
                        }
                        else if (Properties.Settings.Default.SourceCollectionVerticalPanelSize > -1 &&
                            Properties.Settings.Default.SourceCollectionVerticalPanelSize < _view.splitContainer2.Width)
                        {

                            _splitter2Initialized = false;
                            _view.splitContainer2.SplitterDistance =
                                _view.splitContainer2.Width - Properties.Settings.Default.SourceCollectionVerticalPanelSize;
                            _splitter2Initialized = true;
                        }
                    }

                    _tooltipShowing = false;
                    this.tooltip.Hide(_view.splitContainer2);
                    tooltipType = SliderTooltipType.None;
                }
                catch
                {

                }
                finally
                {
                    this._handlingSplitterMoved = false;
                }
            }
        }

        /// <summary>
        /// Marks the next splitContainer2 move as user-made; the flag is cleared once that move has
        /// been saved.
        /// </summary>
        private void splitContainer2_MouseDown(object sender, MouseEventArgs e)
        {
            _userChangedRight = true;
        }

        /// <summary>
        /// The cursor is always VSplit. The resize tooltip is shown only when the pointer is within
        /// the vertical band of the centred grip: a 600-high splitter at Y 0 with a 20-high grip
        /// gives the band 290 to 310.
        /// </summary>
        private void splitContainer2_MouseMove(object sender, MouseEventArgs e)
        {
            _view.splitContainer2.Cursor = Cursors.VSplit;

            Rectangle r = this._view.splitContainer2.SplitterRectangle;
            r.Y = r.Y + (r.Height - GlobalResources.vertical_split_grip.Height) / 2;
            r.Height = GlobalResources.vertical_split_grip.Height;
            if (r.Y <= e.Y && e.Y <= r.Y + r.Height
                && SliderTooltipType.ResizeRightPanel != tooltipType &&
                _tooltipShowing == false)
            {
                _tooltipShowing = true;
                this.tooltip.Show(GlobalStrings.TT_SizeRightPanel, _view.splitContainer2, r.X + r.Width, r.Y + r.Height);
                tooltipType = SliderTooltipType.ResizeRightPanel;
            }
        }

        /// <summary>
        /// Draws the grip centred in both directions within the splitter rectangle. This splitter
        /// has no open/close icon.
        /// </summary>
        private void splitContainer2_Paint(object sender, PaintEventArgs e)
        {
            Image gripImage = GlobalResources.vertical_split_grip;

            Rectangle r = this._view.splitContainer2.SplitterRectangle;
            r.X = r.X + (r.Width - gripImage.Width) / 2;
            r.Y = r.Y + (r.Height - gripImage.Height) / 2;
            r.Width = gripImage.Width;
            r.Height = gripImage.Height;
            e.Graphics.DrawImage(gripImage, r);
        }
        #endregion Events handling for the middle panel

        #region Events handling for the summary and bottom area

        /// <summary>
        /// Presses within the icon width plus 6 pixels from the left toggle the panel, matching the
        /// 6-pixel offset used in Paint. Closing saves the current Panel2 height only if a size was
        /// already saved, then shrinks the panel to Panel2MinSize. Opening restores the saved
        /// height, or the default when none is saved. Any other press marks the next move as a user
        /// drag.
        /// </summary>
        private void splitContainer3_MouseDown(object sender, MouseEventArgs e)
        {
            // Toggle the collapsed states of the panes when the user moves the splitter to 0 or 
            // the 'show' icon.
            if (e.X <= GlobalResources.horizontal_splitter_hide.Width + 6)
            {
                _bSlamming = true;
                if (Properties.Settings.Default.IsSourceBottomPanelOpen)
                {
                    if (Properties.Settings.Default.SourceBottomPanelSize > -1)
                    {
                        Properties.Settings.Default.SourceBottomPanelSize = _view.splitContainer3.Panel2.Height;
                    }
                    _view.splitContainer3.SplitterDistance = _view.splitContainer3.Height - _view.splitContainer3.Panel2MinSize;
                    _view.Invalidate();
                }
                else
                {
                    if (Properties.Settings.Default.SourceBottomPanelSize > -1)
                    {
                        _view.splitContainer3.SplitterDistance = _view.splitContainer3.Height - Properties.Settings.Default.SourceBottomPanelSize;
                    }
                    else
                    {
                        SetBottomPanelDefaultSize();
                    }
                }
                _view.splitContainer3.Invalidate();
                Properties.Settings.Default.IsSourceBottomPanelOpen =
                    !Properties.Settings.Default.IsSourceBottomPanelOpen;
                _bSlamming = false;
            }
            else
            {
                _userChangedBottom = true;
            }
        }

        /// <summary>
        /// Draws the open/close icon 6 pixels in from the left and centred vertically, then the
        /// split grip centred across the container width. rr.X is computed from the width alone,
        /// without the rectangle's X offset.
        /// </summary>
        private void splitContainer3_Paint(object sender, PaintEventArgs e)
        {
            Image imageTab = Properties.Settings.Default.IsSourceBottomPanelOpen ? GlobalResources.horizontal_splitter_hide :
                    GlobalResources.horizontal_splitter_show;

            Rectangle r = this._view.splitContainer3.SplitterRectangle;
            r.X = r.X + 6;
            r.Y = r.Y + (r.Height - imageTab.Height) / 2;
            r.Width = imageTab.Width;
            r.Height = imageTab.Height;
            e.Graphics.DrawImage(imageTab, r);

            // Drawing center grip
            Image gripImage = GlobalResources.split_grip;

            Rectangle rr = this._view.splitContainer3.SplitterRectangle;
            rr.X = (rr.Width - gripImage.Width) / 2;
            rr.Y = rr.Y + (rr.Height - gripImage.Height) / 2;
            rr.Width = gripImage.Width;
            rr.Height = gripImage.Height;
            e.Graphics.DrawImage(gripImage, rr);
        }

        /// <summary>
        /// Over the left icon area, the cursor becomes a hand and the open/close tooltip appears.
        /// Elsewhere the cursor is HSplit, and the resize tooltip appears only inside the centred
        /// grip's horizontal band. r.Y is moved up 5 pixels and each tooltip is placed 20 above
        /// that, so it shows 25 pixels above the splitter top.
        /// </summary>
        private void splitContainer3_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.X <= GlobalResources.horizontal_splitter_hide.Width)
            {
                _view.splitContainer3.Cursor = Cursors.Hand;
                Rectangle r = this._view.splitContainer3.SplitterRectangle;
                r.Y = r.Y - 5;
                if (SliderTooltipType.OpenCloseBottomPanel != tooltipType &&
                    _tooltipShowing == false)
                {
                    _tooltipShowing = true;
                    this.tooltip.Show(GlobalStrings.TT_OpenCloseBottomPanel, _view.splitContainer3, r.X, r.Y - 20);
                    tooltipType = SliderTooltipType.OpenCloseBottomPanel;
                }
            }
            else
            {
                _view.splitContainer3.Cursor = Cursors.HSplit;
                Rectangle r = this._view.splitContainer3.SplitterRectangle;
                r.Y = r.Y - 5;
                r.X = r.X + (r.Width - GlobalResources.split_grip.Width) / 2;
                r.Width = GlobalResources.split_grip.Width;
                if (r.X <= e.X && e.X <= r.X + r.Width
                    && SliderTooltipType.ResizeBottomPanel != tooltipType && _tooltipShowing == false)
                {
                    _tooltipShowing = true;
                    this.tooltip.Show(GlobalStrings.TT_SizeBottomPanel,
                        _view.splitContainer3, r.X, r.Y - 20);
                    tooltipType = SliderTooltipType.ResizeBottomPanel;
                }
            }
        }

        /// <summary>
        /// Resets the cursor and clears the shared tooltip state for the bottom splitter.
        /// </summary>
        private void splitContainer3_MouseLeave(object sender, EventArgs e)
        {
            _view.splitContainer3.Cursor = Cursors.Default;
            if (tooltipType != SliderTooltipType.None)
            {
                _tooltipShowing = false;
                this.tooltip.Hide(_view.splitContainer3);
                tooltipType = SliderTooltipType.None;
            }
        }

        /// <summary>
        /// Acts only on user drags made after layout. Tooltip state is reset on every call,
        /// including ignored moves.
        /// </summary>
        private void splitContainer3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (this._bSlamming == false && this._splitter3Initialized && this._userChangedBottom)
            {
                // A drag that leaves the bottom panel under 45 pixels snaps it shut to
                // Panel2MinSize and marks it closed; _bSlamming stops that snap from being handled
                // as another drag.
                if (_view.splitContainer3.Panel2.Height < 45)
                {
                    _bSlamming = true;
                    _view.splitContainer3.SplitterDistance = _view.splitContainer3.Height - _view.splitContainer3.Panel2MinSize;
                    _view.Invalidate();
                    Properties.Settings.Default.IsSourceBottomPanelOpen = false;
                    _bSlamming = false;
                }
                else
                {
                    Properties.Settings.Default.IsSourceBottomPanelOpen = true;
                }
                _view.splitContainer3.Invalidate();

                // Only heights over 46 are saved, so a snapped panel keeps its last saved size for
                // reopening. Clearing _userChangedBottom afterwards makes later programmatic moves
                // skip this block.
                if (this._splitter3Initialized && this._userChangedBottom)
                {
                    if (_view.splitContainer3.Panel2.Height > 46)
                    {
                        Properties.Settings.Default.SourceBottomPanelSize = _view.splitContainer3.Panel2.Height;
                    }
                }
                else if (Properties.Settings.Default.IsSourceBottomPanelOpen && Properties.Settings.Default.SourceBottomPanelSize > -1)
                {
                    this._view.splitContainer3.SplitterDistance = this._view.splitContainer3.Height - Properties.Settings.Default.SourceBottomPanelSize;
                }
                _userChangedBottom = false;
            }
            _tooltipShowing = false;
            this.tooltip.Hide(_view.splitContainer3);
            tooltipType = SliderTooltipType.None;
        }


        /// <summary>
        /// Called from WorkItem_Activated when the bottom panel is open with no saved size. It
        /// applies the same height-based default as SetBottomPanelDefaultSize, but only while
        /// SourceBottomPanelSize is -1, and it does not repaint.
        /// </summary>
        private void SetInitialBottomPanelSpiltDistance()
        {
            int height = _view.splitContainer3.Height;
            int result = 0;
            if (-1 == Properties.Settings.Default.SourceBottomPanelSize)
            {
                if (height < 300)
                {
                    result = (int)(height - (height / 1.5));
                }
                else if (height < 500)
                {
                    result = (int)(height - (height / 1.75));
                }
                else if (height < 600)
                {
                    result = (int)(height - (height / 1.75));
                }
                else if (height < 700)
                {
                    result = (int)(height - (height / 2.0));
                }
                else if (height < 800)
                {
                    result = (int)(height - (height / 2.0));
                }
                else
                {
                    result = (int)(height - (height / 2.25));
                }
                _view.splitContainer3.SplitterDistance = result;
            }
        }
        /// <summary>
        /// Skipped while minimized. When the panel is open with no saved size, the default is
        /// recomputed on every resize; all three containers are repainted either way.
        /// </summary>
        private void splitContainer3_SizeChanged(object sender, EventArgs e)
        {
            if (_view != null && _view.ParentForm != null && _view.ParentForm.WindowState == FormWindowState.Minimized)
                return;

            if (-1 == Properties.Settings.Default.SourceBottomPanelSize && Properties.Settings.Default.IsSourceBottomPanelOpen)
            {
                SetBottomPanelDefaultSize();
            }
            _view.splitContainer1.Invalidate();
            _view.splitContainer2.Invalidate();
            _view.splitContainer3.Invalidate();
        }

        /// <summary>
        /// A double-click within half a grip width of the splitter's horizontal centre resets the
        /// panel. With width 800 and a 40-wide grip, e.X must be strictly between 380 and 420. The
        /// saved size is cleared, the user flag is dropped, the default is applied and the panel is
        /// marked open.
        /// </summary>
        private void splitContainer3_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var checkVal = _view.splitContainer3.SplitterRectangle.Width / 2;
            if ((e.X < checkVal + GlobalResources.split_grip.Width / 2) && (e.X > checkVal - GlobalResources.split_grip.Width / 2))
            {
                Properties.Settings.Default.SourceBottomPanelSize = -1;
                _userChangedBottom = false;
                SetBottomPanelDefaultSize();
                Properties.Settings.Default.IsSourceBottomPanelOpen = true;
            }
        }

        /// <summary>
        /// The bottom panel's share of the container shrinks as the container grows: about 67%
        /// below 300, 57% below 600, 50% below 800 and 44% above that. The distance is truncated to
        /// int. Height 240 gives 240 - 160 = 80, height 400 gives 400 - 228.57 = 171, and height
        /// 900 gives 900 - 400 = 500. The container is repainted afterwards.
        /// </summary>
        private void SetBottomPanelDefaultSize()
        {
            int result = 0;
            int height = _view.splitContainer3.Height;
            if (height < 300)
            {
                result = (int)(height - (height / 1.5));
            }
            else if (height < 500)
            {
                result = (int)(height - (height / 1.75));
            }
            else if (height < 600)
            {
                result = (int)(height - (height / 1.75));
            }
            else if (height < 700)
            {
                result = (int)(height - (height / 2.0));
            }
            else if (height < 800)
            {
                result = (int)(height - (height / 2.0));
            }
            else
            {
                result = (int)(height - (height / 2.25));
            }
            _view.splitContainer3.SplitterDistance = result;
            _view.splitContainer3.Invalidate();
        }

        #endregion Events handling for the summary and bottom area

    }
}
