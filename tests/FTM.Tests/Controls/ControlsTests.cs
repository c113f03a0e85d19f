/*
 * Tests for the citation list and the note editor, each run through Ui.Run against a fresh
 * TestTree. SourceListView is loaded with a citation list sorted from five texts and a reversed
 * unsorted list, then checked for index lookup and selection events. NotesEditor is driven through
 * its text box, and the tree file at tree.Path is reread to confirm each note change was saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Tests.Data;
using FTM.UI.Common;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Controls
{
    /// <summary>The citation list: sorted index to citation, and its selection events.</summary>
    [Collection("FtmDatabase")]
    public class SourceListViewTests
    {
        private static SourceListView Load(TestTree tree)
        {
            // Sorted without regard to case these give alpha, bravo, Charlie, Delta, Echo, so the
            // sorted order of IDs is 2, 4, 3, 1, 5.
            var texts = new Dictionary<int, string> { { 1, "Delta" }, { 2, "alpha" }, { 3, "Charlie" }, { 4, "bravo" }, { 5, "Echo" } };
            var sorted = tree.Db.Citations.CreatePreparedCitationSortedList(texts).Result;
            var list = new SourceListView { MultiSelect = true };
            list.SortedCitations = sorted;
            // Reversing the unsorted list makes list position differ from sorted position, so a
            // correct lookup has to match by ID rather than by index.
            list.UnsortedSourceList = tree.Db.Citations.GetAll().Reverse().ToList();
            sorted.Dispose(); // the presenter disposes it right after loading
            return list;
        }

        [Fact]
        public void SortedIndexGivesTheCitationWithThatIdEvenAfterTheSortedListIsDisposed() => Ui.Run(() =>
        {
            using (var tree = new TestTree())
            using (SourceListView list = Load(tree))
            {
                // Every sorted index still resolves after the sorted list was disposed in Load.
                Assert.Equal(new[] { 2, 4, 3, 1, 5 }, Enumerable.Range(0, 5).Select(i => (int)list.GetCitationBySortedIndex(i).ID));
                Assert.Same(tree.Citation(4), list.GetCitationBySortedIndex(1));
                // Indexes past the end or below zero give null instead of throwing.
                Assert.Null(list.GetCitationBySortedIndex(5));
                Assert.Null(list.GetCitationBySortedIndex(-1));
                Assert.Equal(5, list.VirtualListSize);
                Assert.Equal(2, list.SortedCitations.IndexOf(new SourceID(3)));
                // The search ignores case: "BR" matches bravo at sorted index 1.
                Assert.Equal(1, list.SortedCitations.FindFirstIndex("BR"));
            }
        });

        [Fact]
        public void SelectingOneRowReportsItsCitationAndSeveralRowsReportTheBunch() => Ui.Run(() =>
        {
            using (var tree = new TestTree())
            using (SourceListView list = Load(tree))
            using (var form = new Form())
            {
                form.Controls.Add(list);
                form.Show();
                ICitation single = null;
                ICitation[] bunch = null;
                list.SourceItemSelected += (s, e) => single = e.Data;
                list.BunchSelected += (s, e) => bunch = e.Data;

                // Sorted index 2 is Charlie, which is citation 3, so a single selection reports ID
                // 3.
                list.SelectedIndices.Add(2);
                Assert.Equal(3, (int)single.ID);

                list.SelectedIndices.Add(0);
                // Adding index 0 (alpha, ID 2) to index 2 makes two selected rows, so the bunch
                // event reports citations 2 and 3.
                Assert.Equal(new[] { 2, 3 }, bunch.Select(c => (int)c.ID));
            }
        });
    }

    /// <summary>The note editor creates, changes and deletes a citation's note, saving the tree each time.</summary>
    [Collection("FtmDatabase")]
    public class NotesEditorTests
    {
        /// <summary>
        /// Reads the saved XML back from disk, so the assertions check what was written to the file
        /// and not only the in-memory citation.
        /// </summary>
        private static string[] SavedNotes(TestTree tree, int citationId) =>
            XDocument.Load(tree.Path).Descendants("citation").Single(c => (int)c.Attribute("id") == citationId)
                .Elements("note").Select(n => n.Value).ToArray();

        [Fact]
        public void TypingCreatesChangingUpdatesClearingDeletes() => Ui.Run(() =>
        {
            using (var tree = new TestTree())
            using (var editor = new NotesEditor())
            {
                var events = new List<string>();
                editor.NoteCreated += (s, e) => events.Add("created " + e.Data.Text);
                editor.NoteUpdated += (s, e) => events.Add("updated " + e.Data.Text);
                editor.NoteDeleted += (s, e) => events.Add("deleted " + e.Data.Text);
                TextBox box = editor.Controls.OfType<TextBox>().Single();
                var citation = (INoteContainer)tree.Citation(2);
                editor.InitNotesEditor(NoteOwner.Source);

                // Each call reopens citation 2's note, types into the box and then clears the
                // list, which is the step that commits the typed text.
                void Edit(string text)
                {
                    editor.DisplayNote(citation, NoteType.Note, "Source notes", "Type a note");
                    box.Text = text;
                    editor.ClearNotesList(); // what happens when another citation is shown
                }

                // Displaying citation 1 puts its existing note into the box.
                editor.DisplayNote((INoteContainer)tree.Citation(1), NoteType.Note, "Source notes", "");
                Assert.Equal("Checked the original", box.Text);

                Edit("In the vestry");
                Assert.Equal("In the vestry", citation.Notes.Single().Text);
                Assert.Equal(new[] { "In the vestry" }, SavedNotes(tree, 2));

                Edit("In the north vestry");
                Assert.Equal(new[] { "In the north vestry" }, SavedNotes(tree, 2));

                // Text of blanks only counts as empty, so the note is removed from the citation
                // and from the file.
                Edit("  ");
                Assert.Equal(0, citation.Notes.Count);
                Assert.Empty(SavedNotes(tree, 2));

                // The delete event carries the text the note had before it was deleted.
                Assert.Equal(new[] { "created In the vestry", "updated In the north vestry", "deleted In the north vestry" }, events);
            }
        });

        [Fact]
        public void ShowingAnotherNoteTypeStoresTheTypedText() => Ui.Run(() =>
        {
            using (var tree = new TestTree())
            using (var editor = new NotesEditor())
            {
                var citation = (INoteContainer)tree.Citation(2);
                editor.DisplayNote(citation, NoteType.Note, "Source notes", "");
                editor.Controls.OfType<TextBox>().Single().Text = "In the vestry";
                // Switching to another note type commits the typed text without any call to
                // ClearNotesList.
                editor.DisplayNote(citation, NoteType.Research, "Research notes", "");
                Assert.Equal(new[] { "In the vestry" }, SavedNotes(tree, 2));
            }
        });
    }
}
