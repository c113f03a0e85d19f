/*
 * Checks that the citation edit pane writes to the data and that the other views follow it. The
 * pane covers the typed fields, the footnote checkbox, the master source combo, the rich-text
 * reference note with its style and reset buttons, and the new and edit master source buttons.
 * Each test changes controls while citation 1, the one selected on opening, is shown. It then
 * reads citation 1 back through Saved and checks the labels and list rows that depend on it.
 */
using System.Linq;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The edit pane: the citation's fields, its master source and its reference note.</summary>
    public class EditPaneTests
    {
        [Fact]
        public void EditedFieldsAreSavedAndTheListFollows() => App.Run(app =>
        {
            app.OpenSources();
            app.Edit(app.Find<TextBox>("textBoxCitationDetail"), "Piece 1234, folio 57");
            app.Edit(app.Find<TextBox>("textBoxCitationText"), "Thomas Carter, head");
            app.Edit(app.Find<TextBox>("textBoxWebLink"), "https://example.org/c1");
            // Checking the box must set Info to FootnoteUseDetailText; Pump lets the change be
            // handled before citation 1 is read.
            app.Find<CheckBox>("checkBoxIncludeInFootnote").Checked = true;
            app.Pump();

            ICitation saved = app.Saved(1);
            Assert.Equal("Piece 1234, folio 57", saved.Location);
            Assert.Equal("Thomas Carter, head", saved.CitationText);
            Assert.Equal("https://example.org/c1", saved.Url);
            Assert.Equal(CitationInfo.FootnoteUseDetailText, saved.Info);
            // The generated footnote joins the detail and the citation text with a semicolon and a
            // space.
            Assert.Contains("Piece 1234, folio 57; Thomas Carter, head", app.Find<RichTextBox>("richTextBoxFootnote").Text);
            // The citation list refreshes later than the saved data, so the test waits for row 0
            // to start with the new detail.
            app.WaitFor(() => app.Citations.Items[0].Text.StartsWith("Piece 1234, folio 57"), "the list to show the new detail");
        });

        [Fact]
        public void TheMasterSourceCanBeRemovedAndChosenAgain() => App.Run(app =>
        {
            app.OpenSources();
            var master = app.Find<ComboBox>("comboBoxMaster");
            // Index 0 is the empty choice; setting SelectedIndex in code raises no
            // SelectionChangeCommitted in WinForms, so the test raises it as a user's pick would.
            master.SelectedIndex = 0;
            app.Raise(master, "OnSelectionChangeCommitted");
            Assert.Null(app.Saved(1).Master);
            // With no master source the repository label falls back to "No repository".
            Assert.Equal("No repository", app.Find<Label>("labelRepository").Text);

            // The parish master source has id 2 and its repository is the parish office, as the
            // next assertions expect.
            master.SelectedItem = master.Items.OfType<IMasterSource>().Single(m => m.Title.StartsWith("Parish"));
            app.Raise(master, "OnSelectionChangeCommitted");
            Assert.Equal(2, (int)app.Saved(1).Master.ID);
            Assert.Equal("St Mary's Parish Office", app.Find<Label>("labelRepository").Text);
        });

        [Fact]
        public void TheReferenceNoteCanBeWrittenStyledAndReset() => App.Run(app =>
        {
            app.OpenSources();
            var note = app.Find<RichTextBox>("richTextBoxFootnote");
            app.Edit(note, "Census of Ashford");
            // Text typed into the note becomes the citation's FRN form.
            Assert.Equal("Census of Ashford", app.Saved(1).ToString("FRN"));
            // Once a custom note exists, the include-in-footnote box is disabled.
            Assert.False(app.Find<CheckBox>("checkBoxIncludeInFootnote").Enabled);

            note.Focus();
            // Characters 0 to 5 are "Census", which gets italics.
            note.Select(0, 6);
            app.Find<Button>("buttonItalicizeFootnote").PerformClick();
            Assert.Contains(@"\i", app.Saved(1).Footnote);
            // In "Census of Ashford", index 10 with length 7 selects "Ashford" for underlining.
            note.Select(10, 7);
            app.Find<Button>("buttonUnderlineFootnote").PerformClick();
            string footnote = app.Saved(1).Footnote;
            // Both control words must still be in the stored RTF, so underlining must keep the
            // earlier italics.
            Assert.Contains(@"\i", footnote);
            Assert.Contains(@"\ul", footnote);

            // Reset is confirmed with OK; it clears the stored footnote, and the box shows the
            // generated note again, which starts with the master source title.
            app.AnswerWith("OK");
            app.Find<Button>("buttonResetFootnote").PerformClick();
            app.Pump();
            Assert.True(string.IsNullOrEmpty(app.Saved(1).Footnote));
            Assert.StartsWith("General Register Office, 1881 England Census", note.Text);
        });

        [Fact]
        public void ANewMasterSourceMadeFromThePaneIsGivenToTheCitationAndCanBeEdited() => App.Run(app =>
        {
            app.OpenSources();
            // The dialog answer sets a title and picks repository index 1, which the test expects
            // to be National Archives.
            app.Answer(dialog =>
            {
                App.All(dialog).OfType<TextBox>().Single(t => t.Name == "textTitle").Text = "Kent Directory 1882";
                var repository = App.All(dialog).OfType<ComboBox>().Single(c => c.Name == "comboRepository");
                repository.SelectedIndex = 1;
                App.Click(dialog, "OK");
            });
            // The master source made here becomes citation 1's master at once.
            app.Find<Button>("buttonNewMasterSource").PerformClick();
            app.Pump();
            IMasterSource created = app.Saved(1).Master;
            Assert.Equal("Kent Directory 1882", created.Title);
            Assert.Equal("National Archives", created.Repository.Name);

            // The edit dialog changes only the author; the combo must still show the same title
            // afterwards.
            app.Answer(dialog =>
            {
                App.All(dialog).OfType<TextBox>().Single(t => t.Name == "textAuthor").Text = "Kelly & Co.";
                App.Click(dialog, "OK");
            });
            app.Find<Button>("buttonEditMasterSource").PerformClick();
            app.Pump();
            Assert.Equal("Kelly & Co.", app.Saved(1).Master.Author);
            Assert.Equal("Kent Directory 1882", app.Find<ComboBox>("comboBoxMaster").Text);
        });
    }
}
