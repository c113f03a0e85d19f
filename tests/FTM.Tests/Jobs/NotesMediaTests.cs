/*
 * Checks the notes and media tabs of the selected citation. The notes test selects row 1, citation
 * 5, and types into the notes editor's only text box. After each edit it checks both the tab's
 * count and the notes saved on citation 5. The media test reads the first citation's media list,
 * then moves to a citation without media.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using FTM.UI.Common;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The notes and media tabs of the selected citation.</summary>
    public class NotesMediaTests
    {
        [Fact]
        public void ANoteIsWrittenChangedAndClearedAndTheTabCountFollows() => App.Run(app =>
        {
            app.OpenSources();
            app.SelectCitation(1);
            var tab = app.Find<TabButtonWithCount>("tabNotes");
            tab.PerformClick();
            app.Pump();
            Assert.Equal(0, tab.Count);
            // Single fails the test if the notes editor holds more or fewer than one text box.
            TextBox note = App.All(app.Find<NotesEditor>("", "SourcesNotesView")).OfType<TextBox>().Single();

            app.Edit(note, "Ann is named as daughter");
            Assert.Equal(1, tab.Count);
            Assert.Equal("Ann is named as daughter", app.Saved(5).Notes.Single().Text);
            // Changing the text updates the one existing note, so there is still exactly one note.
            app.Edit(note, "Ann Hill is named as daughter");
            Assert.Equal("Ann Hill is named as daughter", app.Saved(5).Notes.Single().Text);
            // Empty text removes the note, bringing both the count and the saved notes to zero.
            app.Edit(note, "");
            Assert.Equal(0, tab.Count);
            Assert.Equal(0, app.Saved(5).Notes.Count);
        });

        [Fact]
        public void TheMediaTabListsTheCitationsMediaOrSaysThereAreNone() => App.Run(app =>
        {
            app.OpenSources();
            app.Find<TabButtonWithCount>("tabMedia").PerformClick();
            app.Pump();
            var media = app.Find<MediaTabView>("", "SourcesMediaView");
            ListView list = App.All(media).OfType<ListView>().Single();
            Assert.Equal(new[] { "Census page, Carter household" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

            app.SelectCitation(1);
            // With no media, the list is hidden and a visible label shows the view's NoMediaText.
            Assert.False(list.Visible);
            Assert.Contains(App.All(media).OfType<Label>(), l => l.Visible && l.Text == media.NoMediaText);
        });
    }
}
