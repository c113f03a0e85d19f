/*
 * User control for the sources notes tab; it hosts the notes editor that its presenter supplies
 * and shows the notes of the chosen source. Setting the injected presenter sets the editor up for
 * source notes, fills the control with it and forwards the editor's create, update and delete
 * events to the presenter. DisplayMedia-style calls to DisplayNote act only while the Notes tab is
 * the active bottom view.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using FTM.UI.Common;
using FTM.Shared;

using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    [SmartPart]
    [ToolboxItem(false)]
    public class SourcesNotesView : UserControl, ISourcesNotesView
    {
        private ICitation _source = null;
        private NotesEditor _editor;
        private SourcesNotesViewPresenter _presenter;

        public SourcesNotesView()
        {
            InitializeComponent();
        }

        [CreateNew]
        public SourcesNotesViewPresenter Presenter
        {
            // The editor comes from the presenter and is set up for source notes before it is
            // docked and its events are hooked.
            set
            {
                _presenter = value;
                _presenter.View = this;
                _editor = _presenter.Editor;
                _editor.InitNotesEditor(NoteOwner.Source);
                _editor.Dock = DockStyle.Fill;
                _editor.NoteCreated += _editor_NoteCreated;
                _editor.NoteUpdated += _editor_NoteUpdated;
                _editor.NoteDeleted += _editor_NoteDeleted;
                Controls.Add(_editor);
            }
        }

        public void ClearNotesList()
        {
            _editor.ClearNotesList();
        }

        public void DisplayNote(ICitation source, bool force)
        {
            // Nothing happens unless the grandparent is a SourcesBottomView showing Notes; the old
            // source is then kept as it was.
            if (Parent == null || Parent.Parent == null)
            {
                return;
            }

            SourcesBottomView sourcesBottomView = Parent.Parent as SourcesBottomView;
            if (sourcesBottomView == null || sourcesBottomView.ActiveBottomView != ActiveBottomView.Notes)
            {
                return;
            }

            // The list is cleared unless the same non-null source is shown again without force;
            // for example, showing source A twice keeps the list, and A then B clears it.
            if (force || _source == null || source == null || source != null && _source != null && !source.Equals(_source))
            {
                ClearNotesList();
            }
            _source = source;
            // The presenter is given the same source so the note events forwarded to it refer to
            // the shown source.
            _presenter.Source = _source;

            // With no source the editor is disabled instead of showing notes.
            if (_source == null)
            {
                _editor.Enabled = false;
                return;
            }
            _editor.Enabled = true;
            _editor.DisplayNote(_source, NoteType.Note, string.Format(GlobalStrings.TabNotesToolTip, GlobalStrings.SourceLabel), GlobalStrings.AddSourceNoteDirections);
        }

        void _editor_NoteUpdated(object sender, EventArgs<INote> e)
        {
            _presenter.OnSourceNoteChanged(e.Data);
        }

        void _editor_NoteCreated(object sender, EventArgs<INote> e)
        {
            _presenter.OnSourceNoteAdded(e.Data);
        }

        void _editor_NoteDeleted(object sender, EventArgs<INote> e)
        {
            _presenter.OnSourceNoteDeleted(e.Data);
        }
        #region Disposable objects
        /// <summary>
        /// The editor is not disposed here; it was added to Controls, and the base disposal
        /// disposes child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcesNotesView));
            this.SuspendLayout();
            // 
            // SourcesNotesView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SourcesNotesView";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
