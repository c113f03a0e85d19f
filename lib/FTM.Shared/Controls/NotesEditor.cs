using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Edits the note (of one note type) of a note container in a text box: typing into an empty container
    /// creates the note, changing the text updates it, clearing it deletes it. Changes are stored when the
    /// box is left (or another container is shown), each through a source command so that the tree is saved.
    /// </summary>
    public class NotesEditor : UserControl
    {
        private readonly Label _title;
        private readonly Label _directions;
        private readonly TextBox _text;
        private NoteOwner _owner = NoteOwner.Source;
        private INoteContainer _container;
        private NoteType _noteType = NoteType.Note;
        private INote _note;
        private string _shownText = string.Empty;

        /// <summary>Creates the editor (empty and disabled until a note container is shown).</summary>
        public NotesEditor()
        {
            _title = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
            _title.Font = new Font(_title.Font, FontStyle.Bold);
            _directions = new Label { Dock = DockStyle.Top, Height = 20, ForeColor = SystemColors.GrayText, TextAlign = ContentAlignment.MiddleLeft };
            _text = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, BorderStyle = BorderStyle.FixedSingle };
            _text.TextChanged += (s, e) => _directions.Visible = _text.TextLength == 0;
            _text.Leave += (s, e) => CommitChanges();
            Padding = new Padding(6, 2, 6, 6);
            Controls.Add(_text);
            Controls.Add(_directions);
            Controls.Add(_title);
            Enabled = false;
        }

        #region Events
        /// <summary>A note was created.</summary>
        public event EventHandler<EventArgs<INote>> NoteCreated;
        /// <summary>A note's text was changed.</summary>
        public event EventHandler<EventArgs<INote>> NoteUpdated;
        /// <summary>A note was deleted.</summary>
        public event EventHandler<EventArgs<INote>> NoteDeleted;
        #endregion

        /// <summary>Sets what kind of object the edited notes belong to.</summary>
        public void InitNotesEditor(NoteOwner owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Shows the note of type <paramref name="type"/> of <paramref name="owner"/> under <paramref name="title"/>;
        /// <paramref name="directions"/> is shown while the text is empty.
        /// </summary>
        public void DisplayNote(INoteContainer owner, NoteType type, string title, string directions)
        {
            if (!ReferenceEquals(owner, _container) || type != _noteType) CommitChanges();
            _container = owner;
            _noteType = type;
            _title.Text = title ?? string.Empty;
            _directions.Text = directions ?? string.Empty;
            _note = owner?.Notes?.FirstOrDefault(n => n != null && n.Type == type);
            _shownText = _note?.Text.RtfToText() ?? string.Empty;
            _text.Text = _shownText;
            _directions.Visible = _text.TextLength == 0;
            Enabled = owner != null;
        }

        /// <summary>Stores a pending change, then empties the editor.</summary>
        public void ClearNotesList()
        {
            CommitChanges();
            _container = null;
            _note = null;
            _shownText = string.Empty;
            _text.Text = string.Empty;
            _directions.Visible = true;
        }

        /// <summary>Stores the text box's text in the container's note (creating or deleting the note as needed).</summary>
        private void CommitChanges()
        {
            if (_container?.Notes == null || _text.Text == _shownText) return;
            string text = _text.Text;
            INote note = _note;
            if (note == null && string.IsNullOrWhiteSpace(text))
            {
                _shownText = text;
                return;
            }
            EventHandler<EventArgs<INote>> raise;
            bool deleted = false;
            using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
            {
                if (note == null)
                {
                    note = _container.Notes.Add(text, _noteType);
                    raise = NoteCreated;
                }
                else if (string.IsNullOrWhiteSpace(text))
                {
                    _container.Notes.Remove(note);
                    raise = NoteDeleted;
                    deleted = true;
                }
                else
                {
                    note.Text = text;
                    raise = NoteUpdated;
                }
                if (_owner == NoteOwner.Source && _container is ICitation citation) command.UpdateCommand((int)citation.ID, citation.ToString());
            }
            _note = deleted ? null : note;
            _shownText = text;
            raise?.Invoke(this, new EventArgs<INote>(note));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _title.Font.Dispose();
            base.Dispose(disposing);
        }
    }
}
