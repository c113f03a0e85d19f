using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Shared;
using FTM.Sources;
using FTM.Sources.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Citations
{
    /// <summary>
    /// Handles the citation commands on the root work item: add a citation, edit (select) one, and replace
    /// one by another in all its links; every change goes through a source command.
    /// </summary>
    public class CitationCommandHandlers
    {
        #region Constants

        private const string SelectedCitationKey = "SelectedCitation";
        private const string SelectedMasterSourceKey = "SelectedMasterSource";
        private const string SourceSelectedTopic = "SourceSelected";
        private const string FocusCollectionWorkspaceRightTopic = "FocusCollectionWorkspaceRight";

        #endregion

        /// <summary>The root work item (injected).</summary>
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        private IDataService Data => WorkItem.Services.Get<IDataService>(true);

        #region Events

        /// <summary>A citation was added.</summary>
        [EventPublication(EventTopicNames.SourceCitationAdded, PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceCitationAdded;

        /// <summary>Citations were deleted.</summary>
        [EventPublication(EventTopicNames.SourceCitationDeleted, PublicationScope.Global)]
        public event EventHandler<EventArgs<CitationData[]>> SourceCitationDeleted;

        /// <summary>Citations were linked to facts (fact, new link).</summary>
        [EventPublication(EventTopicNames.SourceLinkAdded, PublicationScope.Global)]
        public event EventHandler<EventArgs<IList<Tuple<ICitationContainer, ICitation>>>> SourceLinkAdded;

        /// <summary>A citation is to be shown in the list and the edit pane.</summary>
        [EventPublication(SourceSelectedTopic, PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceSelected;

        /// <summary>The edit pane is to take the focus.</summary>
        [EventPublication(FocusCollectionWorkspaceRightTopic, PublicationScope.Global)]
        public event EventHandler FocusCollectionWorkspaceRight;

        #endregion

        #region Command handlers

        /// <summary>
        /// Adds a citation under the selected master source ("SelectedMasterSource" of the active work item or a
        /// parent; none when there is none), makes it the selected citation and shows it in the edit pane.
        /// </summary>
        [CommandHandler(Commands.AddSourceCitation)]
        public void OnAddSourceCitation(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            SourceID masterId = ID.Get<SourceID>(SelectionState.Find(WorkItem, SelectedMasterSourceKey));
            IMasterSource master = masterId.IsValid ? Data.MasterSources.Get(masterId) : null;

            ICitation citation;
            using (var command = SourceCommandCreator.Create<CommandAddCitation>())
            {
                citation = Data.Citations.Create(master);
                command.UpdateCommand((int)citation.ID, citation.ToString("FRN"));
            }

            WorkItem.RootWorkItem.State[SelectedCitationKey] = citation;
            SelectionState.ActiveWorkItem(WorkItem).State[SelectedCitationKey] = citation;
            SourceCitationAdded.Raise(this, new EventArgs<ICitation>(citation));
            SourceSelected.Raise(this, new EventArgs<ICitation>(citation));
            FocusCollectionWorkspaceRight?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the selected citation ("SelectedCitation" of the active work item or a parent) in the edit pane and focuses it.</summary>
        [CommandHandler(Commands.EditSourceCitation)]
        public void OnEditSourceCitation(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            ICitation citation = GetCitation(SelectionState.Find(WorkItem, SelectedCitationKey));
            if (citation == null) return;
            SourceSelected.Raise(this, new EventArgs<ICitation>(citation));
            FocusCollectionWorkspaceRight?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the selected citation by one the user picks in the find-source dialog: its links move to the
        /// picked one (keeping their rating; facts already citing it are skipped) and it is deleted.
        /// </summary>
        [CommandHandler(Commands.ReplaceCitation)]
        public void OnReplaceCitation(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            ICitation old = GetCitation(SelectionState.Find(WorkItem, SelectedCitationKey));
            if (old == null) return;
            ICitation replacement = GetCitation(PickCitation(old));
            if (replacement == null || replacement.ID == old.ID) return;

            var added = new List<Tuple<ICitationContainer, ICitation>>();
            CitationData deleted;
            using (SourceCommandCreator.Create<CommandDeleteCitation>((int)old.ID, old.ToString("FRN")))
            {
                foreach (ICitation link in Data.Citations.GetReferences(old))
                {
                    if (!((link as IOwned)?.Owner is ICitationContainer fact)) continue;
                    if (fact.Citations.GetAll().Any(c => c.ID == replacement.ID)) continue;
                    ICitation newLink = fact.Citations.Attach(replacement);
                    if (link is IEvidence from && newLink is IEvidence to) CopyEvidence(from, to);
                    added.Add(Tuple.Create(fact, newLink));
                }
                deleted = Data.Citations.Delete(old);
            }

            SourceLinkAdded.Raise(this, new EventArgs<IList<Tuple<ICitationContainer, ICitation>>>(added));
            SourceCitationDeleted.Raise(this, new EventArgs<CitationData[]>(new[] { deleted }));
            SourceSelected.Raise(this, new EventArgs<ICitation>(replacement));
        }

        #endregion

        #region Helpers

        /// <summary>The tree's citation for a selection (a citation, a link or an id), or null.</summary>
        private ICitation GetCitation(object selection)
        {
            SourceID id = ID.Get<SourceID>(selection);
            return id.IsValid ? Data.Citations.Get(id) : null;
        }

        /// <summary>Runs the find-source dialog in a child work item of the root, without <paramref name="exclude"/>.</summary>
        private ICitation PickCitation(ICitation exclude)
        {
            var dialogWorkItem = WorkItem.RootWorkItem.WorkItems.AddNew<ControlledWorkItem<FindSourceDialogController>>();
            try
            {
                dialogWorkItem.Controller.Source = null;
                dialogWorkItem.Controller.Exclude = exclude;
                dialogWorkItem.Run();
                return dialogWorkItem.Controller.Source;
            }
            finally
            {
                dialogWorkItem.Terminate();
            }
        }

        private static void CopyEvidence(IEvidence from, IEvidence to)
        {
            to.Score = from.Score;
            to.Calculated = from.Calculated;
            to.Original = from.Original;
            to.Primary = from.Primary;
            to.Direct = from.Direct;
            to.Clear = from.Clear;
            to.Justification = from.Justification;
        }

        #endregion
    }
}
