/*
 * Shows citations in a virtual list with a find box, a context menu and a wait overlay, and passes
 * user actions to its presenter. The presenter is injected through Presenter, which also sets the
 * menu items from its read-only state. LoadList then fills the list on the UI thread and selects
 * either the presenter's current source or the first citation. Selections in the list go back to
 * the presenter, which can call SelectSourceItem; _bInSelect stops that call from nesting. Typing
 * in the find box restarts a half-second timer whose tick searches the sorted citation text, while
 * arrow keys move the selection directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Data.Sort;
using FTM.UI.Common;

namespace FTM.UI.SourceModule
{

	/// <summary>
	/// Lists the Source records in a collection of items.
	/// </summary>

	[SmartPart, ToolboxItem(false)]
    public class SourceListCollectionView : UserControl, ISourceListCollectionView
	{
        #region Private Data

        /// <summary>
        /// Debounces typing in the find box: each key press restarts it, so the search runs only
        /// after 500 ms pass with no further key.
        /// </summary>
        private System.Windows.Forms.Timer _delayTimer;
        /// <summary>
        /// Set while SelectSourceItem is moving the selection, so a nested call made during that
        /// move is ignored.
        /// </summary>
        private bool _bInSelect;

        private SourceListCollectionViewPresenter _presenter;

        private System.ComponentModel.IContainer components;
        private SourceListView lstSources;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem deleteSource;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripMenuItem linkSourcePersonPlace;
        private System.Windows.Forms.ToolStripSeparator separator3;
        private System.Windows.Forms.Panel panelBorder2;
        private System.Windows.Forms.ToolStripMenuItem editSource;
        private System.Windows.Forms.ToolStripMenuItem addSource;
        private System.Windows.Forms.Button btnFindPrev;
        private System.Windows.Forms.Button btnFindNext;
        private System.Windows.Forms.TextBox txtFind;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelBorderTop;
        private System.Windows.Forms.Label labelBorderLeft;
        private System.Windows.Forms.Label labelBorderRight;
        private System.Windows.Forms.Label labelBorderBottom;
        private System.Windows.Forms.ToolTip toolTipList;
        private System.Windows.Forms.ToolStripMenuItem copySourceCitationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem replaceSourceCitationToolStripMenuItem;
        private WaitControl waitControl;

        #endregion
        #region Construction

        public SourceListCollectionView()
		{
            InitializeComponent();

		    this._delayTimer = new System.Windows.Forms.Timer { Interval = 500 };
            this._delayTimer.Tick += this.delayTimer_Tick;

		    // Overrides the false set in InitializeComponent, as MultiSelect does below; these
		    // lines must run after InitializeComponent or the designer values would remain.
		    this.lstSources.SelectFirstItemByDefault = true;

			this.lstSources.BunchSelected += this.lstSources_SourceBunchSelected;
            this.lstSources.SelectedIndexChanged += this.lstSources_SelectedIndexChanged;
            this.lstSources.SourceItemSelected += this.lstSources_SourceItemSelected;
		    this.lstSources.MultiSelect = true;

            this.btnFindPrev.Image = GlobalResources.NavStackBackButton;
            this.btnFindNext.Image = GlobalResources.NavStackForwardButton;

            this.SetDisplayColors();
            // Keeps the designer's header text in Tag so LoadList can rebuild the header with a
            // count: with Tag "X" and 12 citations the header reads "X: 12".
            this.lstSources.Columns[0].Tag = this.lstSources.Columns[0].Text;
        }

        void lstSources_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateEnableOfMenuItems();
        }
	
		/// <summary>
		/// May be called off the UI thread; it then reposts itself through BeginInvoke and returns
		/// at once, so the toggle happens later on the UI thread.
		/// </summary>
		public void Wait(bool wait)
		{
			if (InvokeRequired)
			{ 
			   // We're not in the UI thread, so we need to call BeginInvoke
			   BeginInvoke(new Action<bool>(this.Wait), new object[] { wait }); 
			   return;
			}
			ToggleControlStates(!wait);
		
		}

        /// <summary>
        /// When disabling, centers the overlay inside the list, whose child it is: a 400x300 list
        /// and a 100x50 overlay give location (150, 125). The header text is blanked and only
        /// LoadList writes it again.
        /// </summary>
        private void ToggleControlStates(bool enabled)
        {
            this.txtFind.Enabled = enabled;
            this.btnFindPrev.Enabled = enabled;
            this.btnFindNext.Enabled = enabled;

            if (!enabled)
            {
                Point location = new Point(
                    this.lstSources.Width / 2 - this.waitControl.Width / 2,
                    this.lstSources.Height / 2 - this.waitControl.Height / 2);
                this.waitControl.Location = location;
                this.waitControl.Visible = true;
                this.waitControl.BringToFront();

                this.lstSources.Columns[0].Text = string.Empty;
            }
            else
            {
                this.waitControl.Visible = false;
                this.waitControl.SendToBack();
            }
        }

        /// <summary>
        /// Colors are reapplied only when the colors bit is set in the change mask, but the menu
        /// items are reset from the read-only state on every call.
        /// </summary>
        void ISourceListCollectionView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if (( info & ProgramSettingsInfoChanged.SettingsChanged.fColors) != 0)
            {
                SetDisplayColors();
            }
            if (_presenter.IsReadOnly())
            {
                addSource.Enabled = false;
                editSource.Enabled = false;
                deleteSource.Enabled = false;
                linkSourcePersonPlace.Enabled = false;
                copySourceCitationToolStripMenuItem.Enabled = false;
            }
            else
            {
                addSource.Enabled = true;
                editSource.Enabled = true;
                deleteSource.Enabled = true;
                linkSourcePersonPlace.Enabled = true;
                copySourceCitationToolStripMenuItem.Enabled = true;
            }
        }

        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.panelBorder2.BackColor = Settings.Default.ControlDarkColor;

            this.labelBorderTop.BackColor = Settings.Default.GrayTextColor;
            this.labelBorderLeft.BackColor = Settings.Default.GrayTextColor;
            this.labelBorderRight.BackColor = Settings.Default.GrayTextColor;
            this.labelBorderBottom.BackColor = Settings.Default.GrayTextColor;
        }

		/// <summary>
		/// The injector creates a fresh presenter; setting it links it to this view and enables or
		/// disables add, edit, delete and link by read-only state. The copy item is left as it is
		/// here.
		/// </summary>
		[CreateNew]
		public SourceListCollectionViewPresenter Presenter
		{
		    set
		    {
		        this._presenter = value;
		        this._presenter.View = this;

                if (this._presenter.IsReadOnly())
                {
                    this.addSource.Enabled = false;
                    this.editSource.Enabled = false;
                    this.deleteSource.Enabled = false;
                    this.linkSourcePersonPlace.Enabled = false;
                }
                else
                {
                    this.addSource.Enabled = true;
                    this.editSource.Enabled = true;
                    this.deleteSource.Enabled = true;
                    this.linkSourcePersonPlace.Enabled = true;
                }
            }
		}

		/// <summary>
		/// Hands the changed media to the list so it can drop cached items for them.
		/// </summary>
		void ISourceListCollectionView.OnMediaChanged(IList<IMedia> media)
		{
			this.lstSources.ClearCachedItems(media);
		}

        /// <summary>
        /// Uses a blocking Invoke, so the caller waits until the list is filled on the UI thread.
        /// SortedCitations must be set before the selection step, which looks up IDs in it.
        /// </summary>
        void ISourceListCollectionView.LoadList(IList<ICitation> citations, IFtmCitationTextSortedList sorttedCitationText, bool bShowTitle)
		{
            Invoke(new Action(() =>
            {
                this.lstSources.IncludeSourceTitle = bShowTitle;
                this.lstSources.Source = this._presenter.SelectedSource;
                this.lstSources.SortedCitations = sorttedCitationText;
                this.lstSources.UnsortedSourceList = citations;

                this.lstSources.Columns[0].Text = this.lstSources.Columns[0].Tag + ": " + citations.Count;

                // An empty list leaves the selection alone and makes no presenter call.
                if (this.lstSources.UnsortedSourceList.Count <= 0) return;

                // Keeps the presenter's current source if it is still in the sorted list;
                // otherwise falls back to the first unsorted citation.
                if (this._presenter.SelectedSource != null && 
                    this.lstSources.SortedCitations.Contains(this._presenter.SelectedSource.ID))
                {
                    this._presenter.SelectSource(this._presenter.SelectedSource);
                }
                else
                {
                    this._presenter.SelectSource(this.lstSources.UnsortedSourceList[0]);
                }
            }));
		}

		void ISourceListCollectionView.SelectSourceItem(ICitation source)
		{
            // Does nothing if a selection is already in progress, the citation is null or no
            // sorted list is loaded.
            if (!this._bInSelect && source != null && this.lstSources != null  && this.lstSources.SortedCitations != null)
            {
                this._bInSelect = true;
                if (this.lstSources.SortedCitations.Contains(source.ID))
                {
                    // The position in SortedCitations is used as the row index, matching how the
                    // handlers map rows back through GetCitationBySortedIndex.
                    int index = this.lstSources.SortedCitations.IndexOf(source.ID);
                    this.SelectListItem(index);
                }
                this._bInSelect = false;
            }
        }

        /// <summary>
        /// Single-row selection: informs the presenter, then empties the multi-selection collection
        /// so later actions see one citation. The wait cursor covers the presenter call.
        /// </summary>
        void lstSources_SourceItemSelected(object sender, EventArgs<ICitation> e)
        {
            this.Cursor = Cursors.WaitCursor;
            this._presenter.SelectSource(e.Data);
            this._presenter.SelectedCitationCollection = new ICitation[] { };
            this.UpdateEnableOfMenuItems();
			this.Cursor = Cursors.Default;
        }

        void lstSources_SourceBunchSelected(object sender, EventArgs<ICitation[]> e)
        {
            // Stores the selected citations on the presenter; linkSourcePersonPlace_Click checks
            // this collection for more than one entry.
            this._presenter.SelectedCitationCollection = e.Data;
            this.UpdateEnableOfMenuItems();
        }

        #region Event Handling

        #region menu: Delete Source

        /// <summary>
        /// Passes the citation of the first selected row to the presenter, and does nothing with no
        /// selection. The Delete key also reaches this handler, with null EventArgs.
        /// </summary>
        private void deleteSource_Click(object sender, EventArgs e)
		{
		    if (this.lstSources.SelectedIndices.Count == 0) return;

		    ICitation source = this.lstSources.GetCitationBySortedIndex(this.lstSources.SelectedIndices[0]);
            this._presenter.DeleteSource(source);
		}

        #endregion

        private void linkSourcePersonPlace_Click(object sender, EventArgs e)
        {
            // One selected row links that citation; otherwise the presenter's stored collection is
            // linked when it holds more than one. A null collection makes the comparison false, so
            // nothing happens.
            if (1 == this.lstSources.SelectedIndices.Count)
            {
                ICitation source = this.lstSources.GetCitationBySortedIndex(this.lstSources.SelectedIndices[0]);
                
                this._presenter.LinkSourceToPerson(source);
            }
            else if (this._presenter.SelectedCitationCollection?.Length > 1)
            {
                this._presenter.LinkSourcesToPerson();
                }
            }

        private void addSource_Click(object sender, EventArgs e)
        {
            this._presenter.AddSource();
        }

        #region Other Event Handling

        /// <summary>
        /// Also serves the Edit menu item and the Return key. The second test rejects a selected
        /// index beyond the end of the loaded list.
        /// </summary>
        private void lstSources_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstSources.SelectedIndices.Count == 0 ||
                this.lstSources.SelectedIndices[0] >= this.lstSources.UnsortedSourceList.Count)
            {
                return;
            }

            var source = this.lstSources.GetCitationBySortedIndex(this.lstSources.SelectedIndices[0]);
            this._presenter.EditSource(source);
        }

        void lstSources_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.lstSources_DoubleClick(this, null);
            }
        }

        void lstSources_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.deleteSource_Click(this, null);
            }
        }

        /// <summary>
        /// Sets the items each time the menu opens: all need a loaded, non-empty list with a
        /// selection. Edit, copy and replace also need a single row, and replace needs more than
        /// one citation in the data service. Read-only state then disables them all; add is not
        /// touched.
        /// </summary>
        private void contextMenu_Opened(object sender, EventArgs e)
        {
            var hasSourceCitation = this.lstSources?.UnsortedSourceList != null;
            if (hasSourceCitation)
            {
                if (this.lstSources.UnsortedSourceList.Count == 0)
                {
                    hasSourceCitation = false;
                }
            }
            if (hasSourceCitation)
            {
                if ((this.lstSources.SelectedIndices?.Count ?? 0) == 0)
                {
                    hasSourceCitation = false;
            }
            }
            bool multiSelect = this.lstSources.SelectedIndices.Count > 1;
            this.replaceSourceCitationToolStripMenuItem.Enabled = (!multiSelect & hasSourceCitation & this._presenter.DataService.Citations.Count > 1);
            this.editSource.Enabled = hasSourceCitation && !multiSelect;
            this.deleteSource.Enabled = hasSourceCitation;
            this.linkSourcePersonPlace.Enabled = hasSourceCitation;
            this.copySourceCitationToolStripMenuItem.Enabled = hasSourceCitation;

            if (this._presenter.IsReadOnly())
            {
                this.replaceSourceCitationToolStripMenuItem.Enabled = false;
                this.editSource.Enabled = false;
                this.deleteSource.Enabled = false;
                this.linkSourcePersonPlace.Enabled = false;
                this.copySourceCitationToolStripMenuItem.Enabled = false;
            }

            // The delete label switches to the multiple wording when more than one row is
            // selected.
            this.deleteSource.Text = multiSelect ? 
                GlobalStrings.Sources_DeleteMultipleSourceCitation
                : GlobalStrings.Sources_DeleteSourceCitation;
            this.copySourceCitationToolStripMenuItem.Text = GlobalStrings.Sources_CopySourceCitation;
            // Applied after the read-only block, so it can keep copy disabled but never enable it.
            this.copySourceCitationToolStripMenuItem.Enabled &= !multiSelect;
        }

        #endregion

        #endregion
        #endregion

        void ISourceListCollectionView.ReceiveFocus()
        {
            this.lstSources.Focus();
        }

        /// <summary>
        /// Ignores indices out of range, such as the -1 delayTimer_Tick keeps when it does not
        /// search. It also does nothing when no row is selected or the row is already selected, so
        /// it moves an existing selection but never creates one.
        /// </summary>
        private void SelectListItem(int index)
		{
			if (index < 0 || index >= this.lstSources.UnsortedSourceList.Count)
			{
				return;
			}

            if (this.lstSources.SelectedIndices.Count == 0 || this.lstSources.SelectedIndices.Contains(index)) return;

		    this.lstSources.SelectedIndices.Clear();
		    this.lstSources.SelectedIndices.Add(index);
		    this.lstSources.FocusedItem = this.lstSources.Items[index];
		    this.lstSources.EnsureVisible(index);
		    this.lstSources.Invalidate();
		}

		/// <summary>
		/// Nothing happens without a selection. Up and Down move one row within
		/// 0..VirtualListSize-1 and clear the find text; with row 4 selected, Down gives row 5. Any
		/// other key, or Down on the last row, restarts the delay timer.
		/// </summary>
		private void txtFind_KeyDown(object sender, KeyEventArgs e)
		{
		    if (0 >= this.lstSources.SelectedIndices.Count)
		    {
		        return;
		    }

			int index = this.lstSources.SelectedIndices[0];
		    bool bProcessed = false;
			if (e.KeyCode == Keys.Down && index < this.lstSources.VirtualListSize -1)
			{ // down arrow
				index++;
				bProcessed = true;
			}
			else if (e.KeyCode == Keys.Up && index > 0)
			{ // up arrow
				index--;
				bProcessed = true;
			}
			if (bProcessed && index >= 0 &&
				index < this.lstSources.VirtualListSize)
			{
				this.txtFind.Clear();
			    this.SelectListItem(index);
			}
		    else
		    {
		        this._delayTimer.Stop();
		        this._delayTimer.Start();
		    }
		}

		/// <summary>
		/// Stops the timer so the search runs once per pause. It searches only with text and a
		/// non-empty sorted list, enables the buttons under the same test, and puts focus back in
		/// the find box.
		/// </summary>
		private void delayTimer_Tick(object sender, EventArgs e)
		{
			this._delayTimer.Stop();
			int match = -1;
			bool bEnableButtons = (this.txtFind.Text.Length > 0 &&
				this.lstSources.SortedCitations.Count > 0); 
			if (bEnableButtons)
			{ 
                match = this.lstSources.SortedCitations.FindFirstIndex(this.txtFind.Text);
			}
			this.btnFindPrev.Enabled = bEnableButtons;
			this.btnFindNext.Enabled = bEnableButtons;
			this.SelectListItem(match);
			this.txtFind.Focus();
		}

		private void btnFindPrev_Click(object sender, EventArgs e)
		{
			if (this.lstSources.SelectedIndices.Count == 0 || this.lstSources.SortedCitations.Count <= 0)
			{
				return; // don't do anything if we didn't already have a selection
			}
			// Starts at the row before the current one, so repeated clicks step back through
			// earlier matches.
			int match  = this.lstSources.SortedCitations.FindPrevIndex(this.txtFind.Text, this.lstSources.SelectedIndices[0] - 1);
			this.SelectListItem(match);
		}

		private void btnFindNext_Click(object sender, EventArgs e)
		{
			if (this.lstSources.SelectedIndices.Count == 0 || this.lstSources.SortedCitations.Count <= 0)
			{
				return; // don't do anything if we didn't already have a selection
			}
			// Starts at the row after the current one, so repeated clicks step forward through
			// later matches.
			int match  = this.lstSources.SortedCitations.FindNextIndex(this.txtFind.Text, this.lstSources.SelectedIndices[0] + 1);
			this.SelectListItem(match);
		}

        private void copySourceCitationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reads the first selected row; contextMenu_Opened disables this item when no row or
            // several rows are selected. Only the citation's ID is passed on.
            ICitation source = this.lstSources.GetCitationBySortedIndex(this.lstSources.SelectedIndices[0]);

            this._presenter.CopySourceCitation(source.ID);
        }

        private void replaceSourceCitationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Also uses the first selected row; contextMenu_Opened enables this item only for a
            // single row when the data service holds more than one citation.
            ICitation source = this.lstSources.GetCitationBySortedIndex(this.lstSources.SelectedIndices[0]);
            this._presenter.ReplaceSource(source);
        }

        private void UpdateEnableOfMenuItems()
        {
            // The presenter enables or disables its own menu items from one fact: whether any row
            // is selected.
            var hasSourceCitation = this.lstSources.SelectedIndices.Count != 0;
            Debug.Assert(this._presenter != null, "this._presenter != null");
            this._presenter.EnableMenuItems(hasSourceCitation);
        }

        #region IDispose Members

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal the injected presenter is disposed along with the designer
            // components.
            if (disposing)
            {
                if (this._presenter != null)
                {
                    this._presenter.Dispose();
                }
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Menu items, the find box and the buttons take text, size and position from the resource
        /// file; the wait overlay is added to the list's controls, so its location is relative to
        /// the list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceListCollectionView));
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addSource = new System.Windows.Forms.ToolStripMenuItem();
            this.editSource = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSource = new System.Windows.Forms.ToolStripMenuItem();
            this.replaceSourceCitationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.copySourceCitationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.linkSourcePersonPlace = new System.Windows.Forms.ToolStripMenuItem();
            this.separator3 = new System.Windows.Forms.ToolStripSeparator();
            this.panelBorder2 = new System.Windows.Forms.Panel();
            this.btnFindPrev = new System.Windows.Forms.Button();
            this.btnFindNext = new System.Windows.Forms.Button();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.lstSources = new SourceListView();
            this.label1 = new System.Windows.Forms.Label();
            this.labelBorderTop = new System.Windows.Forms.Label();
            this.labelBorderLeft = new System.Windows.Forms.Label();
            this.labelBorderRight = new System.Windows.Forms.Label();
            this.labelBorderBottom = new System.Windows.Forms.Label();
            this.waitControl = new WaitControl();
            this.toolTipList = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.addSource,
                this.editSource,
                this.deleteSource,
                this.replaceSourceCitationToolStripMenuItem,
                this.separator1,
                this.copySourceCitationToolStripMenuItem,
                this.toolStripSeparator1,
                this.linkSourcePersonPlace});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.Opened += new System.EventHandler(this.contextMenu_Opened);
            // 
            // addSource
            // 
            this.addSource.Name = "addSource";
            resources.ApplyResources(this.addSource, "addSource");
            this.addSource.Click += new System.EventHandler(this.addSource_Click);
            // 
            // editSource
            // 
            this.editSource.Name = "editSource";
            resources.ApplyResources(this.editSource, "editSource");
            this.editSource.Click += new System.EventHandler(this.lstSources_DoubleClick);
            // 
            // deleteSource
            // 
            this.deleteSource.Name = "deleteSource";
            resources.ApplyResources(this.deleteSource, "deleteSource");
            this.deleteSource.Click += new System.EventHandler(this.deleteSource_Click);
            // 
            // replaceSourceCitationToolStripMenuItem
            // 
            this.replaceSourceCitationToolStripMenuItem.Name = "replaceSourceCitationToolStripMenuItem";
            resources.ApplyResources(this.replaceSourceCitationToolStripMenuItem, "replaceSourceCitationToolStripMenuItem");
            this.replaceSourceCitationToolStripMenuItem.Click += new System.EventHandler(this.replaceSourceCitationToolStripMenuItem_Click);
            // 
            // waitControl
            // 
            this.waitControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.waitControl.BackColor = System.Drawing.SystemColors.Window;
            this.waitControl.CausesValidation = false;
            resources.ApplyResources(this.waitControl, "waitControl");
            this.waitControl.Name = "waitControl";
            this.waitControl.Visible = false;
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            resources.ApplyResources(this.separator1, "separator1");
            // 
            // copySourceCitationToolStripMenuItem
            // 
            this.copySourceCitationToolStripMenuItem.Name = "copySourceCitationToolStripMenuItem";
            resources.ApplyResources(this.copySourceCitationToolStripMenuItem, "copySourceCitationToolStripMenuItem");
            this.copySourceCitationToolStripMenuItem.Click += new System.EventHandler(this.copySourceCitationToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // linkSourcePersonPlace
            // 
            this.linkSourcePersonPlace.Name = "linkSourcePersonPlace";
            resources.ApplyResources(this.linkSourcePersonPlace, "linkSourcePersonPlace");
            this.linkSourcePersonPlace.Click += new System.EventHandler(this.linkSourcePersonPlace_Click);
            // 
            // separator3
            // 
            this.separator3.Name = "separator3";
            resources.ApplyResources(this.separator3, "separator3");
            // 
            // panelBorder2
            // 
            resources.ApplyResources(this.panelBorder2, "panelBorder2");
            this.panelBorder2.Name = "panelBorder2";
            // 
            // btnFindPrev
            // 
            resources.ApplyResources(this.btnFindPrev, "btnFindPrev");
            this.btnFindPrev.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.btnFindPrev.Name = "btnFindPrev";
            this.toolTipList.SetToolTip(this.btnFindPrev, resources.GetString("btnFindPrev.ToolTip"));
            this.btnFindPrev.UseVisualStyleBackColor = true;
            this.btnFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
            // 
            // btnFindNext
            // 
            resources.ApplyResources(this.btnFindNext, "btnFindNext");
            this.btnFindNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.btnFindNext.Name = "btnFindNext";
            this.toolTipList.SetToolTip(this.btnFindNext, resources.GetString("btnFindNext.ToolTip"));
            this.btnFindNext.UseVisualStyleBackColor = true;
            this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
            // 
            // txtFind
            // 
            resources.ApplyResources(this.txtFind, "txtFind");
            this.txtFind.Name = "txtFind";
            this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFind_KeyDown);
            // 
            // lstSources
            // 
            resources.ApplyResources(this.lstSources, "lstSources");
            this.lstSources.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstSources.ContextMenuStrip = this.contextMenu;
            this.lstSources.FullRowSelect = true;
            this.lstSources.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstSources.HideSelection = false;
            this.lstSources.IncludeAddItem = false;
            this.lstSources.IncludeSourceTitle = true;
            this.lstSources.MultiSelect = false;
            this.lstSources.Name = "lstSources";
            this.lstSources.OwnerDraw = true;
            this.lstSources.SelectFirstItemByDefault = false;
            this.lstSources.ShowItemToolTips = true;
            this.lstSources.Source = null;
            this.lstSources.UnsortedSourceList = null;
            this.lstSources.UseCompatibleStateImageBehavior = false;
            this.lstSources.UseThemedColor = true;
            this.lstSources.View = System.Windows.Forms.View.Details;
            this.lstSources.VirtualMode = true;
            this.lstSources.DoubleClick += new System.EventHandler(this.lstSources_DoubleClick);
            this.lstSources.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstSources_KeyUp);
            this.lstSources.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstSources_KeyDown);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelBorderTop
            // 
            this.labelBorderTop.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelBorderTop, "labelBorderTop");
            this.labelBorderTop.Name = "labelBorderTop";
            // 
            // labelBorderLeft
            // 
            this.labelBorderLeft.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelBorderLeft, "labelBorderLeft");
            this.labelBorderLeft.Name = "labelBorderLeft";
            // 
            // labelBorderRight
            // 
            this.labelBorderRight.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelBorderRight, "labelBorderRight");
            this.labelBorderRight.Name = "labelBorderRight";
            // 
            // labelBorderBottom
            // 
            this.labelBorderBottom.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelBorderBottom, "labelBorderBottom");
            this.labelBorderBottom.Name = "labelBorderBottom";
            // 
            // SourceListCollectionView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelBorderBottom);
            this.Controls.Add(this.labelBorderRight);
            this.Controls.Add(this.labelBorderLeft);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnFindPrev);
            this.Controls.Add(this.labelBorderTop);
            this.Controls.Add(this.btnFindNext);
            this.Controls.Add(this.txtFind);
            this.Controls.Add(this.panelBorder2);
            this.Controls.Add(this.lstSources);
            this.lstSources.Controls.Add(this.waitControl);
            this.Name = "SourceListCollectionView";
            resources.ApplyResources(this, "$this");
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Lets the presenter repaint this control and, if asked, its children through the
        /// interface.
        /// </summary>
        void ISourceListCollectionView.Invalidate(bool invalidateChildren)
        {
            this.Invalidate(invalidateChildren);
        }
    }
}
