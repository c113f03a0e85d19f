using System;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Sources;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Supplies the edit pane with the selected citation and saves its changes.
    /// </summary>
    public class EditSourceViewPresenter : Presenter<IEditSourceView>
    {
        private IDataService _dataService;
        private ICitation _citation;

        /// <summary>The repository of the master source last chosen in the master source dialog.</summary>
        public IRepository _selectedRepository;

        /// <summary>
        /// The container sets this when the presenter is built; every method that reads the data
        /// service relies on it having been set.
        /// </summary>
        [ServiceDependency]
        public IDataService DataService
        {
            set { _dataService = value; }
        }

        /// <summary>The citation shown in the edit pane.</summary>
        public ICitation Citation
        {
            get { return _citation; }
        }

        /// <summary>Whether the groups list must refresh after the last edit published.</summary>
        public bool NeedUpdateView { get; private set; } = true;

        #region Events

        [EventPublication("SourceCitationEdited", PublicationScope.Global)]
        public event EventHandler<EventArgs<ICitation>> SourceCitationEdited;

        [EventPublication("SourceCitationDeleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<CitationData[]>> SourceDeleted;

        [EventPublication("MasterSourceAdded", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MasterSourceAdded;

        [EventPublication("MasterSourceChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MasterSourceChanged;

        #endregion

        internal bool IsReadOnly()
        {
            return _dataService.IsReadOnly;
        }

        /// <summary>
        /// Tells the rest of the workspace that the citation was edited.
        /// </summary>
        /// <param name="citation">the edited citation</param>
        /// <param name="needUpdateView">whether the groups list must refresh</param>
        internal void SelectedSourceUpdated(ICitation citation, bool needUpdateView)
        {
            // Set before the event is raised so that handlers reading NeedUpdateView during the
            // publication see this edit's value.
            NeedUpdateView = needUpdateView;
            SourceCitationEdited.Raise(this, new EventArgs<ICitation>(citation));
        }

        /// <summary>
        /// The reference note made from a master source and the fields being edited.
        /// </summary>
        internal string RetrieveFootnoteText(IMasterSource masterSource, string detail, string citationText, string webLink)
        {
            // Formats with a clone, so nothing done while formatting touches the shared default
            // format info.
            return ((CitationFormatInfo)CitationFormatInfo.Default.Clone()).FormatReferenceNote(masterSource, detail, citationText, webLink);
        }

        internal Task<IFtmMasterSourceSortedList> GetMasterSourceList()
        {
            // If the master sources are not an IFtmMasterSourceManager, the task completes with
            // null instead of failing; callers must handle a null list.
            return (_dataService.MasterSources as IFtmMasterSourceManager)?.GetSortedByTitle()
                ?? Task.FromResult<IFtmMasterSourceSortedList>(null);
        }

        /// <summary>
        /// Shows the master source dialog to create a master source or to edit one.
        /// </summary>
        /// <returns>the created or edited master source; on cancel null for a new one, else the one given</returns>
        internal IMasterSource ShowMasterSourceDialog(bool isNew, IMasterSource masterSource, string title)
        {
            // Passing null for a new master source makes the dialog create one rather than edit
            // the given one.
            IMasterSource result = MasterSourceDialog.Edit(WorkItem, _dataService, isNew ? null : masterSource, title);
            if (result == null)
            {
                return isNew ? null : masterSource;
            }

            // The repository is remembered only when the dialog returns a master source, not on
            // cancel.
            _selectedRepository = result.Repository;
            // Only a newly created master source is attached to the citation; editing an existing
            // one leaves the citation as it is.
            if (isNew && _citation != null)
            {
                // The new master source becomes the edited citation's.
                using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                {
                    // The master is changed inside the command's scope, and the command is given
                    // the citation's text after that change.
                    _citation.Master = result;
                    command.UpdateCommand((int)_citation.ID, _citation.ToString());
                }
            }
            (isNew ? MasterSourceAdded : MasterSourceChanged).Raise(this, new EventArgs<IMasterSource>(result));
            return result;
        }

        internal void LinkOnline(ICitation citation)
        {
            // A citation whose URL is not valid opens nothing.
            if (Utils.IsValidUrl(citation.Url, out Uri uri))
            {
                Utils.OpenUrlInBrowser(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Deletes the citation with its links.
        /// </summary>
        internal void DeleteSource(ICitation citation)
        {
            // Null deletes nothing and raises no event.
            if (citation == null)
            {
                return;
            }

            CitationData data;
            // The delete runs inside the command's scope, and the event is raised only after that
            // scope has closed.
            using (SourceCommandCreator.Create<CommandDeleteCitation>((int)citation.ID, citation.ToString()))
            {
                data = _dataService.Citations.Delete(citation);
            }
            SourceDeleted.Raise(this, new EventArgs<CitationData[]>(new[] { data }));
        }

        #region Event Subscriptions

        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        public void OnSourceSelected(object sender, EventArgs<ICitation> e)
        {
            _citation = e.Data;
            // The workspace's own work item holds the selection too, where an added citation was left by its command.
            WorkItem.RootWorkItem.State["SelectedCitation"] = WorkItem.State["SelectedCitation"] = e.Data;
            View.DisplaySourceInformation(e.Data);
        }

        [EventSubscription("SourceCitationEdited", ThreadOption.UserInterface)]
        public void OnSourceCitationEdited(object sender, EventArgs<ICitation> e)
        {
            // Skips this presenter's own publications and edits of other citations; only another
            // sender's edit of the shown citation redisplays it.
            if (sender != this && _citation != null && e.Data != null && _citation.ID == e.Data.ID)
            {
                View.DisplaySourceInformation(_citation);
            }
        }

        [EventSubscription("SourceCitationDeleted", ThreadOption.UserInterface)]
        public void OnSourceCitationDeleted(object sender, EventArgs<CitationData[]> e)
        {
            if (_citation != null && Array.Exists(e.Data, d => d.ID == _citation.ID))
            {
                _citation = null;
                // Both the root and the workspace state are cleared, so neither keeps pointing at
                // the deleted citation.
                WorkItem.RootWorkItem.State["SelectedCitation"] = WorkItem.State["SelectedCitation"] = null;
                View.DisplaySourceInformation(null);
            }
        }

        /// <summary>
        /// All three master source topics only need the list reloaded, so one handler serves them.
        /// </summary>
        [EventSubscription("MasterSourceAdded", ThreadOption.UserInterface)]
        [EventSubscription("MasterSourceChanged", ThreadOption.UserInterface)]
        [EventSubscription("MasterSourceDeleted", ThreadOption.UserInterface)]
        public void OnMasterSourcesChanged(object sender, EventArgs e)
        {
            View.UpdateMasterSourceList();
        }

        [EventSubscription("FocusSourceEditView", ThreadOption.UserInterface)]
        public void OnFocusSourceEditView(object sender, EventArgs e)
        {
            View.ReceiveFocus();
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }

        #endregion
    }
}
