/*
 * Drives the sources list: it keeps the sorted list behind whichever filter is active (all, master
 * sources, repositories or linked people), remembers the picked item, and reacts to broker events
 * about data changes by reloading that list. Each GetXxx method sets _activeFilter and, when
 * forced or not yet loaded, asks the data service for a sorted list asynchronously, disposing the
 * old list on the UI thread before storing the new one. Change handlers funnel into OnModified or
 * UpdateCurrentFilterList, which reload the active list and then work out the row the view should
 * select. When the work item is not active they only set bDirty, and WorkItem_Activated performs
 * the deferred refresh. User actions from the view become event publications or commands, with the
 * target placed in work item State just before the command runs, and historyItemIDs and
 * historyItems mirror the history service's citation entries.
 */
namespace FTM.UI.SourceModule
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using FTM.Data;
    using FTM.Data.Sort;
    using FTM.Shared;
    using FTM.UI.Common;

    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.Commands;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using Microsoft.Practices.SmartClient.Library;
    using TaldaTor.Shared.Data;
    using TaldaTor.Shared.Interfaces;

    public class SourcesListViewPresenter : Presenter<ISourcesListView>
    {
        /// <summary>
        /// Kept index-aligned with historyItems: entry i holds the ID of citation i.
        /// LogHistoryItemChanges, DeleteHistoryItem and LoadHistoryList always add or remove in
        /// both lists together, and DeleteHistoryItem relies on that to remove by position.
        /// </summary>
        private List<SourceID> historyItemIDs = new List<SourceID>();
        public List<ICitation> historyItems = new List<ICitation>();

        /// <summary>
        /// Cached citation count per master source, written from the master's live Citations.Count
        /// by the add, edit and link handlers; entries are dropped when a master source or its
        /// citations are deleted and the whole map is cleared on global refresh.
        /// </summary>
        public Dictionary<IMasterSource, int> MasterSourceCitationCounts = new Dictionary<IMasterSource, int>();
        /// <summary>
        /// Row caches keyed by an int; this class only clears them, on global refresh, so rows
        /// built before a refresh are not reused after it.
        /// </summary>
        public IDictionary<int, ListViewItem> CachedPersonItems = new Dictionary<int, ListViewItem>();
        public IDictionary<int, ListViewItem> CachedRepositoryItems = new Dictionary<int, ListViewItem>();

        private IHistoryListService _historyManager;

        /// <summary>
        /// Which list the view shows; set only by the GetXxx methods and read by
        /// UpdateCurrentFilterList, the master source handlers and WorkItem_Activated.
        /// </summary>
        private SourceListFilterType _activeFilter;

        /// <summary>
        /// The item picked in the active list: a master source, repository, person or citation.
        /// UpdateCurrentFilterList uses it to restore the selection after a reload.
        /// </summary>
        private object _selectedObject;
        /// <summary>
        /// Row index remembered for the master source list only; it may equal Count, meaning past
        /// the last row with nothing selected.
        /// </summary>
        private int _selectedIndex;

        private PersonManager _people;
        private IDataService _dataManager;

        /// <summary>
        /// Injected by the framework; People is cached at the same moment, so the service must be
        /// set before any member that reads _people or _dataManager runs.
        /// </summary>
        [ServiceDependency]
        public IDataService DataService
        {
            set
            {
                _dataManager = value;
                _people = _dataManager.People;
            }
        }

        /// <summary>
        /// Resolved from the work item's services on first read and reused afterwards; the true
        /// argument asks the service collection to require that the service exists.
        /// </summary>
        public IHistoryListService HistoryManager
        {
            get
            {
                if (_historyManager == null)
                {
                    _historyManager = WorkItem.Services.Get<IHistoryListService>(true);
                }

                return _historyManager;
            }
        }

        /// <summary>
        /// Looked up afresh on every read from the citation ID stored under SelectedCitation in the
        /// root work item state, so it reflects that state at the time of the call.
        /// </summary>
        public ICitation SelectedSource
        {
            get
            {
                SourceID citationID = ID.Get<SourceID>(this.WorkItem.RootWorkItem.State["SelectedCitation"]);

                return _dataManager.Citations.Get(citationID);
            }
        }

        /// <summary>
        /// True only in master source mode when a selected citation exists and has no master; each
        /// SelectedSource read is a separate lookup.
        /// </summary>
        public bool SelectedCitationHasNoMasterSource => _activeFilter == SourceListFilterType.MasterSource && this.SelectedSource != null && this.SelectedSource.Master == null;

        /// <summary>
        /// Applies at most one refresh on activation. A one-shot SelectToViewAllCitation request
        /// from the parent wins and is reset to false; otherwise a pending bDirty refresh is done;
        /// otherwise, in linked-person mode, the list is rebuilt when the view's color column flag
        /// no longer matches ShowColorCodingColumn.
        /// </summary>
        private void WorkItem_Activated(object sender, EventArgs e)
        {
            // Cast to a nullable bool so a null state value counts the same as false.
            var selectSourceAll = (bool?)base.WorkItem.Parent.State["SelectToViewAllCitation"];
            if (selectSourceAll != null && selectSourceAll.Value == true)
            {
                base.WorkItem.Parent.State["SelectToViewAllCitation"] = false;
                base.View.SetSourceListFilterType(SourceListFilterType.All, true);
            }
            else if (bDirty)
            {
                // Cleared before refreshing so a deferred update is applied once.
                bDirty = false;
                UpdateCurrentFilterList(SelectedSource, true);
            }
            else
            {
                if (_activeFilter == SourceListFilterType.LinkedPerson
                    && base.View.ShowColorCodingColumn != ShowColorCodingColumn())
                {
                    UpdateCurrentFilterList(SelectedSource, true);
                }
            }
        }

        /// <summary>
        /// Seeds the All list with its single category entry, so GetSourceAll reports 1 while only
        /// that entry is present.
        /// </summary>
        public SourcesListViewPresenter()
        {
            _allList = new List<string>();
            _allList.Add(GlobalStrings.CategoryAll);
        }

        /// <summary>
        /// Drops every cached count and row, then forces a rebuild of the active list around the
        /// current citation selection.
        /// </summary>
        [EventSubscription(EventTopicNames.GlobalRefresh, ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            MasterSourceCitationCounts.Clear();
            CachedPersonItems.Clear();
            CachedRepositoryItems.Clear();
            UpdateCurrentFilterList(SelectedSource, true);
        }

        private List<string> _allList;

        public List<string> AllList => _allList;

        /// <summary>
        /// Switching to the All filter needs no loading; the result is just the number of entries
        /// in _allList.
        /// </summary>
        public int GetSourceAll(bool bForced)
        {
            _activeFilter = SourceListFilterType.All;
            return (_allList.Count);
        }


        private IFtmMasterSourceSortedList _masterSourceList;
        public IFtmMasterSourceSortedList MasterSourceList => _masterSourceList;

        /// <summary>
        /// Switches to master source mode and returns the master source count. When forced or not
        /// yet loaded, and the manager supports sorting, a title-sorted list is loaded; because the
        /// continuation is bound to FromCurrentSynchronizationContext, this must be called on a
        /// thread with a synchronization context, such as the UI thread.
        /// </summary>
        public Task<int> GetMasterSource(bool bForced)
        {
            _activeFilter = SourceListFilterType.MasterSource;

            if ((bForced || _masterSourceList == null)
                && _dataManager.MasterSources is IFtmMasterSourceManager ftmData)
            {
                return ftmData.GetSortedByTitle().ContinueWith(task =>
                    {
                        // A faulted or canceled load reports 0 and leaves the previous list in
                        // place.
                        if (task.Status != TaskStatus.RanToCompletion)
                        {
                            return 0;
                        }

                        // The old list is disposed only after a successful load, immediately
                        // before the field is replaced.
                        _masterSourceList?.Dispose();
                        _masterSourceList = task.Result;
                        return _masterSourceList.Count;
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
            }

            // No load was started, so the cached count, or 0 before the first load, is returned as
            // an already completed task.
            return Task.FromResult(_masterSourceList?.Count ?? 0);
        }

        // Repositories handling
        private IFtmRepositorySortedList _repositoryList = null;


        public IFtmRepositorySortedList RepositoryList => _repositoryList;

        /// <summary>
        /// Same pattern as GetMasterSource for repositories, sorted by name.
        /// </summary>
        public Task<int> GetRepository(bool bForced)
        {
            _activeFilter = SourceListFilterType.Repository;

            if ((bForced || _repositoryList == null)
                && _dataManager.Repositories is IFtmRepositoryManager ftmData)
            {
                   return ftmData.GetSortedByName().ContinueWith(task =>
                        {
                            if (task.Status != TaskStatus.RanToCompletion)
                            {
                                return 0;
                            }

                            _repositoryList?.Dispose();
                            _repositoryList = task.Result;
                            return _repositoryList.Count;
                        },
                        TaskScheduler.FromCurrentSynchronizationContext());
            }

            // Unlike GetMasterSource, the no-load path reads the cached count in a task on the
            // default scheduler, so the value is read when that task runs.
            return Task.Factory.StartNew(() => _repositoryList?.Count ?? 0,
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    TaskScheduler.Default);
        }

        // Person handling
        private IFtmPersonSortedList _personList;

        public IFtmPersonSortedList PersonList => _personList;

        /// <summary>
        /// Set when a change arrives while the work item is not active; WorkItem_Activated consumes
        /// it to refresh once on return.
        /// </summary>
        private bool bDirty;

        /// <summary>
        /// Same load pattern for people using the manager's default sort; the list also feeds
        /// BuildToolTip's row lookup.
        /// </summary>
        public Task<int> GetSourceLinkedPerson(bool bForced)
        {
            _activeFilter = SourceListFilterType.LinkedPerson;
            if ((bForced || _personList == null)
                && _dataManager.People is IFtmPersonManager ftmData)
            {
                    return ftmData.GetSorted().ContinueWith(task =>
                        {
                            if (task.Status != TaskStatus.RanToCompletion)
                            {
                                return 0;
                            }

                            _personList?.Dispose();
                            _personList = task.Result;
                            return _personList.Count;
                        },
                        TaskScheduler.FromCurrentSynchronizationContext());
            }

            return Task.Factory.StartNew(() => _personList?.Count ?? 0,
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    TaskScheduler.Default);
        }


        // Places handling
        private List<IPlace> _placeList = null;
        public List<IPlace> PlaceList => _placeList;



        /// <summary>
        /// Payload is the chosen container, null for all citations, a bool flag and the active
        /// filter at the time of publishing.
        /// </summary>
        [EventPublication(EventTopicNames.SourceFilterChanged)]
        public event EventHandler<EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>> SourceFilterChanged;

        [EventPublication(EventTopicNames.SourceFilterSelected)]
        public event EventHandler<EventArgs<Tuple<Predicate<ICitation>, bool>>> SourceFilterSelected;

        [EventPublication(EventTopicNames.SourceFilterPersonSelected)]
        public event EventHandler<EventArgs<IPerson>> SourceFilterPersonSelected;

        [EventPublication(EventTopicNames.PersonSelected)]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        /// <summary>
        /// Publishes a null container with the flag true for the All filter.
        /// </summary>
        internal void SelectSourceAll()
        {
            SourceFilterChanged.Raise(this, new EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>(Tuple.Create<ICitationContainer, bool, SourceListFilterType>(null, true, _activeFilter)));
        }

        /// <summary>
        /// Remembers the master source, stores its ID under SelectedMasterSource in root state, and
        /// publishes it with the flag false, while the repository, person and history selections
        /// pass true.
        /// </summary>
        internal void SelectMasterSource(IMasterSource selectedItem)
        {
            _selectedObject = selectedItem;
            this.WorkItem.RootWorkItem.State["SelectedMasterSource"] = ID.Get<SourceID>(selectedItem);
            SourceFilterChanged.Raise(this, new EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>(Tuple.Create<ICitationContainer, bool, SourceListFilterType>(selectedItem, false, _activeFilter)));
        }

        /// <summary>
        /// Repository and person selections only remember the item and publish it; they write
        /// nothing to work item state.
        /// </summary>
        internal void SelectSourceRepository(IRepository selectedItem)
        {
            _selectedObject = selectedItem;
            SourceFilterChanged.Raise(this, new EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>(Tuple.Create<ICitationContainer, bool, SourceListFilterType>(selectedItem, true, _activeFilter)));
        }

        internal void SelectSourceLinkedToPerson(IPerson selectedItem)
        {
            _selectedObject = selectedItem;
            SourceFilterChanged.Raise(this, new EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>(Tuple.Create<ICitationContainer, bool, SourceListFilterType>(selectedItem, true, _activeFilter)));
        }

        /// <summary>
        /// A citation whose master is a container publishes that master like a normal selection. A
        /// citation with no master is published instead as an ID predicate through
        /// SourceFilterSelected. A null citation publishes nothing but still clears
        /// _selectedObject.
        /// </summary>
        internal void SelectSourceInHistoryList(ICitation selectedItem)
        {
            this._selectedObject = selectedItem;
            if (selectedItem?.Master is ICitationContainer masterCitation)
            {
                SourceFilterChanged.Raise(this, new EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>>(Tuple.Create<ICitationContainer, bool, SourceListFilterType>(masterCitation, true, _activeFilter)));
            }
            else if (selectedItem != null)
            {
                // The data service builds the predicate from the citation's ID.
                var filter = this._dataManager.FilterCitation_ByID(selectedItem.ID);
                SourceFilterSelected.Raise(this, new EventArgs<Tuple<Predicate<ICitation>, bool>>(Tuple.Create<Predicate<ICitation>, bool>(filter, true)));
            }
        }

        // Source handling
        [EventSubscription(EventTopicNames.SourceCitationAdded, ThreadOption.UserInterface)]
        public void HandleSourceAdded(object sender, EventArgs<ICitation> e)
        {
            // Logs the currently selected citation, not e.Data, to history, then clears the view's
            // selected indexes before any rebuild.
            this.LogHistoryItemChanges(this.SelectedSource, GlobalStrings.History_SourceAdded);
            this.View.ResetSelectedIndexes();

            // Update the master source's citation count if the added citation is part of it
            if (e.Data != null && e.Data.Master != null)
            {
                // The stored count is the master's citation count as it stands after the add.
                var citationManager = e.Data.Master as ICitationContainer;

                int count = citationManager.Citations.Count;
                MasterSourceCitationCounts[e.Data.Master] = count;
            }

            // When active, the selection is cleared and the list rebuilt now, so the master source
            // branch positions on the selected citation's master; when inactive, the rebuild waits
            // for activation via bDirty.
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                _selectedObject = null;
                UpdateCurrentFilterList(this.SelectedSource, true);
            }
            else
            {
                _selectedObject = null;
                bDirty = true;
            }
        }

        [EventSubscription(EventTopicNames.SourceCitationEdited, ThreadOption.UserInterface)]
        public void HandleSourceChanged(object sender, EventArgs<ICitation> e)
        {
            this.LogHistoryItemChanges(this.SelectedSource, GlobalStrings.History_SourceChanged);

            // Every cached master's count is recomputed, not only the edited citation's. Keys are
            // copied to an array first because assigning through the indexer while enumerating
            // Keys can invalidate the enumerator.
            if (0 < MasterSourceCitationCounts.Count)
            {
                var masterSources = new IMasterSource[MasterSourceCitationCounts.Count];
                MasterSourceCitationCounts.Keys.CopyTo(masterSources, 0);

                foreach (var masterSource in masterSources)
                {
                    var count = 0;
                    if (masterSource != null)
                    {
                        count = (masterSource as ICitationContainer).Citations.Count;
                    }

                    MasterSourceCitationCounts[masterSource] = count;
                }
            }

            // An edit coming from EditSourceViewPresenter can skip the immediate rebuild through
            // NeedUpdateView; in that case, or when inactive, bDirty defers it. This is the one
            // handler that rebuilds with bForced false.
            var bViewNeedUpdate = true;
            if (sender is EditSourceViewPresenter)
            {
                bViewNeedUpdate = (sender as EditSourceViewPresenter).NeedUpdateView;
            }
            if (WorkItemStatus.Active == WorkItem.Status && bViewNeedUpdate)
                UpdateCurrentFilterList(this.SelectedSource, false);
            else
                bDirty = true;
        }

        [EventSubscription(EventTopicNames.SourceCitationDeleted, ThreadOption.UserInterface)]
        public void HandleSourceDeleted(object sender, EventArgs<CitationData[]> e)
        {
            // Indexes are reset even when e.Data is null, and OnModified below runs in either
            // case.
            View.ResetSelectedIndexes();
            if (e.Data != null)
            {
                // first get the collection of all the MasterSources that are affected
                IEnumerable<SourceID> distinct = e.Data.Select(i => i.MasterSourceID).Where(i => i != null).Distinct();

                // next delete the history items referencing the Citations
                foreach (var item in e.Data)
                {
                    // Removes the citation from the local lists if present and from the history
                    // service.
                    this.DeleteHistoryItem(item.ID);
                }

                // now remove the MasterSource of each affected Citation from the Master Source Citation Counts collection
                foreach (var id in distinct)
                {
                    // Each affected master's cached count is removed rather than recomputed; the
                    // data service is fetched from the work item's services here.
                    var master = WorkItem.Services.Get<IDataService>().MasterSources.Get(id);
                    this.MasterSourceCitationCounts.Remove(master);
                }
            }

            this.OnModified();
        }

        [EventSubscription(EventTopicNames.SourceLinkAdded, ThreadOption.UserInterface)]
        public void HandleSourceLinkAdded(object sender, EventArgs<System.Collections.Generic.IList<Tuple<ICitationContainer, ICitation>>> e)
        {
            // Each added link logs its own citation to history, unlike the add and delete
            // handlers, which log SelectedSource, and refreshes its master's cached count.
            foreach (var link in e.Data)
            {
                this.LogHistoryItemChanges(link.Item2, GlobalStrings.History_SourceLinkAdded);

                // If this is a source citation, then we need to update the master source's citation counts
                if (link.Item2 != null && link.Item2.Master != null)
                {
                    var citationManager = link.Item2.Master as ICitationContainer;
                    int count = citationManager.Citations.Count;
                    MasterSourceCitationCounts[link.Item2.Master] = count;
                }
            }
            OnModified();
        }

        [EventSubscription(EventTopicNames.SourceLinkDeleted, ThreadOption.UserInterface)]
        public void HandleSourceLinkDeleted(object sender, EventArgs<Tuple<ICitationContainer, ICitation>> e)
        {
            // Logs SelectedSource, not the unlinked citation, then refreshes the unlinked
            // citation's master count.
            this.LogHistoryItemChanges(this.SelectedSource, GlobalStrings.History_SourceLinkDeleted);

            // If this is a source citation, then we need to update the master source's citation counts
            if (e.Data.Item2 != null && e.Data.Item2.Master != null)
            {
                var citationManager = e.Data.Item2.Master as ICitationContainer;
                int count = citationManager.Citations.Count;
                MasterSourceCitationCounts[e.Data.Item2.Master] = count;
            }
            OnModified();
        }

        [EventSubscription(EventTopicNames.BeforeMasterSourceDelete, ThreadOption.UserInterface)]
        public void HandleBeforeMasterSourceDelete(object sender, EventArgs<IMasterSource> e)
        {
            // Citations are found by master ID while the master still exists, their history
            // entries removed, and the master's cached count dropped. No list refresh is triggered
            // by this handler.
            if (e.Data != null)
            {
                // first delete the history items referencing the Citations of the Master Source
                var filter = _dataManager.FilterCitation_ByMasterSource(e.Data.ID);
                // A null result skips the history cleanup.
                var citations = _dataManager.Citations.FindAll(filter);
                if (citations != null)
                {
                    foreach (var citation in citations)
                    {
                        this.DeleteHistoryItem(citation.ID);
                    }
                }

                // now remove the MasterSource from the Master Source Citation Counts collection
                this.MasterSourceCitationCounts.Remove(e.Data);
            }
        }

        // Master sources handling
        [EventSubscription(EventTopicNames.MasterSourceAdded, ThreadOption.UserInterface)]
        public void HandleMasterSourceAdded(object sender, EventArgs<IMasterSource> e)
        {
            // After adding a master source, the insertion point
            // is for the new master source so we should update the _selectedObject
            // to be the current master source.  Not doing that was causing the Add
            // command to add the citation to the source selected prior to adding the
            // master source, rather than on the newly added master source.
            if (_activeFilter == SourceListFilterType.MasterSource)
            {
                this._selectedObject = e.Data;
            }
            this.OnModified();
        }


        [EventSubscription(EventTopicNames.MasterSourceChanged, ThreadOption.UserInterface)]
        public void HandleMasterSourceChanged(object sender, EventArgs<IMasterSource> e)
        {
            // As with the add case, in master source mode the changed master becomes the selection
            // so the rebuild keeps it selected.
            if (_activeFilter == SourceListFilterType.MasterSource)
            {
                this._selectedObject = e.Data;
            }
            this.OnModified();
        }


        [EventSubscription(EventTopicNames.MasterSourceDeleted, ThreadOption.UserInterface)]
        public void HandleMasterSourceDeleted(object sender, EventArgs<MasterSourceData> e)
        {
            // Triggers a rebuild only; no cached counts or history are touched here.
            this.OnModified();
        }


        /// <summary>
        /// Shared by the change handlers: forces a rebuild of the active list around the selected
        /// citation when the work item is active, else marks it dirty for WorkItem_Activated.
        /// </summary>
        private void OnModified()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
                UpdateCurrentFilterList(this.SelectedSource, true);
            else
                bDirty = true;
        }

        // Repositories handling

        [EventSubscription(EventTopicNames.MasterRepositoryAdded, ThreadOption.UserInterface)]
        public void HandleMasterRepositoryAdded(object sender, EventArgs<IRepository> e)
        {
            this.OnModified();
        }



        [EventSubscription(EventTopicNames.MasterRepositoryChanged, ThreadOption.UserInterface)]
        public void HandleMasterRepositoryChanged(object sender, EventArgs<IRepository> e)
        {
            this.OnModified();
        }

        [EventSubscription(EventTopicNames.MasterRepositoryDeleted, ThreadOption.UserInterface)]
        public void HandleMasterRepositoryDeleted(object sender, EventArgs<IRepository> e)
        {
            this.OnModified();
        }

        // People handling

        [EventSubscription(EventTopicNames.PersonAdded, ThreadOption.UserInterface)]
        public void HandlePersonAdded(object sender, EventArgs<IPerson> e)
        {
            this.OnModified();
        }

        [EventSubscription(EventTopicNames.PersonNameChanged, ThreadOption.UserInterface)]
        public void HandlePersonNameChanged(object sender, EventArgs<IPerson> e)
        {
            this.OnModified();
        }

        [EventSubscription(EventTopicNames.PersonDeleted, ThreadOption.UserInterface)]
        public void HandlePersonDeleted(object sender, EventArgs<PersonData> e)
        {
            this.OnModified();
        }

        [EventSubscription(EventTopicNames.ManyPersonsDeleted, ThreadOption.UserInterface)]
        public void HandleManyPersonsDeleted(object sender, EventArgs<IList<PersonData>> e)
        {
            this.OnModified();
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void HandleProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // The settings value is a flags set; any combination that includes SortOrder triggers
            // a rebuild, and the view is told of every change either way.
            if ((e.Data & ProgramSettingsInfoChanged.SettingsChanged.SortOrder) > 0)
            {
                this.OnModified();
            }
            this.View.PreferencesChanged(e.Data);
        }

        // Master source reveal handling
        [EventSubscription(EventTopicNames.MasterSourceReveal, ThreadOption.UserInterface)]
        public void HandleMasterSourceReveal(object sender, EventArgs<IMasterSource> args)
        {
            this.View.RevealMasterSource(args.Data);
        }

        // Repository reveal handling
        [EventSubscription(EventTopicNames.MasterRepositoryReveal, ThreadOption.UserInterface)]
        public void HandleRepositoryReveal(object sender, EventArgs<IRepository> args)
        {
            this.View.RevealRepository(args.Data);
        }

        // Actions
        private void UpdateCurrentFilterList(ICitation source, bool bForced)
        {
            // Reloads the active filter's list and tells the view which row to select. Only the
            // All branch passes bForced to the view; the other branches reload asynchronously and
            // call RefreshSourceList with false from a UI-thread continuation, after the new list
            // is stored. index is captured by those continuations and starts at 0 in each branch.
            int index = 0;
            switch (_activeFilter)
            {
                case SourceListFilterType.All:
                    {
                        // refresh the All list
                        GetSourceAll(true);

                        View.RefreshSourceList(index, bForced);
                        break;
                    }

                // Master source branch, in two phases. Before loading, the selected master's row
                // in the old list is saved in _selectedIndex: 0 when no list is loaded, Count when
                // the selection is empty or not a master source, unchanged when the master is not
                // in the old list.
                case SourceListFilterType.MasterSource:
                    {
                        {
                            if (_selectedObject is IMasterSource)
                            {
                                if (this._masterSourceList != null)
                                {
                                    int sortedIndex = this._masterSourceList.IndexOf((_selectedObject as IMasterSource).ID);
                                    if (sortedIndex >= 0)
                                    {
                                        this._selectedIndex = sortedIndex;
                                    }
                                }
                                else
                                {
                                    this._selectedIndex = 0;
                                }
                            }
                            else
                            {
                                this._selectedIndex = this._masterSourceList?.Count ?? 0;
                            }

                            if (this._selectedObject != null)
                            {
                                // Re-fetches the selection by ID so it refers to the data
                                // service's current master source; a selection that is not a
                                // master source becomes null.
                                this._selectedObject = (this._selectedObject as IMasterSource)?.ID is SourceID id
                                    ? this._dataManager.MasterSources.Get(id)
                                    : null;
                            }

                            // The row to aim for: the given citation's master when a citation is
                            // given, otherwise the remembered master source.
                            IMasterSource masterSource = (source != null ? source.Master : this._selectedObject as IMasterSource);
                            GetMasterSource(true).ContinueWith(task =>
                                {
                                    if (this._masterSourceList == null)
                                    {
                                        return;
                                    }

                                    // After loading, index is the target's row when it has one,
                                    // otherwise the saved _selectedIndex clamped to 0..Count.
                                    // Example with no citation: a master at row 5 is deleted and
                                    // the new list has 5 rows, so IndexOf gives -1, the clamp
                                    // gives 5 = Count, and nothing is selected.
                                    if (this._selectedIndex < 0)
                                    {
                                        if (masterSource != null)
                                        {
                                            index = this._masterSourceList.IndexOf(masterSource.ID);
                                        }
                                    }
                                    else
                                    {
                                        index = masterSource != null ? this._masterSourceList.IndexOf(masterSource.ID) : Math.Min(this._masterSourceList.Count, Math.Max(0, this._selectedIndex));
                                    }

                                    // A citation without a master puts the index at Count, past
                                    // the last row, so no master source is selected.
                                    if (masterSource == null && source != null)
                                    {
                                        index = this._masterSourceList.Count;
                                    }

                                    if (index < 0)
                                    {
                                        index = Math.Min(this._masterSourceList.Count, Math.Max(0, this._selectedIndex));
                                    }

                                    // Only an in-range index selects a master; Count leaves the
                                    // selection empty, yet that index is still saved and handed to
                                    // the view.
                                    if (index >= 0 && index < this._masterSourceList.Count)
                                    {
                                        this._selectedObject = this._masterSourceList[index];
                                    }
                                    else
                                    {
                                        this._selectedObject = null;
                                    }
                                    this._selectedIndex = index;

                                    this.View.RefreshSourceList(index, false);
                                }, 
                                CancellationToken.None, 
                                TaskContinuationOptions.None, 
                                TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        break;
                    }
                // Repository branch: the selected repository's row in the old list is captured
                // before reloading, or 0 when there is no list or no selected repository.
                case SourceListFilterType.Repository:
                    {
                        var repository = _selectedObject as IRepository;

                        int previousIndex = _repositoryList != null && repository != null ? _repositoryList.IndexOf(repository.ID) : 0;

                        GetRepository(true).ContinueWith(task =>
                            {
                                if (this._repositoryList == null)
                                {
                                    return;
                                }

                                // With no selected repository, the row of the citation's master's
                                // repository is used when found, otherwise index stays 0; when
                                // that chain is incomplete, index is Count, past the end.
                                if (repository == null)
                                {
                                    if (source != null && source.Master != null && source.Master.Repository != null)
                                    {
                                        int sortedIndex = this._repositoryList.IndexOf(source.Master.Repository.ID);
                                        if (sortedIndex >= 0)
                                        {
                                            index = sortedIndex;
                                        }
                                    }
                                    else
                                    {
                                        index = this._repositoryList.Count;
                                    }
                                }
                                else
                                {
                                    // A selected repository that is gone from the new list moves
                                    // to the row before its old position, for example row 3
                                    // deleted gives row 2; from row 0 this gives -1, and an empty
                                    // list gives 0.
                                    if (!this._repositoryList.Contains(repository.ID))
                                    {
                                        index = this._repositoryList.Count == 0 ? 0 : previousIndex - 1;
                                    }
                                    else
                                    {
                                        int sortedIndex = this._repositoryList.IndexOf(repository.ID);
                                        if (sortedIndex >= 0)
                                        {
                                            index = sortedIndex;
                                        }
                                    }
                                }

                                this.View.RefreshSourceList(index, false);
                            },
                            CancellationToken.None,
                            TaskContinuationOptions.None,
                            TaskScheduler.FromCurrentSynchronizationContext());
                        break;
                    }
                // Person branch: a remembered person keeps its row when still present, a person
                // absent from the new list leaves index at 0, and no selection gives Count.
                case SourceListFilterType.LinkedPerson:
                    {
                        var person = _selectedObject as IPerson;
                        GetSourceLinkedPerson(true).ContinueWith(task =>
                            {
                                if (this._personList == null)
                                {
                                    return;
                                }

                                if (person == null)
                                {
                                    index = this._personList.Count;
                                }
                                else
                                {
                                    if (this._personList.Contains(person.ID))
                                    {
                                        int sortedIndex = this._personList.IndexOf(person.ID);
                                        if (sortedIndex >= 0)
                                        {
                                            index = sortedIndex;
                                        }
                                    }
                                }

                                this.View.RefreshSourceList(index, false);
                            },
                            CancellationToken.None,
                            TaskContinuationOptions.None,
                            TaskScheduler.FromCurrentSynchronizationContext());
                        break;
                    }
            }
        }

        /// <summary>
        /// A non-null citation always gets a new history service entry, but is added to the local
        /// lists only the first time its ID is seen, so each citation appears there once, in
        /// first-logged order.
        /// </summary>
        private void LogHistoryItemChanges(ICitation source, string loggedAs)
        {
            if (source != null)
            {
                // Next, log this entry as a history item
                this.HistoryManager.AddHistoryEntry(new HistoryEntry(source.ID, source.ToString(), loggedAs, HistoryEntryType.Source, DateTime.Now));

                // Next, log a local list handle
                if (historyItemIDs.Contains(source.ID))
                {
                    int savedItemIndex = historyItems.IndexOf(source);
                }
                else
                {
                    historyItemIDs.Add(source.ID);
                    historyItems.Add(source);
                }
            }
        }

        /// <summary>
        /// Removes by the ID's position in both lists, relying on them staying aligned, and asks
        /// the history service to remove the entry even when no local handle existed.
        /// </summary>
        private void DeleteHistoryItem(SourceID sourceID)
        {
            // see if this Source has a local list handle
            if (historyItemIDs.Contains(sourceID))
            {
                int index = historyItemIDs.IndexOf(sourceID);

                // delete the local list handle
                historyItemIDs.RemoveAt(index);
                historyItems.RemoveAt(index);
            }

            // remove the history item entry
            HistoryManager.RemoveHistoryEntry(sourceID, HistoryEntryType.Source);
        }


        [EventSubscription(EventTopicNames.FocusSourceListView, ThreadOption.UserInterface)]
        public void HandleFocusSourceListView(object sender, EventArgs eventArgs)
        {
            this.View.ReceiveFocus();
        }

        /// <summary>
        /// Publishes a null predicate with the flag false through SourceFilterSelected.
        /// </summary>
        internal void SelectNullSource()
        {
            this.SourceFilterSelected.Raise(this, new EventArgs<Tuple<Predicate<ICitation>, bool>>(Tuple.Create<Predicate<ICitation>, bool>(null, false)));
        }

        // Contextual Menu Handling

        internal void EditSourceCitation(ICitation source)
        {
            // Does nothing for read-only data. Otherwise the citation object itself, not an ID as
            // with the other Selected keys, is put in the active work item's state, and the edit
            // command there is enabled and executed within the VolatileState scope.
            if (IsReadOnly() == false)
            {
                // The active work item comes from the concrete WorkItemActivationService; the true
                // argument requires the service to exist.
                WorkItem activeWorkItem = ((WorkItemActivationService)WorkItem.Services
                                .Get<IWorkItemActivationService>(true))
                                .ActiveWorkItem;

                using (new VolatileState(activeWorkItem.State))
                {
                    activeWorkItem.State["SelectedCitation"] = source;
                    activeWorkItem.Commands[AppCommands.EditSourceCitation].Status = CommandStatus.Enabled;
                    activeWorkItem.Commands[AppCommands.EditSourceCitation].Execute();
                }
            }
        }

        /// <summary>
        /// Uses this presenter's own work item, not the active one, storing the master's ID for the
        /// edit command.
        /// </summary>
        internal void EditMasterSource(IMasterSource masterSource)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMasterSource"] = ID.Get<SourceID>(masterSource);
                this.WorkItem.Commands[AppCommands.EditMasterSource].Execute();
            }
        }

        internal void EditRepository(IRepository repository)
        {
            WorkItem activeWorkItem = (WorkItem.Services
                            .Get<IWorkItemActivationService>() as WorkItemActivationService)
                            .ActiveWorkItem;
            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedRepository"] = ID.Get<RepositoryID>(repository);
                activeWorkItem.Commands[AppCommands.EditRepository].Execute();
            }
        }

        /// <summary>
        /// A null person does nothing; otherwise the root People_View command runs first, then the
        /// person is published with the flag false.
        /// </summary>
        internal void GotoPerson(IPerson person)
        {
            if (person != null)
            {
                this.WorkItem.RootWorkItem.Commands["People_View"].Execute();
                PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create<IPerson, bool>(person, false)));
            }
        }

        /// <summary>
        /// Unlike GotoPerson, the person is published without a null check, and the edit command
        /// runs after publishing.
        /// </summary>
        internal void EditPerson(IPerson person)
        {
            PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create<IPerson, bool>(person, false)));
            this.WorkItem.Commands[AppCommands.EditPerson].Execute();
        }

        internal void AddSourceCitation(IMasterSource masterSource)
        {
            WorkItem activeWorkItem = (WorkItem.Services
                .Get<IWorkItemActivationService>() as WorkItemActivationService)
                .ActiveWorkItem;
            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMasterSource"] = ID.Get<SourceID>(masterSource);
                activeWorkItem.Commands["Sourcees_AddCitation"].Execute();
            }
        }

        internal void ManageMasterSources()
        {
            this.WorkItem.RootWorkItem.Commands[AppCommands.EditMasterSources].Execute();
        }

        internal void ManageRepositories()
        {
            this.WorkItem.RootWorkItem.Commands[AppCommands.EditMasterRepositories].Execute();
        }

        /// <summary>
        /// The master's ID sits in root state only around the delete command and is set back to
        /// null after it returns.
        /// </summary>
        internal void DeleteMasterSource(IMasterSource masterSource)
        {
            this.WorkItem.RootWorkItem.State["SelectedMasterSource"] = ID.Get<SourceID>(masterSource);
            this.WorkItem.Commands[AppCommands.DeleteMasterSource].Execute();
            this.WorkItem.RootWorkItem.State["SelectedMasterSource"] = null;
        }

        /// <summary>
        /// The source argument is not passed on; only the delete command is executed.
        /// </summary>
        internal void DeleteSourceCitation(ICitation source)
        {
            this.WorkItem.Commands["Sources_DeleteCitation"].Execute();
        }

        /// <summary>
        /// Unlike DeleteMasterSource, the repository ID is left in root state after the command.
        /// </summary>
        internal void DeleteRepository(IRepository repository)
        {
            this.WorkItem.RootWorkItem.State["SelectedRepository"] = ID.Get<RepositoryID>(repository);
            this.WorkItem.Commands[AppCommands.DeleteRepository].Execute();
        }

        /// <summary>
        /// Stores the person object itself, not an ID, before running the delete command.
        /// </summary>
        internal void DeletePerson(IPerson person)
        {
            this.WorkItem.RootWorkItem.State["SelectedPerson"] = person;
            this.WorkItem.Commands[AppCommands.DeletePerson].Execute();
        }

        internal void AddMasterSource()
        {
            this.WorkItem.Commands[AppCommands.AddMasterSource].Execute();
        }

        internal void AddRepository()
        {
            this.WorkItem.Commands[AppCommands.AddRepository].Execute();
        }

        /// <summary>
        /// Read from the data service on each call; EditSourceCitation checks it before editing.
        /// </summary>
        internal bool IsReadOnly()
        {
            return _dataManager.IsReadOnly;
        }

        internal string RetrieveToolTip(SourceID sourceID)
        {
            // The tooltip text comes from the history service's record for this citation ID.
            return this.HistoryManager.RetrieveHistoryTooltip(sourceID, HistoryEntryType.Source).ToToolTip();
        }

        public string BuildToolTip(int index)
        {
            // Reads _personList by row, so GetSourceLinkedPerson must have loaded the list and
            // index must be a valid row. Birth, marriage and death each go through the same format
            // string and are trimmed of leading and trailing spaces and commas; the five values
            // fill the localized template, the second always empty.
            string strToolTip = string.Empty;
            IPerson selectedPerson = _personList[index];
            if (selectedPerson != null)
            {
                char[] trimchars = { ' ', ',' };

                string sFormat = "{0:d, p}";
                string nameInfo = $"{selectedPerson.Name.ToString()}\n";
                string birthInfo = $"{string.Format(sFormat, selectedPerson.Birth).Trim(trimchars)}\n";
                string marriageInfo = $"{string.Format(sFormat, selectedPerson.Marriage).Trim(trimchars)}\n";
                if (selectedPerson.Spouse != null)
                {
                    // The spouse name goes on its own indented line beneath the marriage line.
                    marriageInfo += $"     ({selectedPerson.Spouse.Name.ToString()})\n";
                }

                string deathInfo = $"{string.Format(sFormat, selectedPerson.Death).Trim(trimchars)}";

                strToolTip = string.Format(GlobalStrings.PersonListToolTip,
                                                   new object[] { nameInfo, string.Empty, birthInfo,
                                                           marriageInfo, deathInfo });
            }
            return strToolTip.ToToolTip();
        }

        public override void OnBuiltUp(string id)
        {
            // Paired with OnTearingDown, which detaches the same handler so the work item stops
            // calling this presenter once it is torn down.
            this.WorkItem.Activated += this.WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            this.WorkItem.Activated -= this.WorkItem_Activated;
        }

        internal void LoadHistoryList()
        {
            // Fills the local lists from the history service; an entry whose citation can no
            // longer be found is removed from the service instead of being added.
            IList<HistoryEntry> entries = HistoryManager.GetHistoryList(HistoryEntryType.Source);
            foreach (HistoryEntry itemEntry in entries)
            {
                ICitation sourceCitation = this._dataManager.Citations.Get( (SourceID)itemEntry.ID);
                if (sourceCitation != null)
                {
                    this.historyItemIDs.Add((SourceID)itemEntry.ID);
                    this.historyItems.Add(sourceCitation);
                }
                else
                {
                    HistoryManager.RemoveHistoryEntry(itemEntry.ID, itemEntry.Type);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the three sorted lists and nulls the fields so later reads see no list.
            if (disposing)
            {
                // release other disposable objects

                this._repositoryList?.Dispose();
                _repositoryList = null;
                this._masterSourceList?.Dispose();
                _masterSourceList = null;
                this._personList?.Dispose();
                _personList = null;
            }
            base.Dispose(disposing);
        }

        public List<Color> GetColorsForPerson(int personID)
        {
            // The person's colors come from the data service's dynamic filter, copied into a new
            // list.
            return _dataManager.DynamicFilter.GetColorsForPerson(personID).ToList();
        }

        public bool ShowColorCodingColumn()
        {
            // True only when people color coding is on in settings and the dynamic filter reports
            // a color group; a null data service gives false.
            if (Settings.Default.PeopleIndexColorCoding)
            {
                return _dataManager?.DynamicFilter.IsAnyColorGroup() ?? false;
            }

            return false;
        }
    }
}
