/*
 * Routes the add, edit and delete commands for master sources and repositories to the data service
 * found through the injected work item. Every handler returns at once when the data is read-only.
 * Add and edit hand off to the dialogs' static Edit methods and publish a Global event only when
 * those return a non-null result. Edit finds the selection in the active work item or one of its
 * parents, while delete reads only the root's state. Delete asks first, with No as the default. It
 * runs the data call inside a disposable source command and publishes afterwards.
 */
using System;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.Sources
{
    /// <summary>
    /// Handles the master source and repository commands on the root work item: add and edit through
    /// their dialogs, delete after confirmation; every change goes through a source command.
    /// </summary>
    public class SourceCommandHandlers
    {
        #region Constants

        /// <summary>
        /// State keys for the stored selections; GetMasterSource and GetRepository turn whatever
        /// object is stored under them into an ID.
        /// </summary>
        private const string SelectedMasterSourceKey = "SelectedMasterSource";
        private const string SelectedRepositoryKey = "SelectedRepository";
        private const string DeleteMasterSourceCaption = "Delete Source";
        /// <summary>
        /// Composite format strings with a single {0}, which Confirm fills with the source title or
        /// the repository name.
        /// </summary>
        private const string DeleteMasterSourceQuestion = "Are you sure you want to delete the source \"{0}\" with all its source citations and their links?";
        private const string DeleteRepositoryCaption = "Delete Repository";
        private const string DeleteRepositoryQuestion = "Are you sure you want to delete the repository \"{0}\"? Its sources are kept without a repository.";

        #endregion

        /// <summary>The root work item (injected).</summary>
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>
        /// Resolved on every access, searching from this work item up through its parents; passing
        /// true makes a missing service throw InvalidOperationException instead of yielding null.
        /// </summary>
        private IDataService Data => WorkItem.Services.Get<IDataService>(true);

        #region Events

        /// <summary>A master source was added.</summary>
        [EventPublication(EventTopicNames.MasterSourceAdded, PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MasterSourceAdded;

        /// <summary>A master source was changed.</summary>
        [EventPublication(EventTopicNames.MasterSourceChanged, PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MasterSourceChanged;

        /// <summary>A master source is about to be deleted.</summary>
        [EventPublication(EventTopicNames.BeforeMasterSourceDelete, PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> BeforeMasterSourceDelete;

        /// <summary>A master source was deleted with its citations.</summary>
        [EventPublication(EventTopicNames.MasterSourceDeleted, PublicationScope.Global)]
        public event EventHandler<EventArgs<MasterSourceData>> MasterSourceDeleted;

        /// <summary>A repository was added.</summary>
        [EventPublication(EventTopicNames.MasterRepositoryAdded, PublicationScope.Global)]
        public event EventHandler<EventArgs<IRepository>> MasterRepositoryAdded;

        /// <summary>A repository was changed.</summary>
        [EventPublication(EventTopicNames.MasterRepositoryChanged, PublicationScope.Global)]
        public event EventHandler<EventArgs<IRepository>> MasterRepositoryChanged;

        /// <summary>A repository was deleted.</summary>
        [EventPublication(EventTopicNames.MasterRepositoryDeleted, PublicationScope.Global)]
        public event EventHandler<EventArgs<IRepository>> MasterRepositoryDeleted;

        #endregion

        #region Master sources

        /// <summary>Adds a master source through the master source dialog.</summary>
        [CommandHandler(Commands.AddMasterSource)]
        public void OnAddMasterSource(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            // Null for the master source and the second argument means a new source is added.
            IMasterSource added = MasterSourceDialog.Edit(WorkItem, Data, null, null);
            // A null result means nothing was added, so nothing is published.
            if (added != null) MasterSourceAdded.Raise(this, new EventArgs<IMasterSource>(added));
        }

        /// <summary>Edits the selected master source ("SelectedMasterSource" of the active work item or a parent).</summary>
        [CommandHandler(Commands.EditMasterSource)]
        public void OnEditMasterSource(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            // The search starts at the active work item, or at the root when none is active or it
            // has terminated, and walks up the parents; the first non-null value wins.
            IMasterSource masterSource = GetMasterSource(SelectionState.Find(WorkItem, SelectedMasterSourceKey));
            // With no stored selection, or an ID that finds nothing, the command does nothing and
            // gives no message.
            if (masterSource == null) return;
            IMasterSource edited = MasterSourceDialog.Edit(WorkItem, Data, masterSource, null);
            if (edited != null) MasterSourceChanged.Raise(this, new EventArgs<IMasterSource>(edited));
        }

        /// <summary>Deletes the root's "SelectedMasterSource" with its citations and their links, after confirmation.</summary>
        [CommandHandler(Commands.DeleteMasterSource)]
        public void OnDeleteMasterSource(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            // Unlike edit, only the root's state is read, so a selection stored only in a child
            // work item is not seen here.
            IMasterSource masterSource = GetMasterSource(WorkItem.RootWorkItem.State[SelectedMasterSourceKey]);
            if (masterSource == null || !Confirm(DeleteMasterSourceQuestion, DeleteMasterSourceCaption, masterSource.Title)) return;

            // Raised while the source still exists, before the command is created and before
            // Delete runs.
            BeforeMasterSourceDelete.Raise(this, new EventArgs<IMasterSource>(masterSource));
            MasterSourceData deleted;
            // The command is created with the ID and title before the delete and is disposed after
            // it, so the deletion happens within the command's lifetime.
            using (SourceCommandCreator.Create<CommandDeleteMasterSource>((int)masterSource.ID, masterSource.Title))
            {
                // The returned MasterSourceData is what MasterSourceDeleted carries; the deleted
                // source object itself is not published.
                deleted = Data.MasterSources.Delete(masterSource);
            }
            // Published outside the using block, so subscribers run after the command has been
            // disposed.
            MasterSourceDeleted.Raise(this, new EventArgs<MasterSourceData>(deleted));
        }

        #endregion

        #region Repositories

        /// <summary>Adds a repository through the repository dialog.</summary>
        [CommandHandler(Commands.AddRepository)]
        public void OnAddRepository(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            // RepositoryDialog.Edit also returns null when the data is read-only or the dialog is
            // cancelled; a null result publishes nothing.
            IRepository added = RepositoryDialog.Edit(WorkItem, Data, null);
            if (added != null) MasterRepositoryAdded.Raise(this, new EventArgs<IRepository>(added));
        }

        /// <summary>Edits the selected repository ("SelectedRepository" of the active work item or a parent).</summary>
        [CommandHandler(Commands.EditRepository)]
        public void OnEditRepository(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            IRepository repository = GetRepository(SelectionState.Find(WorkItem, SelectedRepositoryKey));
            if (repository == null) return;
            // On OK, Edit updates the same repository object inside a CommandEditRepository and
            // returns it, so the event carries the edited instance.
            IRepository edited = RepositoryDialog.Edit(WorkItem, Data, repository);
            if (edited != null) MasterRepositoryChanged.Raise(this, new EventArgs<IRepository>(edited));
        }

        /// <summary>Deletes the root's "SelectedRepository" (its master sources keep no repository), after confirmation.</summary>
        [CommandHandler(Commands.DeleteRepository)]
        public void OnDeleteRepository(object sender, EventArgs e)
        {
            if (Data.IsReadOnly) return;
            // Reads the root's state only, the same as master source deletion.
            IRepository repository = GetRepository(WorkItem.RootWorkItem.State[SelectedRepositoryKey]);
            if (repository == null || !Confirm(DeleteRepositoryQuestion, DeleteRepositoryCaption, repository.Name)) return;

            using (SourceCommandCreator.Create<CommandDeleteRepository>((int)repository.ID, repository.Name))
            {
                // Unlike the master source delete, there is no return value here, so the event
                // below carries the repository object that was just deleted.
                Data.Repositories.Delete(repository);
            }
            MasterRepositoryDeleted.Raise(this, new EventArgs<IRepository>(repository));
        }

        #endregion

        #region Helpers

        private IMasterSource GetMasterSource(object selection)
        {
            // Only a valid ID is looked up; otherwise the result is null, which the handlers treat
            // as nothing selected.
            SourceID id = ID.Get<SourceID>(selection);
            return id.IsValid ? Data.MasterSources.Get(id) : null;
        }

        private IRepository GetRepository(object selection)
        {
            RepositoryID id = ID.Get<RepositoryID>(selection);
            return id.IsValid ? Data.Repositories.Get(id) : null;
        }

        /// <summary>
        /// The second button (No) is the default, so pressing Enter declines; only Yes returns
        /// true.
        /// </summary>
        private static bool Confirm(string question, string caption, string name) =>
            MessageBox.Show(string.Format(question, name), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;

        #endregion
    }
}
