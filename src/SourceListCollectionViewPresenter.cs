/*
 * Keeps the source (citation) list view in step with the rest of the application. Filter events
 * from elsewhere start a background load that reads the chosen citations, removes nulls and
 * duplicates, formats a display string for each, has the citation manager sort them, and hands the
 * result to the view. Selection, edit and media events move the view's highlight to the citation
 * concerned, and the add, edit, replace, delete and link actions run commands looked up by name in
 * a work item. The root work item's "SelectedCitation" entry and this work item's
 * "SelectedCitationCollection" entry are shared state, and each new load cancels the one still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;

using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// CollectionViewPresenter
    /// </summary>
    public class SourceListCollectionViewPresenter : Presenter<ISourceListCollectionView>
    {
        /// <summary>
        /// Backing field for DataService, filled by service injection; the whole tree's citations
        /// and the read-only flag come from it.
        /// </summary>
        private IDataService _dataManager;
        /// <summary>
        /// Belongs to the newest load only; each LoadCitations call cancels and replaces it, and
        /// the older task checks its own token to stop.
        /// </summary>
        private CancellationTokenSource _sourceFilterChangedCancel;

        [ServiceDependency]
        public IDataService DataService
        {
            get { return _dataManager; }
            set { _dataManager = value; }
        }

        /// <summary>
        /// Reads the root work item's "SelectedCitation" entry, so it gives null when the entry is
        /// missing or is not an ICitation.
        /// </summary>
        public ICitation SelectedSource
        {
            get
            {
                return WorkItem.RootWorkItem.State["SelectedCitation"] as ICitation;
            }
        }

        /// <summary>
        /// Kept in this work item's state rather than the root's; EnableMenuItems counts it to tell
        /// a single selection from a multiple one.
        /// </summary>
        public ICitation[] SelectedCitationCollection
        {
            get { return WorkItem.State["SelectedCitationCollection"] as ICitation[]; }
            set { WorkItem.State["SelectedCitationCollection"] = value; }
        }

        /// <summary>
        /// This presenter also subscribes to SourceSelected through OnSourceSelected, so raising it
        /// moves the highlight in this view too.
        /// </summary>
        [EventPublication("SourceSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceSelected;

        /// <summary>
        /// Paired with the unsubscription in OnTearingDown so the handler does not stay attached
        /// after the presenter is torn down.
        /// </summary>
        public override void OnBuiltUp(string id)
        {
            WorkItem.Activated += WorkItem_Activated;

            base.OnBuiltUp(id);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;

            base.OnTearingDown();
        }

        /// <summary>
        /// On activation the list highlights whatever citation is in the root state, which may have
        /// been changed while this work item was inactive.
        /// </summary>
        private void WorkItem_Activated(object sender, EventArgs args)
        {
            View.SelectSourceItem(SelectedSource);
        }

        internal IList<ICitation> GetAllSources()
        {
            return _dataManager.Citations.GetAll();
        }

        internal void SelectSource(ICitation source)
        {
            SourceSelected.Raise(this, new EventArgs<ICitation>(source));
        }

        public bool IsEvidence(ICitation source)
        {
            if (source == null)
                return false;
            
            return false;
        }

        internal void AddSource()
        {
            // The command runs in the currently active work item, not this presenter's one, so its
            // state is the one that gets set.
            WorkItem activeWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                // SelectedMasterSource is set to null, inside a VolatileState scope over that
                // state, before the add command executes.
                activeWorkItem.State["SelectedMasterSource"] = null;
                activeWorkItem.Commands["Sourcees_AddCitation"].Execute();
            }
        }

        internal void EditSource(ICitation source)
        {
            WorkItem activeWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                // The edit command finds the citation to edit in the active work item's
                // "SelectedCitation" entry, so it is put there first.
                activeWorkItem.State["SelectedCitation"] = source;
                activeWorkItem.Commands["Sources_EditCitation"].Execute();
            }
        }

        internal void ReplaceSource(ICitation source)
        {
            WorkItem.Commands["Sources_ReplaceCitation"].Execute();
        }

        internal void DeleteSource(ICitation source)
        {
            WorkItem.Commands["Sources_DeleteCitation"].Execute();
        }

        internal void LinkSourceToPerson(ICitation source)
        {
            WorkItem.Commands["Sources_LinkCitation"].Execute();
        }

        internal void LinkSourcesToPerson()
        {
            WorkItem.Commands["Sources_LinkMultipleCitations"].Execute();
        }

        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        public void OnSourceSelected(object sender, EventArgs<ICitation> e)
        {
            View.SelectSourceItem(e.Data);
        }

        [EventSubscription("SourceCitationEdited", ThreadOption.UserInterface)]
        public void OnSourceChanged(object sender, EventArgs<ICitation> e)
        {
            View.SelectSourceItem(e.Data);
        }

        [EventSubscription("SourceCitationSelected", ThreadOption.UserInterface)]
        public void OnSourceCitationSelected(object sender, EventArgs<ICitation> e)
        {
            View.SelectSourceItem(e.Data);
        }

        /// <summary>
        /// Maps the local filter enum onto the TaldaTor.Shared enum of the same name, one member to
        /// the same-named member; for example History gives History, and any value without a case
        /// gives All.
        /// </summary>
        static TaldaTor.Shared.SourceListFilterType ConvertSourceListFilterType(SourceListFilterType listFilter)
        {
            switch (listFilter)
            {
                case SourceListFilterType.All:
                    return TaldaTor.Shared.SourceListFilterType.All;
                case SourceListFilterType.MasterSource:
                    return TaldaTor.Shared.SourceListFilterType.MasterSource;
                case SourceListFilterType.Repository:
                    return TaldaTor.Shared.SourceListFilterType.Repository;
                case SourceListFilterType.LinkedPerson:
                    return TaldaTor.Shared.SourceListFilterType.LinkedPerson;
                case SourceListFilterType.History:
                    return TaldaTor.Shared.SourceListFilterType.History;
                default:
                    return TaldaTor.Shared.SourceListFilterType.All;
            }
        }

        [EventSubscription("SourceFilterChanged", ThreadOption.UserInterface)]
        public void OnSourceFilterChanged(object sender, EventArgs<Tuple<ICitationContainer, bool, SourceListFilterType>> e)
        {
            // Item1 is the container, Item2 says whether to include the source title, and Item3 is
            // the list filter.
            if (e.Data == null)
                return;

            bool isIncludeSourceTitle = e.Data.Item2;
            SourceListFilterType srcLstActiveFilter = e.Data.Item3;
            ICitationContainer container = e.Data.Item1;
            // A null container means the whole tree's citations.
            var citationManager = container == null ? _dataManager.Citations : container.Citations;
            LoadCitations(() =>
            {
                // Only a GeneralCitationManager receives the filter, through GetUnlinkedCitations;
                // any other manager returns its associated citations and Item3 is not used.
                if (citationManager as GeneralCitationManager != null)
                {
                    return ((citationManager as GeneralCitationManager)
                        .GetUnlinkedCitations(ConvertSourceListFilterType(srcLstActiveFilter)));
                }
                else
                {
                    return citationManager.GetAssociatedCitations();
                }
            }, (ISortedCitation)citationManager, isIncludeSourceTitle);
        }

        /// <summary>
        /// Lists the citations that the history list's filter accepts; none for no filter.
        /// </summary>
        [EventSubscription("SourceFilterSelected", ThreadOption.UserInterface)]
        public void OnSourceFilterSelected(object sender, EventArgs<Tuple<Predicate<ICitation>, bool>> e)
        {
            // Item1 is the filter and Item2 the include-title flag; a null filter gives an empty
            // list, which makes LoadCitations select null and disable the item commands.
            Predicate<ICitation> filter = e.Data.Item1;
            LoadCitations(() => filter == null ? new List<ICitation>() : _dataManager.Citations.FindAll(filter), (ISortedCitation)_dataManager.Citations, e.Data.Item2);
        }

        /// <summary>
        /// Builds, in the background, the sorted list of the given citations and shows it.
        /// </summary>
        private void LoadCitations(Func<IEnumerable<ICitation>> getCitations, ISortedCitation citationManager, bool isIncludeSourceTitle)
        {
            // The wait state is cleared near the end of the task; a cancelled load returns before
            // reaching that step and leaves it to the newer load.
            View.Wait(true);
            // Starts empty so that when fetching throws, the code after the catch sees no items,
            // selects null and disables the commands.
            var sourceList = new List<ICitation>();

            // The older token is cancelled before its source is disposed; that task checks it
            // after fetching, after formatting and after sorting.
            if (_sourceFilterChangedCancel != null)
            {
                _sourceFilterChangedCancel.Cancel();
                _sourceFilterChangedCancel.Dispose();
            }

            _sourceFilterChangedCancel = new CancellationTokenSource();
            // The token is also passed to StartNew, so a load cancelled before its task begins
            // does not run at all.
            var token = _sourceFilterChangedCancel.Token;

            Task.Factory.StartNew(() =>
            {
                // Weak-event cleanup is turned off for the whole load and set back to its earlier
                // value in the finally block, even on failure or early return.
                var bOldDisableCleanup = WeakEventManagerHelper.IsCleanupDisable;
                WeakEventManagerHelper.DisableCleanup(true);
                try
                {
                    // Nulls are dropped and, for each ID, only the first citation is kept; IDs 5,
                    // 7, 5 give two items, 5 and 7.
                    sourceList = getCitations()
                        .Where(c => c != null)
                        .GroupBy(c => c.ID)
                        .Select(c => c.First()).ToList();

                    if (token.IsCancellationRequested)
                        return;
                    // Works on a clone of CitationFormatInfo.Default rather than Default itself,
                    // clears the UseBestFormatFromVariations option and picks the format code from
                    // the include-title flag.
                    CitationFormatInfo formatter = (CitationFormatInfo)CitationFormatInfo.Default.Clone();
                    formatter.Options &= ~CitationFormatInfo.FormatOptions.UseBestFormatFromVariations;
                    formatter.DefaultFormat = isIncludeSourceTitle ? "FRN" : "SLE";

                    // ToDictionary would throw on a repeated key; the grouping step above already
                    // left one citation per ID.
                    var dict = sourceList.ToDictionary(c => (int)c.ID, c => Utils.TruncateDisplayString(c.ToString(formatter)));
                    if (token.IsCancellationRequested)
                        return;

                    // Result blocks this background thread until the sorted list is ready.
                    IFtmCitationTextSortedList result = citationManager.CreatePreparedCitationSortedList(dict).Result;
                    if (token.IsCancellationRequested)
                    {
                        // The sorted list is disposed on both paths, so LoadList must be done with
                        // it by the time it returns.
                        result.Dispose();
                        return;
                    }

                    View.LoadList(sourceList, result, isIncludeSourceTitle);
                    result.Dispose();
                }
                catch (Exception ex)
                {
                    // Failures are logged with their message only and are not rethrown, so the
                    // steps below still run.
                    Utils.InstrumentationTracer.TraceEvent(TraceEventType.Error, 0, "Sources.LoadCitations", ex.Message);
                }
                finally
                {
                    WeakEventManagerHelper.DisableCleanup(bOldDisableCleanup);
                }

                View.Wait(false);

                // An empty list publishes SourceSelected with null, and the item commands are
                // disabled.
                if (!sourceList.Any())
                {
                    SelectSource(null);
                }
                EnableMenuItems(sourceList.Any());

            }, token,
            TaskCreationOptions.None, TaskScheduler.Default);
        }

        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, MediaEventArgs e)
        {
            // Add and delete of media also restore the highlight before the view refreshes; link
            // changes in OnMediaLinkChanged only refresh.
            if (SelectedSource != null)
            {
                View.SelectSourceItem(SelectedSource);
            }
            View.OnMediaChanged(e.Media);
            View.Invalidate(true);
        }

        [EventSubscription("MediaLinkAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaLinkDeleted", ThreadOption.UserInterface)]
        public void OnMediaLinkChanged(object sender, MediaEventArgs args)
        {
            View.OnMediaChanged(args.Media);
            View.Invalidate(true);
        }

        internal void ShowFindSourcesDialog()
        {
            var activeWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;
            // The dialog runs in a new child work item; its controller's Source is cleared first,
            // so a null value after Run means nothing was chosen.
            var findSourcesDialogWorkItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<Sources.Views.FindSourceDialogController>>();
            findSourcesDialogWorkItem.Controller.Source = null;
            findSourcesDialogWorkItem.Run();

            // The earlier active work item is activated again before the result is published.
            activeWorkItem.Activate();

            if (findSourcesDialogWorkItem.Controller.Source != null)
            {
                SourceSelected.Raise(this, new EventArgs<ICitation>(findSourcesDialogWorkItem.Controller.Source));
            }

            // The child work item is terminated only after its chosen Source has been read.
            findSourcesDialogWorkItem.Terminate();
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }

        internal void EnableMenuItems(bool bEnabled)
        {
            // More than one citation in the selected collection counts as a multiple selection.
            bool bMultiCitation = this.SelectedCitationCollection != null && this.SelectedCitationCollection.Count() > 1;
            // Add depends only on read-only; Edit and Replace also need a single selection, and
            // Replace also needs at least two citations in the tree, so with one citation it stays
            // disabled.
            WorkItem.Commands["Sourcees_AddCitation"].Status = !IsReadOnly() ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["Sources_EditCitation"].Status = bEnabled && !IsReadOnly() && !bMultiCitation ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["Sources_ReplaceCitation"].Status = _dataManager.Citations.Count > 1 && bEnabled && !IsReadOnly() && !bMultiCitation ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["Sources_DeleteCitation"].Status = bEnabled && !IsReadOnly() ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["Sources_LinkCitation"].Status = bEnabled && !IsReadOnly() ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["Sources_CopyCitation"].Status = bEnabled && !IsReadOnly() ? CommandStatus.Enabled : CommandStatus.Disabled;
        }

        [EventSubscription("FocusSourceCollectionView", ThreadOption.UserInterface)]
        public void OnFocusSourceCollectionView(object sender, EventArgs eventArgs)
        {
            View.ReceiveFocus();
        }

        internal bool IsReadOnly()
        {
            return _dataManager.IsReadOnly;
        }

        [EventPublication("SourceIDCopied", PublicationScope.Global)]
        public event EventHandler<EventArgs<SourceID>> SourceIDCopied; 

        internal void CopySourceCitation(SourceID id)
        {
            Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)Utils.InstrumentationEventType.UserAction, "Sources.CopyCitation", null);

            // The ID is stored in the root state even when invalid, but SourceIDCopied is raised
            // only for a valid one.
            WorkItem.RootWorkItem.State["CopiedSourceID"] = id;

            if (id.IsValid)
            {
                SourceIDCopied.Raise(this, new EventArgs<SourceID>(id));
            }
        }
    }
}
