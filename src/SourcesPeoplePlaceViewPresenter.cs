/*
 * Presenter for a view that lists the people and facts linked to the selected source citation.
 * Each row is a (person, fact, citation) tuple kept in EvidenceList. A full reload walks every
 * reference of the citation on a background thread, sorts the result, and swaps in the new list.
 * Event handlers on the UI thread patch that list in place as links, people and facts change. A
 * single cancellation source ensures that only the newest load can publish. Dialogs for linking
 * and rating run as child work items, and the previously active work item is re-activated
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Shared;
using FTM.UI.SourceModule;
using EvidenceEnvelope = System.Tuple<TaldaTor.Shared.Interfaces.IPerson, TaldaTor.Shared.Interfaces.IFact, TaldaTor.Shared.Interfaces.ICitation>;
namespace FTM.UI.SourceModule
{
    public class SourcesPeoplePlaceViewPresenter : Presenter<ISourcesPeoplePlaceView>
    {
        /// <summary>
        /// Orders EvidenceList after every full reload and after every single insert in
        /// AddToEvidenceList, so the view always receives a sorted list.
        /// </summary>
        private readonly ItemToStringComparer _comparer = new ItemToStringComparer();
        /// <summary>
        /// Thread of the most recent background load. Each new load overwrites it after the
        /// previous one has been cancelled.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Source for the token of the current load. CancelRefreshLinksListThread cancels, disposes
        /// and nulls it before a replacement is created, so a superseded thread sees cancellation
        /// at its next check and never publishes.
        /// </summary>
        private CancellationTokenSource _cancelTokenSrc;
        private IDataService _dataManager;
        /// <summary>
        /// A completed background load replaces this list wholesale. UI-thread handlers add and
        /// remove entries in place. Relationship facts can put the same fact and citation here
        /// under two people.
        /// </summary>
        public List<Tuple<IPerson, IFact, ICitation>> EvidenceList = new List<EvidenceEnvelope>();
        private ICitation _source;
        /// <summary>
        /// Becomes true only when RefreshLinksList runs to the end. Until then, activating the work
        /// item starts a load instead of just redrawing.
        /// </summary>
        private bool bFirstRefreshComplete = false;

        /// <summary>
        /// Set after the link dialog picks a person, so the next SourceSelected for the same
        /// citation still triggers a reload.
        /// </summary>
        private bool _addNewLinkSourceToPerson = false;

        #region events

        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        [EventPublication("PersonFactSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<IFact>> PersonFactSelected;

        [EventPublication("SourceCitationRated", PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceRatingChanged;

        [EventPublication("SourceLinkDeleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<ICitationContainer, ICitation>>> SourceLinkDeleted;

        [EventPublication("SourceCitationDeleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<CitationData[]>> SourceDeleted;

        #endregion events

        [ServiceDependency]
        public IDataService DataService { set { _dataManager = value; } }

        public ICitation SelectedSource { get { return _source; } }

        /// <summary>
        /// Once a first load has finished, activation only redraws from the list already held.
        /// Before that, it starts a background load for whatever _source currently holds.
        /// </summary>
        private void WorkItem_Activated(object sender, EventArgs e)
        {
            if (bFirstRefreshComplete)
            {
                View.RefreshLinksList();
            }
            else
            {
                CancelRefreshLinksListThread();
                _cancelTokenSrc = new CancellationTokenSource();
                _thread = new Thread(RefreshLinksList);
                _thread.IsBackground = true;
                _thread.Start(_cancelTokenSrc.Token);
            }
        }

        /// <summary>
        /// Captures the active work item before running the modal link dialog and re-activates it
        /// afterwards. If a person was chosen, it sets the reload flag and asks the view to select
        /// that person.
        /// </summary>
        internal void LinkSourceToPerson()
        {
            WorkItem currentWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;
            ControlledWorkItem<SourceLinkToPersonPlaceDialogController> workItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<SourceLinkToPersonPlaceDialogController>>();
            workItem.Controller.InitDialog(new[] { _source });
            workItem.Run();
            var people = workItem.Controller.Person;
            if (people != null)
            {
                _addNewLinkSourceToPerson = true;
                View.SelectPerson(people);
            }

            currentWorkItem.Activate();
        }

        /// <summary>
        /// If the container is not a fact, evidence is null and the owner lookup yields nothing.
        /// The holder then falls back to the person stored under "SelectedPerson" in the root work
        /// item state.
        /// </summary>
        internal void DeleteSourceLink(ICitationContainer container, ICitation citation)
        {
            var evidence = container as IFact;

            if (citation != null)
            {
                IFactContainer holder = (evidence as IOwned)?.Owner as IFactContainer;
                if (holder == null)
                {
                    holder = WorkItem.RootWorkItem.State["SelectedPerson"] as IPerson;
                }

                // The detach, the SourceLinkDeleted event and the orphan check all run inside this
                // command scope. A deletion, if any, opens its own nested scope.
                using (SourceCommandCreator.Create<CommandDetachCitation>(holder, evidence))
                {
                    container.Citations.Detach(citation);
                    SourceLinkDeleted.Raise(this, new EventArgs<Tuple<ICitationContainer, ICitation>>(Tuple.Create(container, citation)));

                    // When no references remain after the detach, the user is asked whether to
                    // delete the now-unlinked citation. Answering No leaves it in place.
                    var references = _dataManager.Citations.GetReferences(citation);
                    if (references == null || references.Count == 0)
                    {
                        if (MessageBox.Show(GlobalStrings.RemoveUnlinkedCitationMessage,
                            GlobalStrings.RemoveUnlinkedCitationCaption,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            using (SourceCommandCreator.Create<CommandDeleteCitation>((int)citation.ID, citation.ToString()))
                            {
                                CitationData rtn = _dataManager.Citations.Delete(citation);
                                // Subscribers get the CitationData returned by Delete, wrapped as
                                // a one-element array.
                                SourceDeleted.Raise(this, new EventArgs<CitationData[]>(new[] { rtn }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the people view first, then publishes the person (the false flag rides along
        /// in the tuple), and publishes the fact only when one is given.
        /// </summary>
        internal void GotoLinkedPerson(IPerson person, IFact fact)
        {
            WorkItem.RootWorkItem.Commands["People_ViewPerson"].Execute();
            PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            if (fact != null)
            {
                PersonFactSelected.Raise(this, new EventArgs<IFact>(fact));
            }
        }

        [EventSubscription("FtmDatabaseClosing", ThreadOption.UserInterface)]
        public void OnFtmDatabaseClosing(object sender, EventArgs e)
        {
            // Cancels any load in progress, then waits up to five seconds for its thread. On
            // timeout the reference is dropped. A ThreadStateException from Join on a thread that
            // was never started is swallowed.
            CancelRefreshLinksListThread();
            if (_thread != null)
            {
                try
                {
                    if (_thread.Join(5000) == false)
                    {
                        _thread = null;
                    }
                }
                catch (ThreadStateException ex) { }
            }

            // Also removes the ISource entries from the FormatInfo cache as the database closes.
            FormatInfo.RemoveFromCache<ISource>();
        }

        /// <summary>
        /// Publishes the person before executing EditPerson, so the selection is in place when the
        /// command runs.
        /// </summary>
        internal void EditPerson(IPerson person)
        {
            PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            WorkItem.Commands["EditPerson"].Execute();
        }

        /// <summary>
        /// The caller's evidenceData is replaced by whatever the rating dialog returns. The fact
        /// may be null, in which case a null label is passed.
        /// </summary>
        internal void RateDialog(ref EvidenceData evidenceData, Tuple<IPerson, IFact, ICitation> evidenceItem)
        {
            WorkItem currentWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;
            ControlledWorkItem<RateSourceController> workItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<RateSourceController>>();
            var source = evidenceItem.Item3;
            workItem.Controller.InitRateSourceView(evidenceData, evidenceItem.Item1.ToString(), evidenceItem.Item2, evidenceItem.Item2?.Type.Label);

            workItem.Run();
            currentWorkItem.Activate();
            evidenceData = workItem.Controller.GetEvidenceData();

            // The rating fields are copied only when the citation implements IEvidence. The rating
            // event and the list invalidation happen either way.
            IEvidence evidence = source as IEvidence;
            using (SourceCommandCreator.Create<CommandRateSource>((int)source.ID, source.ToString()))
            {
                if (evidence != null)
                {
                    evidence.Calculated = evidenceData.Calculated;
                    evidence.Clear = evidenceData.Clear;
                    evidence.Direct = evidenceData.Direct;
                    evidence.Justification = evidenceData.Justification;
                    evidence.Original = evidenceData.Original;
                    evidence.Primary = evidenceData.Primary;
                    evidence.Score = evidenceData.Score;
                }
            }

            SourceRatingChanged.Raise(this, new EventArgs<ICitation>(source));
            View.InvalidateLinksList();
        }

        #region event subscribers

        /// <summary>
        /// Handles both citation edits, delivered on the UI thread, and source selection, delivered
        /// on the publisher's thread.
        /// </summary>
        [EventSubscription("SourceCitationEdited", ThreadOption.UserInterface)]
        [EventSubscription("SourceSelected", ThreadOption.Publisher)]
        public void OnSourceSelected(object sender, EventArgs<ICitation> e)
        {
            // While the work item is active, a reload happens when either citation is null or
            // their IDs differ. The same ID reloads only once after a link was added. When the
            // work item is inactive, every notification reloads.
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                if ((_source == null || e.Data == null)
                    || (_source != null && e.Data != null && _source.ID != e.Data.ID)
                )
                {
                    // make GUI responsive
                    ThreadLoadLinksList(e.Data);
                }
                else
                {
                    if (_addNewLinkSourceToPerson)
                    {
                        _addNewLinkSourceToPerson = false;
                        ThreadLoadLinksList(e.Data);
                    }
                }
            }
            else
            {
                ThreadLoadLinksList(e.Data);
            }
        }

        /// <summary>
        /// Shows the loading message, stores the new citation, then replaces any running load with
        /// a fresh thread and token.
        /// </summary>
        private void ThreadLoadLinksList(ICitation source)
        {
            View.ShowLoadingMessage();

            _source = source;
            CancelRefreshLinksListThread();
            _cancelTokenSrc = new CancellationTokenSource();
            _thread = new Thread(RefreshLinksList);
            _thread.IsBackground = true;
            _thread.Start(_cancelTokenSrc.Token);
        }

        /// <summary>
        /// Runs on a background thread with the boxed token. A missing token makes every check
        /// below true, so such a call returns without publishing. CancellationToken.None passes all
        /// of them.
        /// </summary>
        private void RefreshLinksList(object cancelationTokenObj)
        {
            var cancelationToken = cancelationTokenObj as CancellationToken?;
            try
            {
                List<Tuple<IPerson, IFact, ICitation>> evidenceList = new List<EvidenceEnvelope>();
                // A null citation or a non-positive ID skips the lookup, so an empty list is
                // published and the view is cleared.
                if (_source != null && 0 < (int)_source.ID)
                {
                    if (cancelationToken?.IsCancellationRequested != false)
                    {
                        return;
                    }
                    var references = _dataManager.Citations.GetReferences(_source);
                    foreach (var citation in references)
                    {
                        if (cancelationToken?.IsCancellationRequested != false)
                        {
                            return;
                        }
                        if (citation != null)
                        {
                            // Each reference is expected to be owned by a fact, whose owner is
                            // either a person or a relationship. Any other owner contributes no
                            // row.
                            IFact fact = (IFact)(citation as IOwned).Owner;
                            object ifactContainer = (fact as IOwned).Owner;
                            if (ifactContainer is IPerson)
                            {
                                IPerson p = (IPerson)ifactContainer;
                                evidenceList.Add(Tuple.Create(p, fact, citation));
                            }
                            else
                            {
                                // A relationship fact becomes one row per non-null partner. For
                                // example, a marriage fact with both spouses set yields two rows
                                // that share the fact and the citation.
                                if (ifactContainer is IRelationship)
                                {
                                    IRelationship relationship = (IRelationship)ifactContainer;
                                    IPerson primary = relationship.Primary;
                                    IPerson secondary = relationship.Secondary;
                                    if (primary != null)
                                    {
                                        evidenceList.Add(Tuple.Create(primary, fact, citation));
                                    }
                                    if (secondary != null)
                                    {
                                        evidenceList.Add(Tuple.Create(secondary, fact, citation));
                                    }
                                }
                            }
                        }
                    }
                }

                // Cancellation is checked again around the sort, so a superseded load never
                // overwrites a newer list.
                if (cancelationToken?.IsCancellationRequested != false)
                {
                    return;
                }
                evidenceList.Sort(_comparer);
                if (cancelationToken?.IsCancellationRequested != false)
                {
                    return;
                }

                // Publishing happens by swapping the reference. The view is refreshed only when
                // the work item is active.
                EvidenceList = evidenceList;
                bFirstRefreshComplete = true;

                if (WorkItemStatus.Active == WorkItem.Status)
                {
                    View.RefreshLinksList();
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and swallowed, so neither the list nor the first-refresh
                // flag changes.
                FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Sources.RefreshLinksList", ex.Message);
            }
        }

        [EventSubscription("SourceLinkAdded", ThreadOption.UserInterface)]
        public void OnSourceLinkAdded(object sender, EventArgs<IList<Tuple<ICitationContainer, ICitation>>> e)
        {
            // Only links to the currently selected citation are applied. Entries with a null
            // container or citation are skipped.
            foreach (var citationTuple in e.Data)
            {
                if (_source != null
                    && citationTuple.Item1 != null
                    && citationTuple.Item2 != null
                    && _source.ID == citationTuple.Item2.ID)
                {
                    if (citationTuple.Item1 is IPerson)
                    {
                        IPerson person = citationTuple.Item1 as IPerson;
                        // A link on the person itself is shown against the person's preferred Name
                        // fact.
                        AddToEvidenceList(person, Tuple.Create(person, person.Facts.GetPreferred(FactTypeID.Name), citationTuple.Item2));
                    }
                    else
                    {
                        if (citationTuple.Item1 is IRelationship)
                        {
                            IRelationship relationship = citationTuple.Item1 as IRelationship;
                            if (relationship.Primary != null)
                            {
                                // A link on a relationship is shown against its preferred
                                // RelationshipStart fact, once for each non-null partner.
                                AddToEvidenceList(relationship.Primary, Tuple.Create(relationship.Primary, relationship.Facts.GetPreferred(FactTypeID.RelationshipStart), citationTuple.Item2));
                            }
                            if (relationship.Secondary != null)
                            {
                                AddToEvidenceList(relationship.Secondary, Tuple.Create(relationship.Secondary, relationship.Facts.GetPreferred(FactTypeID.RelationshipStart), citationTuple.Item2));
                            }
                        }
                        else
                        {
                            if ((citationTuple.Item1 as IOwned).Owner is IPerson)
                            {
                                IPerson person = (citationTuple.Item1 as IOwned).Owner as IPerson;
                                AddToEvidenceList(person, Tuple.Create(person, citationTuple.Item1 as IFact, citationTuple.Item2));
                            }
                            else
                            {
                                if ((citationTuple.Item1 as IOwned).Owner is IRelationship)
                                {
                                    var relationship = (citationTuple.Item1 as IOwned).Owner as IRelationship;
                                    if (relationship != null)
                                    {
                                        if (relationship.Primary != null
                                            || relationship.Secondary != null)
                                        {
                                            // A fact owned by a relationship is added only once,
                                            // under the primary partner or, if that is null, under
                                            // the secondary.
                                            AddToEvidenceList(relationship.Primary ?? relationship.Secondary, Tuple.Create(relationship.Primary ?? relationship.Secondary, citationTuple.Item1 as IFact, citationTuple.Item2));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.RefreshLinksList();
            }
        }

        /// <summary>
        /// Skips the entry when the person, fact and citation IDs all match an existing row.
        /// Otherwise it makes the given person the first item, appends the entry and re-sorts the
        /// whole list.
        /// </summary>
        private void AddToEvidenceList(IPerson person, EvidenceEnvelope evidence)
        {
            if (!EvidenceList.Any(e => evidence.Item1.ID == e.Item1.ID && evidence.Item2.ID == e.Item2.ID && evidence.Item3.ID == e.Item3.ID))
            {
                if (evidence.Item1.ID != person.ID)
                {
                    evidence = Tuple.Create(person, evidence.Item2, evidence.Item3);
                }
                EvidenceList.Add(evidence);
                EvidenceList.Sort(_comparer);
            }
        }

        [EventSubscription("SourceLinkDeleted", ThreadOption.UserInterface)]
        public void HandleSourceLinkDeleted(object sender, EventArgs<Tuple<ICitationContainer, ICitation>> e)
        {
            if (_source != null && e.Data.Item2 != null && _source.ID == e.Data.Item2.ID)
            {
                // Iterates over a copy so that rows can be removed from EvidenceList during the
                // loop.
                foreach (EvidenceEnvelope evidence in new List<EvidenceEnvelope>(EvidenceList))
                {
                    // For a fact container, rows match by fact ID. For any other container, they
                    // match when the row's fact is owned by that same container object. The
                    // citation ID must match in both cases.
                    if ((e.Data.Item1 is IFact fact ? fact.ID == evidence.Item2?.ID : (evidence.Item2 as IOwned)?.Owner == e.Data.Item1) && e.Data.Item2.ID == evidence.Item3.ID)
                    {
                        EvidenceList.Remove(evidence);
                    }
                }
            }

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.RefreshLinksList();
            }
        }

        /// <summary>
        /// Re-runs the selection logic with the current citation, which reloads under the rules in
        /// OnSourceSelected.
        /// </summary>
        [EventSubscription("PersonAdded", Thread = ThreadOption.UserInterface)]
        public void OnPersonAdded(object sender, EventArgs<IPerson> e)
        {
            OnSourceSelected(this, new EventArgs<ICitation>(_source));
        }

        [EventSubscription("PersonDeleted", ThreadOption.UserInterface)]
        public void OnPersonDeleted(object sender, EventArgs<PersonData> e)
        {
            // Decrementing i after RemoveAt re-examines the slot that the next row shifted into.
            // For example, if rows 0 and 1 both match, removing row 0 moves the old row 1 to index
            // 0, and i returns to 0 to check it. This handler refreshes the view without checking
            // the work item status.
            for (int i = 0; i < EvidenceList.Count; i++)
            {
                if (EvidenceList[i].Item1.ID == e.Data.ID)
                {
                    EvidenceList.RemoveAt(i--);
                }
            }
            View.RefreshLinksList();
        }

        /// <summary>
        /// Applies the same in-place removal for each deleted person, then refreshes only when the
        /// work item is active.
        /// </summary>
        [EventSubscription("ManyPersonsDeleted", ThreadOption.UserInterface)]
        public void OnManyPersonsDeleted(object sender, EventArgs<IList<PersonData>> e)
        {
            foreach (var deletedPerson in e.Data)
            {
                for (int i = 0; i < EvidenceList.Count; i++)
                {
                    if (EvidenceList[i].Item1.ID == deletedPerson.ID)
                    {
                        EvidenceList.RemoveAt(i--);
                    }
                }
            }

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.RefreshLinksList();
            }
        }

        [EventSubscription("PersonNameChanged", ThreadOption.UserInterface)]
        public void OnPersonNameChanged(object sender, EventArgs<IPerson> e)
        {
            IFact nameFact = e.Data.Facts.GetPreferred(FactTypeID.Name);

            // A match is a row for this person whose fact is the preferred name fact, or any row
            // for the person when no name fact exists. The reload then runs synchronously on the
            // UI thread with CancellationToken.None.
            if (EvidenceList.Any(evidence => e.Data.ID == evidence.Item1.ID && (nameFact == null || nameFact.ID == evidence.Item2.ID)))
            {
                RefreshLinksList(CancellationToken.None);
            }

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.RefreshLinksList();
            }
        }

        [EventSubscription("FactChanged", ThreadOption.UserInterface)]
        public void OnPersonFactChanged(object sender, EventArgs<IFact> e)
        {
            // Any row that uses the changed fact triggers a background reload for the current
            // citation.
            if (EvidenceList.Any(evidence => e.Data.ID == evidence.Item2.ID))
            {
                ThreadLoadLinksList(SelectedSource);
            }
        }

        [EventSubscription("PersonFactDeleted", ThreadOption.UserInterface)]
        public void OnPersonFactDeleted(object sender, EventArgs<Tuple<FactData, IFactContainer, bool>> e)
        {
            // Enumerates a snapshot so that matching rows can be removed from the live list. The
            // view is redrawn only if something was removed and the work item is active.
            List<EvidenceEnvelope> evidenceList = new List<EvidenceEnvelope>(EvidenceList);
            bool removed = false;
            foreach (EvidenceEnvelope evidence in evidenceList.Where(evidence => e.Data.Item1.ID == evidence.Item2.ID))
            {
                removed = true;
                EvidenceList.Remove(evidence);
            }

            if (WorkItemStatus.Active == WorkItem.Status && removed)
            {
                View.RefreshLinksList();
            }
        }

        /// <summary>
        /// Restarts the background load for the current _source without changing it.
        /// </summary>
        [EventSubscription("GlobalRefresh", Thread = ThreadOption.UserInterface)]
        public void OnRefresh(object sender, System.EventArgs e)
        {
            CancelRefreshLinksListThread();
            _cancelTokenSrc = new CancellationTokenSource();
            _thread = new Thread(RefreshLinksList);
            _thread.IsBackground = true;
            _thread.Start(_cancelTokenSrc.Token);
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
            // Every settings change is passed to the view. Only a change that includes the
            // LabelDisplay flag also reloads the list.
            if ((e.Data & Common.ProgramSettingsInfoChanged.SettingsChanged.LabelDisplay) != 0)
            {
                ThreadLoadLinksList(SelectedSource);
            }
        }

        #endregion event subscribers

        internal bool IsReadOnly()
        {
            return _dataManager.IsReadOnly;
        }


        /// <summary>
        /// Hooks activation for the presenter's lifetime. The handler is removed in OnTearingDown
        /// by an equal delegate with the same target and method.
        /// </summary>
        public override void OnBuiltUp(string id)
        {
            WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }

        /// <summary>
        /// Safe to call when no load has ever started, because a null source is simply skipped.
        /// </summary>
        private void CancelRefreshLinksListThread()
        {
            if (_cancelTokenSrc != null)
            {
                _cancelTokenSrc.Cancel();
                _cancelTokenSrc.Dispose();
                _cancelTokenSrc = null;
            }
        }
    }
}
