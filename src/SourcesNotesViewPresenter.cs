/*
 * Holds the currently selected source citation and note, and shows that source's notes in the
 * view. A global "SourceSelected" event switches the source and clears the note selection. Note
 * add, change and delete calls are republished as global events. The handler for the work item's
 * Activated event is attached in OnBuiltUp and detached in OnTearingDown, so the notes are shown
 * when the work item becomes active.
 */
using System;

using Microsoft.Practices.CompositeUI.EventBroker;

using TaldaTor.Shared.Interfaces;
using FTM.UI.Common;
using TaldaTor.Shared.Data;

namespace FTM.UI.SourceModule
{
    public class SourcesNotesViewPresenter : Microsoft.Practices.SmartClient.Library.Presenter<ISourcesNotesView>
    {
        /// <summary>
        /// Created on the first read of Editor and added to the work item's items. Later reads
        /// return the same instance.
        /// </summary>
        NotesEditor _notesEditor;

        IDataService _dbManager;

        ICitation _source;
        INote _note;

        public SourcesNotesViewPresenter([Microsoft.Practices.CompositeUI.ServiceDependency] IDataService dataManager)
        {
            _dbManager = dataManager;
        }

        public NotesEditor Editor
        {
            get
            {
                if (_notesEditor == null)
                {
                    _notesEditor = this.WorkItem.Items.AddNew<NotesEditor>();
                }
                return _notesEditor;
            }
        }

        //
        // Event Publications
        //
        [EventPublication("SourceNoteAdded", PublicationScope.Global)]
        public event EventHandler<Shared.EventArgs<INote>> SourceNoteAdded;

        [EventPublication("SourceNoteChanged", PublicationScope.Global)]
        public event EventHandler<Shared.EventArgs<INote>> SourceNoteChanged;

        [EventPublication("SourceNoteDeleted", PublicationScope.Global)]
        public event EventHandler<Shared.EventArgs<INote>> SourceNoteDeleted;

        public ICitation Source
        {
            set { _source = value; }
            get { return _source; }
        }

        public INote Note
        {
            set { _note = value; }
            get {return _note;}
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            View.DisplayNote(_source, false);
        }

        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        public void OnSourceSelected(object sender, Shared.EventArgs<ICitation> e)
        {
            if (e.Data != null)
            {
                // Selecting the same source again, as judged by Equals, changes nothing, so the
                // current note and view are kept. A null payload is ignored.
                if (_source == null || !_source.Equals(e.Data))
                {
                    _source = e.Data;
                    _note = null;               // clear out any note selection
                    ActivateView();
                }
            }
        }

        public void OnSourceNoteChanged(INote note)
        {
            // Nothing is published for a null note or when no handler is attached.
            if (note != null && SourceNoteChanged != null)
                SourceNoteChanged(this, new FTM.Shared.EventArgs<INote>(note));
        }

        public void OnSourceNoteAdded(INote note)
        {
            if (note != null && SourceNoteAdded != null)
                SourceNoteAdded(this, new FTM.Shared.EventArgs<INote>(note));
        }

        public void OnSourceNoteDeleted(INote note)
        {
            if (note != null)
                SourceNoteDeleted?.Invoke(this, new FTM.Shared.EventArgs<INote>(note));
        }

        private void ActivateView()
        {
            // While the work item is inactive, the list is only cleared. WorkItem_Activated
            // displays the notes for _source once the work item becomes active.
            if (this.WorkItem.Status == Microsoft.Practices.CompositeUI.WorkItemStatus.Active)
            {
                View.DisplayNote(_source, false);
            }
            else
            {
                View.ClearNotesList();
            }
        }

        public override void OnBuiltUp(string id)
        {
            base.WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            // Removing a new delegate instance still detaches the handler, because delegates
            // compare equal when they have the same target and method.
            base.WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }
    }
}
