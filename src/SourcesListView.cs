/*
 * A source-browser panel that shows master sources, repositories, people linked to sources, or a
 * history of citations in a virtual list whose rows are built on demand from lists held by
 * SourcesListViewPresenter. Changing the filter combo, switching between the groups and history
 * stack buttons, or a reveal request from the presenter all funnel into RefreshSourceList. That
 * method clears the presenter's caches, asks the presenter to load the chosen list, and finishes
 * on the UI thread by sizing the list, picking a selection and updating the caption. For every
 * filter except the full list and the history, one extra final row marks unlinked entries, and
 * most handlers treat the last index specially for that reason. A debounced find box and
 * previous/next buttons search either the list text or the presenter's lists.
 */
namespace FTM.UI.SourceModule;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

using FTM.UI.Common;
using FTM.Shared.Controls;
using FTM.Shared;

using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Data;

using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

[ToolboxItem(false)]
[SmartPart]
public partial class SourcesListView : UserControl, ISourcesListView
{
    /// <summary>
    /// Index of the groups button in btnStack.Items, and the value _currentStack holds while the
    /// filtered groups are shown.
    /// </summary>
    const int STACKGROUPS = 0;
    /// <summary>
    /// Index of the history button in btnStack.Items, and the value _currentStack holds while the
    /// citation history is shown.
    /// </summary>
    const int STACKHISTORY = 1;

    /// <summary>
    /// One-shot debounce for the find box: each key press restarts it, and after 500 ms without
    /// typing delayTimer_Tick runs the search once.
    /// </summary>
    private System.Windows.Forms.Timer delayTimer;

    /// <summary>
    /// Tag of the row last selected: an IMasterSource, IRepository, IPerson or ICitation, depending
    /// on the active stack and filter.
    /// </summary>
    private object _selectedItem;
    /// <summary>
    /// Mirrors cbxSort.SelectedIndex and is cast to SourceListFilterType everywhere, so the combo
    /// items must stay in the same order as the enum values.
    /// </summary>
    private int _currentSortIndex;
    /// <summary>
    /// True while a refresh is in flight; a new RefreshSourceList call cancels the running one only
    /// when this flag is set.
    /// </summary>
    private bool _progressLoaded = false;
    /// <summary>
    /// Runs queued refresh work on a scheduler that allows one task at a time.
    /// </summary>
    readonly TaskFactory _factory = new(new FTM.Shared.LimitedConcurrencyLevelTaskScheduler(1, true));
    /// <summary>
    /// Replaced on every overlapping refresh, so each refresh compares its captured token with the
    /// current one to tell whether it is still the newest.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Starts on the groups stack, which matches the groups button being checked in
    /// InitializeToolStripMenu.
    /// </summary>
    private int _currentStack = STACKGROUPS;
    /// <summary>
    /// Row selected in the history stack when the user last left it; restored when history is shown
    /// again, and -1 after ResetSelectedIndexes.
    /// </summary>
    private int prevHistorySelected;
    /// <summary>
    /// Row selected in the groups stack when the user last switched to history; restored by
    /// SwitchToGroups.
    /// </summary>
    private int prevGroupSelected;

    private SourcesListViewPresenter _presenter;

    /// <summary>
    /// The order of the three images added below is part of the contract with
    /// lstSource_RetrieveVirtualItem and lstSource_DrawListSubItem: ImageIndex 0 is the plain
    /// source image, 1 the templated source, and 2 the templated source with no citations.
    /// </summary>
    public SourcesListView()
    {
        InitializeComponent();
        // This must follow InitializeComponent, because it casts and wires btnStack's items, which
        // only exist after the designer code has run.
        InitializeToolStripMenu();

        // The loading picture stays hidden until RefreshSourceList shows it.
        pictLoading.Hide();

        delayTimer = new System.Windows.Forms.Timer();
        delayTimer.Interval = 500;
        delayTimer.Tick += new System.EventHandler(delayTimer_Tick);

        btnFindPrev.Image = GlobalResources.NavStackBackButton;
        btnFindNext.Image = GlobalResources.NavStackForwardButton;

        imageList.Images.Add(GlobalResources.source_small);
        imageList.Images.Add(GlobalResources.source_wTemplate);
        imageList.Images.Add(GlobalResources.source_noCitation_wTemplate);
        // The image size is taken from the first image, so all three images are drawn at that
        // size.
        imageList.ImageSize = new Size(GlobalResources.source_small.Size.Width, GlobalResources.source_small.Size.Height);

        // Keeps the loading picture centred; column widths are handled separately in
        // OnSizeChanged.
        SizeChanged += SourcesListView_SizeChanged;
        SetDisplayColors();
    }


    /// <summary>
    /// Map the Gif loading image to middle of the View control
    /// </summary>
    private void SourcesListView_SizeChanged(object sender, EventArgs e)
    {
        // Centres the picture inside the control. For example, a 300-pixel-wide control and a
        // 32-pixel picture give Left = 150 - 16 = 134.
        if (pictLoading is not null)
        {
            pictLoading.Left = this.Width / 2 - pictLoading.Width / 2;
            pictLoading.Top = this.Height / 2 - pictLoading.Height / 2;
        }
    }

    /// <remarks>
    /// Colors set here (rather than bound to the settings) because the owner control draws this control
    /// and mimics its coloring.
    /// </remarks>
    void ISourcesListView.PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
    {
        // The settings value is a flag set, so the colours are only reapplied when the Display bit
        // is among the changed flags.
        if ((info & ProgramSettingsInfoChanged.SettingsChanged.Display) != 0)
        {
            SetDisplayColors();
        }
    }

    /// <summary>
    /// Copies the colour settings onto the control, the caption panel and the divider, and replaces
    /// the fixed colours the designer assigns. The constructor calls it once, and
    /// PreferencesChanged calls it again when display settings change.
    /// </summary>
    private void SetDisplayColors()
    {
        BackColor = Settings.Default.ControlLightColor;
        panelIndex.BackColor = Settings.Default.ControlColor;

        panelIndex.BorderColor = Settings.Default.GrayTextColor;
        labelDivider.BackColor = Settings.Default.GrayTextColor;

        panelIndex.CaptionGradientBegin = Settings.Default.ControlDarkColor;
        panelIndex.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
        panelIndex.CaptionForeColor = Settings.Default.GrayTextColorDark;
    }

    #region Properties
    /// <summary>
    /// Write-only property filled by the ObjectBuilder CreateNew attribute. Setting it also points
    /// the presenter's View back at this control. It must be set before any refresh, because
    /// RefreshSourceList and the row builder dereference _presenter without a null check.
    /// </summary>
    [CreateNew]
    public SourcesListViewPresenter Presenter
    {
        set
        {
            _presenter = value;
            _presenter.View = this;
        }
    }

    /// <summary>
    /// RefreshSourceList sets this to false, and turns it back on only for the linked-person filter
    /// when the presenter asks for it. ResetColumnsWidth and the person rows read it.
    /// </summary>
    public bool ShowColorCodingColumn { get; set; }

    #endregion

    /// <summary>
    /// Column widths are recalculated before the base class raises SizeChanged, so the list fits
    /// the new client width.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
        ResetColumnsWidth();

        base.OnSizeChanged(e);
    }

    /// <summary>
    /// Shows or hides the colour column, then gives the name column the remaining width. For
    /// example, a 300-pixel client area, a 17-pixel scroll bar and a 40-pixel colour column give
    /// 300 - 17 - 4 - 40 = 239. Math.Max stops the width from going negative when the control is
    /// very narrow.
    /// </summary>
    private void ResetColumnsWidth()
    {
        if(ShowColorCodingColumn)
        {
            lstSource.UpdateColorColumnHeader(GlobalStrings.ColorColumnHeader);
        } 
        else
        {
            lstSource.HideColorColumn();
        }

        colName.Width = Math.Max(0, ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth - 4 - colColor.Width);
    }

    /// <summary>
    /// This is the only path by which a user's filter choice reaches the view. It always forces a
    /// reload and selects the first row. SetSourceListFilterType and SourcesListView_Load rely on
    /// this handler by changing SelectedIndex themselves.
    /// </summary>
    private void cbxSort_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        _currentSortIndex = cbxSort.SelectedIndex;
        RefreshSourceList((SourceListFilterType)_currentSortIndex, 0, true);
    }

    #region ISourcesListView Members

    /// <summary>
    /// Refresh the list if the sort type has not changed
    /// </summary>
    void ISourcesListView.RepaintSourceList()
    {
        // Only repaints. Rows are rebuilt from the presenter's current data and caches, and the
        // list size is left unchanged.
        lstSource.Invalidate();
    }

    /// <summary>
    /// Reloads with the current filter and selects the given row. When the stack is history,
    /// RefreshSourceList loads the history instead of the filter.
    /// </summary>
    void ISourcesListView.RefreshSourceList(int index, bool bForced)
    {
        RefreshSourceList((SourceListFilterType)_currentSortIndex, index, bForced);
    }

    /// <summary>
    /// Called from the presenter to change source list filter
    /// </summary>
    void ISourcesListView.SetSourceListFilterType(SourceListFilterType filterType, bool bForced)
    {
        // Does nothing when the filter is unchanged and no reload is forced.
        if (_currentSortIndex == (int)filterType && bForced == false)
        {
            return;
        }

        // A different filter is applied through the combo, so cbxSort_SelectedIndexChanged does
        // the refresh. Only a forced reload of the same filter refreshes directly.
        if (_currentSortIndex != (int)filterType)
        {
            cbxSort.SelectedIndex = (int)filterType;
        }
        else
        {
            RefreshSourceList((SourceListFilterType)_currentSortIndex, 0, bForced);
        }
    }

    void ISourcesListView.RevealMasterSource(IMasterSource masterSource)
    {
        // Switches to the groups stack and the master-source filter without firing the combo
        // handler, so only the refresh below runs.
        PrepareForReveal((int)SourceListFilterType.MasterSource);

        // The row index is passed as a function rather than a number because the master-source
        // list is only loaded by this refresh. The continuation calls it after loading, and a
        // missing ID gives -1, which the -1 selection rule then handles.
        RefreshSourceList(SourceListFilterType.MasterSource, -1, false, new Func<int>(() => _presenter.MasterSourceList?.IndexOf(masterSource.ID) ?? -1));
    }
    void ISourcesListView.RevealRepository(IRepository repository)
    {
        // Same as the master-source reveal: the repository's position is looked up only after the
        // repository list has been reloaded.
        PrepareForReveal((int)SourceListFilterType.Repository);

        RefreshSourceList(SourceListFilterType.Repository, -1, false, new Func<int>(() => _presenter.RepositoryList?.IndexOf(repository.ID) ?? -1));
    }

    // Set up the UI for a search, abd prep for a possible refresh in RefreshSourceList
    private void PrepareForReveal(int filterType)
    {
        // Passes false because the caller refreshes right afterwards, and a refresh here would be
        // a second reload.
        SwitchToGroups(false);

        if (_currentSortIndex != filterType)
        {
            // The handler is detached so that setting SelectedIndex does not start its own forced
            // refresh alongside the caller's. The finally block reattaches it even if the
            // assignment throws.
            cbxSort.SelectedIndexChanged -= cbxSort_SelectedIndexChanged;
            try
            {
                cbxSort.SelectedIndex = filterType;
                _currentSortIndex = cbxSort.SelectedIndex;
            }
            finally
            {
                cbxSort.SelectedIndexChanged += cbxSort_SelectedIndexChanged;
            }
        }

        // Clears the old selection so that no row from the previous list stays selected while the
        // new one loads.
        this.lstSource.SelectedIndices.Clear();
    }

    #endregion

    /// <summary>
    /// Reloads the list for a filter or for the history stack. The synchronous part runs on the UI
    /// thread: it clears the caches and starts the presenter's load. The continuation then runs on
    /// the captured UI synchronization context, sets VirtualListSize, and chooses the selection.
    /// searchSelectedIndex, when given, replaces selectedIndex and is evaluated only after loading.
    /// </summary>
    private void RefreshSourceList(SourceListFilterType selectedOrder, int selectedIndex, bool bForced, Func<int> searchSelectedIndex = null)
    {
        if (_progressLoaded)
        {
            //cancel existing operation 
            _cancellationTokenSource.Cancel();
            // The old source is cancelled so that an earlier refresh's continuation sees
            // cancellation and leaves the list to this one. A fresh source gives this refresh its
            // own token.
            _cancellationTokenSource = new CancellationTokenSource();
        }

        CancellationToken token = _cancellationTokenSource.Token;

        pictLoading.Show();

        int newListSize = 0;
        int totalCount = 0;
        _progressLoaded = true;
        // Turned on again only in the linked-person case, so other filters never show the colour
        // column.
        ShowColorCodingColumn = false;

        // adding progress bar when sorting list 
        cbxSort.Enabled = false;
        // Emptying the virtual list first stops the ListView from asking for rows while the
        // presenter's lists and caches are being replaced.
        lstSource.VirtualListSize = 0;
        lstSource.SelectedIndices.Clear();
        // Cached rows are keyed by row index, so they are no longer valid once the list changes,
        // and all three caches are cleared on every refresh.
        _presenter.CachedPersonItems.Clear();
        _presenter.MasterSourceCitationCounts.Clear();
        _presenter.CachedRepositoryItems.Clear();

        Task<int> task = default;
        try
        {
            if (token.IsCancellationRequested)
            {
                _progressLoaded = false; // cancelling, hence reset
                return;
            }

            // The history stack ignores selectedOrder. It loads the history only when the
            // presenter's list is empty and then uses its count directly.
            if (STACKHISTORY == _currentStack)
            {
                if (_presenter.historyItems.Count == 0)
                {
                    _presenter.LoadHistoryList();
                }
                newListSize = _presenter.historyItems.Count;
            }
            else
            {
                switch (selectedOrder)
                {
                    case SourceListFilterType.All:
                        // The full-list case returns a count at once, with no task and no extra
                        // row.
                        newListSize = _presenter.GetSourceAll(bForced);
                        break;

                    case SourceListFilterType.MasterSource:
                        // The filtered cases reserve one extra row for the unlinked entry. The
                        // task's result is added to this 1 in the continuation, so a result of 10
                        // gives a list of 11 rows, with row 10 being the unlinked row.
                        totalCount = 1;
                        task = _presenter.GetMasterSource(bForced);
                        break;

                    case SourceListFilterType.Repository:
                        totalCount = 1;
                        task = _presenter.GetRepository(bForced);
                        break;

                    case SourceListFilterType.LinkedPerson:
                        totalCount = 1;
                        task = _presenter.GetSourceLinkedPerson(bForced);

                        ShowColorCodingColumn = _presenter.ShowColorCodingColumn();
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // A failure while starting the load is only traced. Execution carries on with whatever
            // newListSize and task are at that point, so the list may come up empty.
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Sources.RefreshSourceList", ex.Message);
        }

        // The full list and the history have no task, so their ready count is wrapped in one. That
        // way every case goes through the same continuation.
        task ??= Task.Factory.StartNew(() => newListSize, token, TaskCreationOptions.None, TaskScheduler.Default);
        Task refreshTask = task.ContinueWith((task)=>
        {
            // A cancelled refresh leaves the list alone. It hides the spinner and clears the flag
            // only if its token is still the current one, so a newer refresh that is still running
            // keeps its spinner.
            if (token.IsCancellationRequested)
            {
                if (token == _cancellationTokenSource.Token) // not when a newer refresh has taken over
                {
                    pictLoading.Hide();
                    _progressLoaded = false; // cancelling, hence reset
                }
                return;
            }

            ResetColumnsWidth();

            // A faulted or cancelled load adds nothing. For the filtered lists, the single
            // unlinked row then remains.
            totalCount += task.Status == TaskStatus.RanToCompletion ? task.Result : 0;
            lstSource.VirtualListSize = totalCount;

            // after listsize update, enable combobox again to start next task.

            cbxSort.Enabled = true;

            if (searchSelectedIndex != null)
            {
                // Evaluated here, after the presenter's list has been filled, so the lookup sees
                // the new data.
                selectedIndex = searchSelectedIndex();
            }

            // Verify it is selected and visible
            if (selectedIndex < 0)  // Can be -1 when SourceLink or SourceRepositoryLink Add button clicked
            {
                // A -1 request selects the last row when the presenter reports the selected
                // citation has no master source; with the extra row this is the unlinked entry.
                // For example, with 11 rows it selects row 10. Otherwise it selects row 0.
                if (_presenter.SelectedCitationHasNoMasterSource)
                {
                    selectedIndex = (totalCount - 1);
                }
                else
                {
                    selectedIndex = 0;
                }
            }

            // A remembered index beyond the new list falls back to the first row. For example, a
            // saved index of 15 with 11 rows becomes 0.
            if (selectedIndex >= totalCount)
            {
                selectedIndex = 0;
            }

            // If the target row is off screen, the list first scrolls to its last row. The
            // EnsureVisible call in SelectListViewItem then scrolls back up to the target.
            if(!(0 < lstSource.Items.Count && lstSource.Items[selectedIndex].Bounds.IntersectsWith(lstSource.ClientRectangle)) && 0 < lstSource.Items.Count)
            {
                lstSource.EnsureVisible(lstSource.Items.Count - 1);
            }

            SelectListViewItem(selectedIndex);

            lstSource.Invalidate();

            // The caption is updated after VirtualListSize is set, because it counts
            // lstSource.Items.
            UpdateCaptionText(selectedOrder);
            // Cleared here on the UI thread, which marks this refresh as finished, so the next
            // refresh does not cancel anything.
            _progressLoaded = false;// performed on UI thread. 
            pictLoading.Hide();
        }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

        // Queues the refresh on the single-task factory with this refresh's token.
        _factory.StartNew(() => refreshTask, token);
    }

    /// <param name="selectedOrder"> used instead of _currentSortIndex, as it may not yet be updated in a search case.</param>
    private void UpdateCaptionText(SourceListFilterType selectedOrder)
    {
        // ": [\d]+" matches a count at the end of the caption. For the history or the full list
        // the count is removed, so "X: 12" becomes "X".
        if (STACKHISTORY == _currentStack || selectedOrder == SourceListFilterType.All)
        {
            panelIndex.CaptionText = System.Text.RegularExpressions.Regex.Replace(panelIndex.CaptionText, ": [\\d]+", "");
        }
        else
        {
            if (panelIndex.CaptionText.Contains(":"))
            {
                // Filtered lists show their entry count without the unlinked row. For example, 13
                // rows replace ": 5" with ": 12", or append ": 12" when there is no colon yet.
                panelIndex.CaptionText = System.Text.RegularExpressions.Regex.Replace(panelIndex.CaptionText, ": [\\d]+", ": " + (lstSource.Items.Count - 1).ToString());
            }
            else
            {
                panelIndex.CaptionText = panelIndex.CaptionText + ": " + (lstSource.Items.Count - 1).ToString();
            }
        }
    }

    /// <summary>
    /// Selects, scrolls to and focuses a row, and turns any out-of-range index into 0. An empty
    /// list selects nothing; instead it tells the presenter that no source is selected.
    /// </summary>
    private void SelectListViewItem(int index)
    {
        if (lstSource.VirtualListSize != 0)
        {
            if (index < 0 || lstSource.VirtualListSize <= index)
            {
                index = 0;
            }
            lstSource.Items[index].Selected = true;
            lstSource.Items[index].EnsureVisible();
            lstSource.FocusedItem = lstSource.Items[index];
        }
        else
        {
            _presenter.SelectNullSource();
        }
    }

    /// <summary>
    /// Ignores the events raised while the list is being emptied or the selection cleared.
    /// </summary>
    private void lstSource_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lstSource.VirtualListSize == 0 || 
            lstSource.SelectedIndices.Count == 0)
        {
            return;
        }

        _selectedItem = lstSource.Items[lstSource.SelectedIndices[0]].Tag;
        // The filter, the item and the stack are copied into locals before the background task
        // starts, so later changes on the UI thread do not affect the selection being reported.
        int selectedIndex = _currentSortIndex;
        object selectedItem = _selectedItem;
        int currentStack = _currentStack;

        // The presenter's selection handlers run on a thread-pool task rather than on the UI
        // thread. The full-list case reports no item, and the unlinked row passes a null tag.
        new Task(() =>
        {
            if (STACKHISTORY == currentStack)
            {
                _presenter.SelectSourceInHistoryList((ICitation)selectedItem);
            }
            else
            {
                switch ((SourceListFilterType)selectedIndex)
                {
                    case SourceListFilterType.All:
                        _presenter.SelectSourceAll();
                        break;
                    
                    case SourceListFilterType.MasterSource:
                        _presenter.SelectMasterSource((IMasterSource)selectedItem);
                        break;
                    
                    case SourceListFilterType.Repository:
                        _presenter.SelectSourceRepository((IRepository)selectedItem);
                        break;

                    case SourceListFilterType.LinkedPerson:
                        _presenter.SelectSourceLinkedToPerson((IPerson)selectedItem);
                        break;
                }
            }
        }).Start();
    }


    /// <summary>
    /// Builds each virtual row the ListView asks for. Master-source rows are rebuilt every time,
    /// but their citation counts are cached. Repository and person rows are cached whole by index
    /// until the next refresh. The last row of a filtered list becomes the unlinked entry.
    /// </summary>
    private void lstSource_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
    {
        // Works on a clone so that the shared default citation format is not changed. The options
        // removed are the opening paragraph, the bold first name and the italic names, which
        // leaves plain one-line text for the list.
        var citationFormat = (CitationFormatInfo)CitationFormatInfo.Default.Clone();
        citationFormat.Options &= ~(RtfFormatInfo.FormatOptions.IncludeStartParagraph | RtfFormatInfo.FormatOptions.BoldNameFirst | RtfFormatInfo.FormatOptions.ItalicizedNames);

        if (STACKHISTORY == _currentStack && 0 < _presenter.historyItems.Count)
        {
            if (e.ItemIndex < lstSource.VirtualListSize)
            {
                // History rows are ICitation objects. A null citation, or one without an ID, gets
                // the empty fallback item at the end of this method.
                ICitation citation = _presenter.historyItems[e.ItemIndex];
                if (citation != null && citation.ID != null)
                {
                    string toolTipText = _presenter.RetrieveToolTip(citation.ID);
                    string text = citation.ToString(citationFormat);//to get requried formatting

                    e.Item = new ListViewItem(text) { ToolTipText = toolTipText, Tag = citation };
                    e.Item.SubItems.Add(string.Empty);
                }
            }
        }
        else
        {
            int index = e.ItemIndex;
            var listsize = lstSource.VirtualListSize;
            bool unlinked = false;

            switch ((SourceListFilterType)_currentSortIndex)
            {
                case SourceListFilterType.All:
                    if (index < listsize)
                    {
                        // Every row in the full-list view shows the first entry of AllList and
                        // carries no tag.
                        e.Item = new ListViewItem(_presenter.AllList[0]) { Tag = null};
                        e.Item.SubItems.Add(string.Empty);
                    }
                    break;

                case SourceListFilterType.MasterSource:
                    // The listsize - 1 bound keeps the final row for the unlinked entry. An index
                    // past the presenter's list also becomes that entry.
                    if (index < (listsize - 1) &&
                       _presenter.MasterSourceList != null &&
                       _presenter.MasterSourceList.Count > index)
                    {
                        IMasterSource masterSource = _presenter.MasterSourceList[index];
                        int count = 0;
                        if (masterSource != null)
                        {
                            // A master source's citation count is cached in the presenter's
                            // dictionary, so the read below happens once for each source until the
                            // next refresh clears the dictionary.
                            if (_presenter.MasterSourceCitationCounts.ContainsKey(masterSource))
                            {
                                count = _presenter.MasterSourceCitationCounts[masterSource];
                            }
                            else
                            {
                                if (masterSource is ICitationContainer mcc && mcc.Citations is not null)
                                {
                                    // Note: This can be a costly call the first time it is called,
                                    // because it reads the database
                                    count = mcc.Citations.Count;
                                    _presenter.MasterSourceCitationCounts[masterSource] = count;
                                }
                            }

                            var masterSourceItem = new ListViewItem(masterSource.ToString()) { Tag = masterSource };
                            masterSourceItem.SubItems.Add(string.Empty);
                            // Choosing the image: a templated source uses image 2 when it has no
                            // citations and image 1 otherwise. A plain source uses image 0 when it
                            // has citations, and no image when the count is 0.
                            if (masterSource is ITemplatized templatizedSource && templatizedSource.TemplateId != 0)
                            {
                                masterSourceItem.ImageIndex = count == 0 ? 2 : 1;
                            }
                            else
                            {
                                masterSourceItem.ImageIndex = count == 0 ? -1 : 0;
                            }
                            e.Item = masterSourceItem;
                       }
                    }
                    else
                    {
                        unlinked = true;
                    }
                    break;

                case SourceListFilterType.Repository:
                    // A cached repository row is returned as is, skipping the formatting and the
                    // citation check.
                    if (_presenter.CachedRepositoryItems.ContainsKey(index))
                    {
                        e.Item = _presenter.CachedRepositoryItems[index];
                        return;
                    }
                    
                    if (index < (listsize - 1) &&
                       _presenter.RepositoryList != null &&
                       _presenter.RepositoryList.Count > index)
                    {
                        IRepository repository = _presenter.RepositoryList[index];
                        if (repository != null)
                        {
                            string text = repository.ToString();
                            // The tooltip is the row text with leading newline characters trimmed
                            // off.
                            e.Item = new ListViewItem(text) { Tag = repository, ToolTipText = text.TrimStart(Environment.NewLine.ToCharArray()) };
                            e.Item.SubItems.Add(string.Empty);

                            // A repository with at least one citation gets image 0; any other
                            // repository gets no image.
                            if (repository is ICitationContainer icc && icc.Citations?.Count > 0)
                            {
                                e.Item.ImageIndex = 0;
                            }
                            else
                            {
                                e.Item.ImageIndex = -1;
                            }
                            _presenter.CachedRepositoryItems.Add(index, e.Item);
                        }
                    }
                    else
                    {
                        unlinked = true;
                    }
                    
                    break;

                case SourceListFilterType.LinkedPerson:
                    if (_presenter.CachedPersonItems.ContainsKey(index))
                    {
                        e.Item = _presenter.CachedPersonItems[index];
                        return;
                    }

                    if (index < (listsize - 1) &&
                       _presenter.PersonList != null &&
                       _presenter.PersonList.Count > index)
                    {
                        IPerson person = _presenter.PersonList[index];
                        if (person != null)
                        {
                            // The ToString format "R" and the tooltip are supplied by the person
                            // object and the presenter.
                            e.Item = new ListViewItem(person.ToString("R")) { Tag = person, ToolTipText = _presenter.BuildToolTip(index) };

                            List<Color> colors = null;
                            if (ShowColorCodingColumn)
                            {
                                // Colours are fetched only when the colour column is shown.
                                // Otherwise the sub-item carries null colours.
                                colors = _presenter.GetColorsForPerson((int)person.ID);
                            }
                            PersonColorSubItem subItem = new(person.ID) { PersonColors = colors };
                            e.Item.SubItems.Add(subItem);

                            // A person gets image 0 only when its associated citations enumerate
                            // at least one entry.
                            if (person is ICitationContainer icc && icc.Citations?.GetAssociatedCitations()?.Count() > 0)
                            {
                                e.Item.ImageIndex = 0;
                            }
                            else
                            {
                                e.Item.ImageIndex = -1;
                            }
                            _presenter.CachedPersonItems.Add(index, e.Item);
                        }
                    }
                    else
                    {
                        unlinked = true;
                    }
                    break;
            }

            if (unlinked)
            {
                // The unlinked entry has a null tag, so selection, double-click and the menu
                // handlers either treat it specially or skip it.
                e.Item = new ListViewItem(GlobalStrings.SourceListUnlinked) { Tag = null };
                e.Item.SubItems.Add(string.Empty);
            }
        }

        // The ListView needs an item for every requested index, so any case that built nothing
        // gets a blank row with an empty second column.
        if (e.Item == null)
        {
            e.Item = new ListViewItem(string.Empty);
            e.Item.SubItems.Add(string.Empty);
        }
    }

    /// <summary>
    /// Owner-draws the name column: the row's image first, then the text to its right.
    /// </summary>
    private void lstSource_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e)
    {
        // Only use the first column
        if (e.ColumnIndex == lstSource.NameColumnIndex)
        {
            Rectangle imageBounds = e.Bounds;
            imageBounds.Width = lstSource.SmallImageList.ImageSize.Width;
            imageBounds.Height = lstSource.SmallImageList.ImageSize.Height;
            // The image is placed 4 pixels in from the cell, and 2 pixels lower when large fonts
            // are on.
            imageBounds.X += 4;
            imageBounds.Y += Settings.Default.LargeFonts ? 2 : 0;

            if (e.Item.ImageIndex >= 0)
            {
                lstSource.DrawImage(e.Graphics, imageBounds, e.BackColor, lstSource.SmallImageList.Images[e.Item.ImageIndex], e.Item.Selected);
            }

            Rectangle textBounds = e.Bounds;
            // The text starts after the image. For example, with the cell at X = 0 and a 16-pixel
            // image placed at X = 4, the text starts at 0 + 4 + 16 = 20. The background is filled
            // before the text is drawn, so earlier text does not show through.
            textBounds.X += imageBounds.X + imageBounds.Width;
            textBounds.Width -= SystemInformation.VerticalScrollBarWidth + 3;
            lstSource.FillRectangle(e.Graphics, textBounds, e.BackColor);
            lstSource.DrawText(e.Graphics, textBounds, e.ForeColor, e.Item.Text);
        }
    }

    /// <summary>
    /// Called from the MainViewPresenter when another part of the app wants this
    /// </summary>
    void ISourcesListView.ReceiveFocus()
    {
        // Only moves keyboard focus to the list; the selection stays as it is.
        this.lstSource.Focus();
    }

    // Moved from SourceGroupView
    private void txtFind_KeyDown(object sender, KeyEventArgs e)
    {
        // Pressing an arrow keys moves the selection in the list
        if (0 < lstSource.SelectedIndices.Count)
        {
            // Up and Down move the selection by one row within the list's bounds and clear the
            // find text. Any other key, or an arrow at either end of the list, restarts the search
            // timer instead.
            int index = lstSource.SelectedIndices[0];
            var moved = false;
            if (e.KeyCode == Keys.Down && index < lstSource.VirtualListSize - 1)
            {
                index++;
                moved = true;
            }
            else if (e.KeyCode == Keys.Up && 0 < index)
            {
                index--;
                moved = true;
            }

            if (moved && 0 <= index && index < lstSource.VirtualListSize)
            {
                txtFind.Clear();
                SelectListItem(index);
                return;
            }
        }

        // Stop followed by Start restarts the 500 ms countdown, so the search runs only after
        // typing pauses.
        delayTimer.Stop();
        delayTimer.Start();
    }

    private void delayTimer_Tick(object sender, EventArgs e)
    {
        // Stopped first so that the timer fires once for each pause in typing.
        delayTimer.Stop();

        // Search the specificed type

        int index = 0;

        switch ((SourceListFilterType)_currentSortIndex)
        {
            case SourceListFilterType.All:
            case SourceListFilterType.History:
                // The text-based filters use the binary search over the list's own text. It
                // returns -1 when there is no match, and SelectListItem then clears the selection.
                index = FindListItemByNameBinary(txtFind.Text, 0, lstSource.VirtualListSize);
                break;

            case SourceListFilterType.MasterSource:
                if (_presenter?.MasterSourceList == null)
                {
                    return;
                }
                // Lists held by the presenter are searched by the presenter's own lookup. An empty
                // or null list stops the search before the find buttons are updated.
                index = _presenter.MasterSourceList.FindFirstIndex(txtFind.Text);
                SelectListViewItem(index);
                break;

            case SourceListFilterType.LinkedPerson:
                if (_presenter?.PersonList == null)
                {
                    return;
                }
                index = _presenter.PersonList.FindFirstIndexAmongName(txtFind.Text, true);
                SelectListViewItem(index);
                break;

            case SourceListFilterType.Repository:
                if (_presenter?.RepositoryList == null)
                {
                    return;
                }
                index = _presenter.RepositoryList.FindFirstIndex(txtFind.Text);
                SelectListViewItem(index);
                break;
        }

        // Previous and next are only enabled while there is text to search for.
        btnFindPrev.Enabled = txtFind.Text.Length != 0;
        btnFindNext.Enabled = txtFind.Text.Length != 0;

        // Selecting through SelectListItem as well positions the top row when the list is not
        // focused. An index of -1 clears the selection.
        this.SelectListItem(index);

        // Focus goes back to the find box so the user can keep typing.
        txtFind.Focus();
    }

    private void btnFindPrev_Click(object sender, EventArgs e)
    {
        // Previous and next search relative to the current selection, so they do nothing without
        // one.
        if (lstSource.SelectedIndices.Count == 0)
        {
            return;
        }
        
        switch ((SourceListFilterType)_currentSortIndex)
        {
            case SourceListFilterType.All:
            case SourceListFilterType.History:
                // Scans backwards from the row above the selection and stops at the first row
                // whose text starts with the find text.
                FindListItemByName(txtFind.Text, lstSource.SelectedIndices[0] - 1, true);
                break;
            
            case SourceListFilterType.MasterSource:
                if (_presenter?.MasterSourceList == null)
                {
                    return;
                }
               
                // The presenter's search starts just above the current row. A result of -1 leaves
                // the selection as it is.
                int index = _presenter.MasterSourceList.FindPrevIndex(txtFind.Text, lstSource.SelectedIndices[0] - 1);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
            
            case SourceListFilterType.LinkedPerson:
                if (_presenter?.PersonList == null)
                {
                    return;
                }
                
                index = _presenter.PersonList.FindPrevIndexAmongName(txtFind.Text, lstSource.SelectedIndices[0] - 1, true);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
            
            case SourceListFilterType.Repository:
                if (_presenter?.RepositoryList == null)
                {
                    return;
                }
                
                index = _presenter.RepositoryList.FindPrevIndex(txtFind.Text, lstSource.SelectedIndices[0] - 1);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
        }
    }

    private void btnFindNext_Click(object sender, EventArgs e)
    {
        if (lstSource.SelectedIndices.Count == 0)
        {
            return;
        }

        switch ((SourceListFilterType)_currentSortIndex)
        {
            case SourceListFilterType.All:
            case SourceListFilterType.History:
                // Scans forwards from the row below the selection. With no match the scan runs off
                // the end, and SelectListItem then ignores the index.
                FindListItemByName(txtFind.Text, lstSource.SelectedIndices[0] + 1);
                break;
            
            case SourceListFilterType.MasterSource:
                if (_presenter?.MasterSourceList == null)
                {
                    return;
                }
                
                int index = _presenter.MasterSourceList.FindNextIndex(txtFind.Text, lstSource.SelectedIndices[0] + 1);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
            
            case SourceListFilterType.LinkedPerson:
                if (_presenter?.PersonList == null)
                {
                    return;
                }
                
                index = _presenter.PersonList.FindNextIndexAmongName(txtFind.Text, lstSource.SelectedIndices[0] + 1, true);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
            
            case SourceListFilterType.Repository:
                if (_presenter?.RepositoryList == null)
                {
                    return;
                }
                
                index = _presenter.RepositoryList.FindNextIndex(txtFind.Text, lstSource.SelectedIndices[0] + 1);
                if (index > -1)
                {
                    SelectListViewItem(index);
                }
                break;
        }
    }

    // FasterBinary search, topIndex is min and bottomIndex is max
    private int FindListItemByNameBinary(string findString, int topIndex, int bottomIndex)
    {
        // Recursive prefix search that assumes the rows are sorted by text. It compares the
        // upper-cased first findString.Length characters of the middle row within [topIndex,
        // bottomIndex). When the middle row matches, it walks back to the first matching row. It
        // returns -1 for empty text, for an empty range, or when the range stops shrinking.
        int foundIndex = -1;
        string trimmedItem = "";

        if (!String.IsNullOrEmpty(findString) && topIndex < bottomIndex)
        {
            int middle = (topIndex + bottomIndex) / 2;
            trimmedItem = lstSource.Items[middle].Text.ToUpper();
            findString = findString.ToUpper();

            if (findString.Length < trimmedItem.Length)
            {
                // Only the item's prefix is compared, so "BOB" matches "BOBBY".
                trimmedItem = trimmedItem.Substring(0, findString.Length);
            }

            switch (String.Compare(trimmedItem, findString))
            {
                case -1: //found item is less than our search, search later values only
                    // The search stops when the middle index equals an end of the range, which
                    // happens once the range has shrunk to one row without a match.
                    if (middle != topIndex && middle != bottomIndex) // stop condition, not found
                    {
                        foundIndex = FindListItemByNameBinary(findString, middle, bottomIndex);
                    }
                    break;
                
                case 0: //search for first item 
                    // Worked example: for the rows [ANN, BOB, BOBBY, CARL] and the text "bob", the
                    // middle is row 2 ("BOBBY", a prefix match). The walk back finds row 1 still
                    // matching and row 0 not matching, so it returns 1.
                    for (int i = middle - 1; 0 <= i; --i)
                    {
                        trimmedItem = lstSource.Items[i].Text.ToUpper();
                        if (findString.Length < trimmedItem.Length)
                        {
                            trimmedItem = trimmedItem.Substring(0, findString.Length);
                        }

                        if (!String.Equals(trimmedItem, findString))
                        {
                            middle = i + 1;//if not same as search criteria, then start checking from here
                            break;
                        }
                        if (i == 0)
                        {
                            middle = 0;//the first item is the same as search criteria
                        }
                    }
                    foundIndex = middle;
                    break;
                case 1: // search before numbers
                    if (middle != topIndex && middle != bottomIndex) // stop condition, not found
                    {
                        foundIndex = FindListItemByNameBinary(findString, topIndex, middle);
                    }
                    break;
            }
        }

        return foundIndex;
    }

    /// <summary>
    /// Search for an item in the ListView by scanning sequentially.
    /// This looks for a complete match, not just matching the first letters.
    /// </summary>
    /// <param name="findString">String to find</param>
    /// <param name="indexStart">-1 to not select any, list.Count to select if there are no matches</param>
    /// <param name="reverse">search in reverse direction</param>
    private void FindListItemByName(string findString, int indexStart, bool reverse = false)
    {
        // Steps one row at a time from indexStart, in the direction given by reverse. A row
        // matches when its first findString.Length characters equal findString, ignoring case.
        // Without a match the index ends at -1 or at VirtualListSize, which clears the selection
        // or leaves it unchanged.
        int index = indexStart;
        string itemToCheck = "";
        while (0 <= index && index < lstSource.VirtualListSize)
        {
            itemToCheck = lstSource.Items[index].Text.ToUpper();
            findString = findString.ToUpper();

            if (findString.Length < itemToCheck.Length)
            {
                itemToCheck = itemToCheck.Substring(0, findString.Length);
            }
            if (itemToCheck.Equals(findString))
            {
                break;
            }
            index += reverse ? -1 : +1;
        }
        SelectListItem(index);
    }

    /// <summary>
    /// Selects one row and scrolls to it; -1 clears the selection and any other out-of-range index
    /// does nothing.
    /// </summary>
    private void SelectListItem(int index)
    {
        if (index == -1)
        {
            lstSource.SelectedIndices.Clear();
        }
        
        if (0 <= index && index < lstSource.VirtualListSize)
        {
            if (!lstSource.Focused)
            {
                // When the list does not have focus, the row is placed five rows below the top
                // where possible. For example, index 20 in a 50-row list puts row 15 at the top;
                // lists of 10 rows or fewer, and indexes under 5, start at row 0.
                if (lstSource.VirtualListSize > 10 && index > 4)
                {
                    lstSource.TopItem = lstSource.Items[index - 5];
                }
                else
                {
                    lstSource.TopItem = lstSource.Items[0];
                }
            }

            lstSource.SelectedIndices.Clear();
            lstSource.SelectedIndices.Add(index);
            lstSource.FocusedItem = lstSource.Items[index];
            lstSource.EnsureVisible(index);
        }
    }

    #region ToolStrip

    /// <summary>
    /// Connects the two stack buttons by their index constants and checks the groups button, to
    /// match the starting value of _currentStack.
    /// </summary>
    private void InitializeToolStripMenu()
    {
        ((ToolStripButton)btnStack.Items[STACKGROUPS]).Click += new System.EventHandler(btnStackGroup_Click);
        ((ToolStripButton)btnStack.Items[STACKHISTORY]).Click += new System.EventHandler(btnStackHistory_Click);

        ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = true;
    }

    private void btnStackGroup_Click(object sender, EventArgs e)
    {
        SwitchToGroups(true);
    }

    private void btnStackHistory_Click(object sender, EventArgs e)
    {
        // Clicking history while already on history does nothing.
        if (STACKHISTORY != _currentStack)
        {
            ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = false;
            ((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = true;
            _currentStack = STACKHISTORY;

            // The caption uses the button's text with its "&" mnemonic markers removed.
            panelIndex.CaptionText = ((ToolStripButton)btnStack.Items[STACKHISTORY]).Text.Replace("&", "");
            // The filter combo and the find controls are disabled, because the history stack uses
            // neither.
            cbxSort.Enabled = false;
            txtFind.Enabled = false;
            btnFindPrev.Enabled = false;
            btnFindNext.Enabled = false;
            // The group selection is saved before the list is emptied, so SwitchToGroups can
            // restore it later.
            prevGroupSelected = this.lstSource.SelectedIndices != null && this.lstSource.SelectedIndices.Count > 0 ? this.lstSource.SelectedIndices[0] : 0;
            lstSource.VirtualListSize = 0;
            // A forced reload that restores the last history selection. After ResetSelectedIndexes
            // that value is -1, and the -1 rule in RefreshSourceList applies.
            RefreshSourceList(SourceListFilterType.History, prevHistorySelected, true);
        }
    }

    /// <param name="refreshAfter">Refresh the list when done? False if refreshing anyway.</param>
    private void SwitchToGroups(bool refreshAfter)
    {
        // Already on the groups stack, so there is nothing to switch, no selection is saved and no
        // refresh is done.
        if (_currentStack == STACKGROUPS)
        {
            return;
        }

        ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = true;
        ((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = false;
        _currentStack = STACKGROUPS;

        panelIndex.CaptionText = GlobalStrings.SourceGroups;
        cbxSort.Enabled = true;
        txtFind.Enabled = true;
        btnFindPrev.Enabled = txtFind.Text.Length != 0;
        btnFindNext.Enabled = txtFind.Text.Length != 0;
        // The history selection is saved before the list is reloaded. This also happens when
        // refreshAfter is false, so a reveal keeps it too.
        prevHistorySelected = this.lstSource.SelectedIndices != null && this.lstSource.SelectedIndices.Count > 0 ? this.lstSource.SelectedIndices[0] : 0;
        if (!refreshAfter)
        {
            return;
        }
        lstSource.VirtualListSize = 0;
        // A forced reload of the current filter that restores the saved group selection.
        RefreshSourceList((SourceListFilterType)_currentSortIndex, prevGroupSelected, true);
    }

    /// <summary>
    /// Sets both remembered selections to -1, so the next stack switch uses RefreshSourceList's -1
    /// rule instead of a stale row.
    /// </summary>
    void ISourcesListView.ResetSelectedIndexes()
    {
        prevHistorySelected = -1;
        prevGroupSelected = -1;
    }
    #endregion

    private void SourcesListView_Load(object sender, EventArgs e)
    {
        panelIndex.CaptionText = GlobalStrings.SourceGroups;
        // Setting the combo fires cbxSort_SelectedIndexChanged, which performs the first load of
        // the master-source list.
        cbxSort.SelectedIndex = (int)SourceListFilterType.MasterSource;
    }

    #region Private Event Handlers

    private void lstSource_DoubleClick(object sender, EventArgs e)
    {
        if(lstSource.SelectedIndices.Count <= 0)
        {
            return;
        }

        int index = lstSource.SelectedIndices[0];
        // On the groups stack the final row is the unlinked entry, so it is excluded; every
        // history row is a real citation slot.
        if ((_currentStack == STACKGROUPS) && (index < lstSource.VirtualListSize - 1))
        {
            var selectedFilter = (SourceListFilterType)_currentSortIndex;

            switch (selectedFilter)
            {
                case SourceListFilterType.MasterSource:
                    // Editing master sources and repositories is blocked in read-only mode, but
                    // going to a person is not.
                    if (!_presenter.IsReadOnly())
                    {
                        var selectedMasterSource = _presenter.MasterSourceList[index];
                        _presenter.EditMasterSource(selectedMasterSource);
                    }
                    break;

                case SourceListFilterType.Repository:
                    if (!_presenter.IsReadOnly())
                    {
                        var selectedRepository = _presenter.RepositoryList[index];
                        _presenter.EditRepository(selectedRepository);
                    }
                    break;

                case SourceListFilterType.LinkedPerson:
                    var selectedPerson = _presenter.PersonList[index];
                    _presenter.GotoPerson(selectedPerson);
                    break;
            }
        }
        else if ((_currentStack == STACKHISTORY) && (index < lstSource.VirtualListSize))
        {
            ICitation citation = _presenter.historyItems[index];
            // A history citation that has a master source opens that source for editing; any other
            // citation opens the citation itself.
            if (citation != null && citation.Master != null)
            {
                _presenter.EditMasterSource(citation.Master);
            }
            else if (citation != null)
            {
                _presenter.EditSourceCitation(citation);
            }
        }
    }

    private void addItemToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // On the groups stack, Add creates a master source for the full-list and master-source
        // filters, a repository for the repository filter, and nothing for linked people. On the
        // history stack it always adds a master source.
        if (_currentStack == STACKGROUPS)
        {
            switch ((SourceListFilterType)_currentSortIndex)
            {
                case SourceListFilterType.All:
                case SourceListFilterType.MasterSource:
                    _presenter.AddMasterSource();
                    break;
                
                case SourceListFilterType.Repository:
                    _presenter.AddRepository();
                    break;
            }

        }
        else if (_currentStack == STACKHISTORY)
        {
            _presenter.AddMasterSource();
        }
    }

    private void deleteItemToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Row 0 of the selection is read directly, so callers must make sure a row is selected;
        // PreviewKeyDown checks this and the menu path follows from the Opening handler.
        int index = lstSource.SelectedIndices[0];
        // As with double-click, the unlinked row of a filtered list is excluded.
        if ((_currentStack == STACKGROUPS) && (index < (lstSource.VirtualListSize - 1)))
        {
            var selectedFilter = (SourceListFilterType)_currentSortIndex;

            switch (selectedFilter)
            {
                case SourceListFilterType.MasterSource:
                    var selectedMasterSource = _presenter.MasterSourceList[index];
                    _presenter.DeleteMasterSource(selectedMasterSource);
                    break;

                case SourceListFilterType.Repository:
                    var selectedRepository = _presenter.RepositoryList[index];
                    _presenter.DeleteRepository(selectedRepository);
                    break;

                case SourceListFilterType.LinkedPerson:
                    var selectedPerson = _presenter.PersonList[index];
                    _presenter.DeletePerson(selectedPerson);
                    break;
            }
        }
        else if ((_currentStack == STACKHISTORY) && (index < lstSource.VirtualListSize))
        {
            // A history citation with a master source deletes that master source; one without
            // deletes just the citation.
            var citation = _presenter.historyItems[index];
            if(citation != null && citation.Master != null)
            {
                _presenter.DeleteMasterSource(citation.Master);
            }
            else if (citation != null)
            {
                _presenter.DeleteSourceCitation(citation);
            }
        }
    }

    private void editSourceToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Mirrors the double-click behaviour without the read-only checks; the Opening handler
        // disables this item in read-only mode.
        int index = lstSource.SelectedIndices[0];
        if ((_currentStack == STACKGROUPS) && (index < (lstSource.VirtualListSize - 1)))
        {
            var selectedFilter = (SourceListFilterType)_currentSortIndex;

            switch (selectedFilter)
            {
                case SourceListFilterType.MasterSource:
                    var selectedMasterSource = _presenter.MasterSourceList[index];
                    _presenter.EditMasterSource(selectedMasterSource);
                    break;

                case SourceListFilterType.Repository:
                    var selectedRepository = _presenter.RepositoryList[index];
                    _presenter.EditRepository(selectedRepository);
                    break;

                case SourceListFilterType.LinkedPerson:
                    var selectedPerson = _presenter.PersonList[index];
                    _presenter.GotoPerson(selectedPerson);
                    break;
            }
        }
        else if ((_currentStack == STACKHISTORY) && (index < lstSource.VirtualListSize))
        {
            ICitation citation = _presenter.historyItems[index];
            if (citation != null && citation.Master != null)
            {
                _presenter.EditMasterSource(citation.Master);
            }
            else if (citation != null)
            {
                _presenter.EditSourceCitation(citation);
            }
        }
    }

    private void addNewSourceCitationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        int index = lstSource.SelectedIndices[0];
        if ((_currentStack == STACKGROUPS) && (index < lstSource.VirtualListSize - 1))
        {
            // In the groups stack, new citations can be added only under the master-source filter,
            // where the row is an IMasterSource.
            if (_currentSortIndex == (int)SourceListFilterType.MasterSource)
            {
                IMasterSource selectedMasterSource = _presenter.MasterSourceList[index];
                _presenter.AddSourceCitation(selectedMasterSource);
            }
        }
        else if ((_currentStack == STACKHISTORY) && (index < lstSource.VirtualListSize))
        {
            ICitation selectedCitation = _presenter.historyItems[index];
            // A history citation without a master source gives the new citation nothing to attach
            // to, so the click does nothing.
            if (selectedCitation != null && selectedCitation.Master != null)
            {
                _presenter.AddSourceCitation(selectedCitation.Master);
            }
        }
    }

    private void manageSourcesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Manage opens the master-source manager for the full-list and master-source filters and
        // for history, the repository manager for the repository filter, and nothing for linked
        // people.
        if (_currentStack == STACKGROUPS)
        {
            var selectedFilter = (SourceListFilterType)_currentSortIndex;

            switch (selectedFilter)
            {
                case SourceListFilterType.All:
                case SourceListFilterType.MasterSource:
                    _presenter.ManageMasterSources();
                    break;

                case SourceListFilterType.Repository:
                    _presenter.ManageRepositories();
                    break;
            }
        }
        else if (_currentStack == STACKHISTORY)
        {
            _presenter.ManageMasterSources();
        }
    }

    /// <summary>
    /// Rebuilds the menu on every opening from the selection, the stack and the filter. All items
    /// are first enabled, then hidden or relabelled to fit. The read-only block at the end runs
    /// last, so it overrides anything enabled above.
    /// </summary>
    private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (lstSource.SelectedIndices.Count > 0)
        {
            editPersonToolStripMenuItem.Enabled = true;
            addItemToolStripMenuItem.Enabled = true;
            editSourceToolStripMenuItem.Enabled = true;
            deleteItemToolStripMenuItem.Enabled = true;
            manageSourcesToolStripMenuItem.Enabled = true;
            toolStripSeparator2.Enabled = true;
            addNewSourceCitationToolStripMenuItem.Enabled = true;

            int index = lstSource.SelectedIndices[0];
            // On the history stack, editing and deleting need a citation, and adding a citation
            // needs one with a master source.
            if ((index < lstSource.VirtualListSize) && (_currentStack == STACKHISTORY))
            {
                ICitation selectedCitation = _presenter.historyItems[index];
                bool hasMaster = selectedCitation != null && selectedCitation.Master != null;
                bool hasCitation = selectedCitation != null;

                contextMenuStrip1.Visible = true;
                editPersonToolStripMenuItem.Visible = false;

                editSourceToolStripMenuItem.Enabled = hasCitation;
                editSourceToolStripMenuItem.Visible = true;

                deleteItemToolStripMenuItem.Enabled = hasCitation;

                manageSourcesToolStripMenuItem.Visible = true;
                toolStripSeparator2.Visible = true;

                addNewSourceCitationToolStripMenuItem.Enabled = hasMaster;
                addNewSourceCitationToolStripMenuItem.Visible = true;
            }
            else if ((index < (lstSource.VirtualListSize - 1)) && (_currentStack == STACKGROUPS))
            {
                toolStripSeparator2.Visible = true;
                contextMenuStrip1.Visible = true;
                editSourceToolStripMenuItem.Visible = true;

                toolStripSeparator2.Visible = true;
                addNewSourceCitationToolStripMenuItem.Visible = true;
                manageSourcesToolStripMenuItem.Visible = true;

                var selectedFilter = (SourceListFilterType)_currentSortIndex;

                switch (selectedFilter)
                {
                    case SourceListFilterType.MasterSource:
                        // A null entry in the presenter's list hides the edit item.
                        if (_presenter.MasterSourceList[index] != null)
                            editSourceToolStripMenuItem.Text = string.Format(GlobalStrings.EditCombined, GlobalStrings.Source) + "...";
                        else
                            editSourceToolStripMenuItem.Visible = false;
                        addNewSourceCitationToolStripMenuItem.Visible = true;

                        toolStripSeparator2.Visible = true;

                        editPersonToolStripMenuItem.Visible = false;

                        addItemToolStripMenuItem.Visible = true;
                        addItemToolStripMenuItem.Text = string.Format(GlobalStrings.AddItem, GlobalStrings.Source) + "...";

                        deleteItemToolStripMenuItem.Visible = true;
                        deleteItemToolStripMenuItem.Text = string.Format(GlobalStrings.DeleteCombined, GlobalStrings.Source);

                        manageSourcesToolStripMenuItem.Text = string.Format(GlobalStrings.ManageCombined, GlobalStrings.SourcesLabel + "...");
                        break;

                    case SourceListFilterType.Repository:
                        if (_presenter.RepositoryList[index] != null)
                            editSourceToolStripMenuItem.Text = string.Format(GlobalStrings.EditCombined, GlobalStrings.Repository) + "...";
                        else
                            editSourceToolStripMenuItem.Visible = false;
                        addNewSourceCitationToolStripMenuItem.Visible = false;

                        toolStripSeparator2.Visible = false;

                        editPersonToolStripMenuItem.Visible = false;

                        addItemToolStripMenuItem.Text = string.Format(GlobalStrings.AddItem, GlobalStrings.Repository) + "...";

                        deleteItemToolStripMenuItem.Visible = true;
                        deleteItemToolStripMenuItem.Text = string.Format(GlobalStrings.DeleteCombined, GlobalStrings.Repository);

                        manageSourcesToolStripMenuItem.Text = string.Format(GlobalStrings.ManageCombined, GlobalStrings.MasterRepositoriesTitle + "...");
                        break;

                    // In the linked-person view the edit item becomes "go to person", and the
                    // person-edit item replaces add, delete, manage and new citation.
                    case SourceListFilterType.LinkedPerson:
                        editSourceToolStripMenuItem.Text = string.Format(GlobalStrings.GoToDest, GlobalStrings.Person);
                        toolStripSeparator2.Visible = false;

                        addItemToolStripMenuItem.Visible = false;
                        deleteItemToolStripMenuItem.Visible = false;
                        addNewSourceCitationToolStripMenuItem.Visible = false;

                        editPersonToolStripMenuItem.Visible = true;
                        manageSourcesToolStripMenuItem.Visible = false;
                        break;
                }
            }
            else
            {
                // The unlinked row, or an index past the list, gets no menu.
                e.Cancel = true;
            }
        }
        else
        {
            // With no selection, only adding and managing stay enabled. The labels default to the
            // source wording, and the repository and person filters then adjust them.
            editPersonToolStripMenuItem.Enabled = false;
            addItemToolStripMenuItem.Enabled = true;
            editSourceToolStripMenuItem.Enabled = false;
            deleteItemToolStripMenuItem.Enabled = false;
            manageSourcesToolStripMenuItem.Enabled = true;
            toolStripSeparator2.Enabled = false;
            addNewSourceCitationToolStripMenuItem.Enabled = false;

            editPersonToolStripMenuItem.Visible = false;
            addItemToolStripMenuItem.Visible = true;
            editSourceToolStripMenuItem.Visible = true;
            deleteItemToolStripMenuItem.Visible = true;
            manageSourcesToolStripMenuItem.Visible = true;
            toolStripSeparator2.Visible = true;
            addNewSourceCitationToolStripMenuItem.Visible = true;

            addItemToolStripMenuItem.Text = string.Format(GlobalStrings.AddItem, GlobalStrings.Source) + "...";
            deleteItemToolStripMenuItem.Text = string.Format(GlobalStrings.DeleteCombined, GlobalStrings.Source);
            manageSourcesToolStripMenuItem.Text = string.Format(GlobalStrings.ManageCombined, GlobalStrings.SourcesLabel + "...");

            if (_currentStack == STACKGROUPS)
            {
                switch ((SourceListFilterType)_currentSortIndex)
                {
                    case SourceListFilterType.Repository:
                        editPersonToolStripMenuItem.Visible = false;

                        toolStripSeparator2.Visible = false;
                        addNewSourceCitationToolStripMenuItem.Visible = false;

                        addItemToolStripMenuItem.Text = string.Format(GlobalStrings.AddItem, GlobalStrings.Repository) + "...";

                        editSourceToolStripMenuItem.Text = string.Format(GlobalStrings.EditCombined, GlobalStrings.Repository) + "...";

                        deleteItemToolStripMenuItem.Text = string.Format(GlobalStrings.DeleteCombined, GlobalStrings.Repository);

                        manageSourcesToolStripMenuItem.Text = string.Format(GlobalStrings.ManageCombined, GlobalStrings.MasterRepositoriesTitle + "...");
                        break;

                    case SourceListFilterType.LinkedPerson:
                        editPersonToolStripMenuItem.Visible = true;

                        addItemToolStripMenuItem.Visible = false;
                        deleteItemToolStripMenuItem.Visible = false;
                        manageSourcesToolStripMenuItem.Visible = false;
                        toolStripSeparator2.Visible = false;
                        addNewSourceCitationToolStripMenuItem.Visible = false;

                        editSourceToolStripMenuItem.Text = string.Format(GlobalStrings.GoToDest, GlobalStrings.Person);
                        break;
                }
            }
        }

        // Read-only mode disables every menu item, whatever the branches above set.
        if (_presenter.IsReadOnly())
        {
            editSourceToolStripMenuItem.Enabled = false;
            toolStripSeparator2.Enabled = false;
            addItemToolStripMenuItem.Enabled = false;
            deleteItemToolStripMenuItem.Enabled = false;
            addNewSourceCitationToolStripMenuItem.Enabled = false;
            editPersonToolStripMenuItem.Enabled = false;
            manageSourcesToolStripMenuItem.Enabled = false;
        }
    }

    private void editPersonToolStripMenuItem_Click(object sender, EventArgs e)
    {
        int index = lstSource.SelectedIndices[0];
        // The last row is excluded because it is the unlinked entry. The row is read from
        // PersonList, which this item only shows under the linked-person filter.
        if (index < lstSource.VirtualListSize - 1)
        {
            IPerson selectedPerson = _presenter.PersonList[index];
            if (selectedPerson != null)
            {
                _presenter.EditPerson(selectedPerson);
            }
        }
    }

    #endregion

    private void lstSource_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        // The Delete key reuses the menu's delete handler, but only when a row is selected,
        // because that handler reads the first selected index without checking.
        if (e.KeyData == Keys.Delete && lstSource.SelectedIndices.Count > 0)
        {
            deleteItemToolStripMenuItem_Click(null, null);
        }
    }
    /// <summary>
    /// Also disposes the presenter and the debounce timer. The timer was created outside the
    /// designer's components container, so components.Dispose does not cover it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_presenter is not null)
            {
                _presenter.Dispose();
            }

            if (components != null)
            {
                components.Dispose();
            }

            delayTimer.Dispose();
        }
        base.Dispose(disposing);
    }
}
