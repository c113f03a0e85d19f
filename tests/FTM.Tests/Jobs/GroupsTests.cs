/*
 * Checks the groups list on the left of the Sources workspace. For each sort kind it checks which
 * groups appear and which citations each group shows. It also covers the find box with its next
 * and previous buttons, the history of citations edited in the run, and the colour column shown
 * when colour coding is on. The last test sets a global setting and restores it in a finally
 * block.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.UI.SourceModule;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The groups list: each kind of group lists its citations; find; history; colour column.</summary>
    public class GroupsTests
    {
        [Fact]
        public void EachKindOfGroupListsItsCitationsAndTheUnlinkedRowTheRest() => App.Run(app =>
        {
            app.OpenSources();
            app.SortGroups("Sources", 4);
            app.SelectGroup(2, 2, 3);
            app.SelectGroup(3, 6);

            // The sorted lists the groups list reads are only replaced on the window's thread.
            var presenter = (SourcesListViewPresenter)typeof(SourcesListView).GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app.Find<SourcesListView>("SourcesListView"));
            ComboBox sort = app.Find<ComboBox>("cbxSort");
            sort.SelectedIndex = 2;
            // The half-second sleep gives any other thread time to act; RepositoryList must still
            // be null because the test thread has not yet let the window's thread run.
            Thread.Sleep(500);
            Assert.Null(presenter.RepositoryList);
            app.SortGroups("Repositories", 3);
            // In the Repositories sort, National Archives is row 0.
            Assert.Equal("National Archives", app.Groups.Items[0].Text);
            app.SelectGroup(0, 1, 5);
            app.SelectGroup(2, 4, 6);

            sort.SelectedIndex = 3;
            Thread.Sleep(500);
            Assert.Null(presenter.PersonList);
            app.SortGroups("Linked people", 6);
            // In the Linked people sort, Carter, Thomas is row 2.
            Assert.Equal("Carter, Thomas", app.Groups.Items[2].Text);
            app.SelectGroup(2, 1, 2, 3, 4);
            app.SelectGroup(5, 6);

            app.SortGroups("All", 1);
            app.SelectGroup(0, 1, 2, 3, 4, 5, 6);
        });

        [Fact]
        public void FindSelectsTheFirstGroupStartingWithTheTextAndNextAndPreviousMoveAmongThem() => App.Run(app =>
        {
            app.OpenSources();
            app.SortGroups("Linked people", 6);
            // Typing "carter" selects row 2, the first group that starts with that text, ignoring
            // case.
            app.Type(app.Find<TextBox>("txtFind", "SourcesListView"), "carter");
            Assert.Equal(new[] { 2 }, app.Groups.SelectedIndices.Cast<int>());

            app.Find<Button>("btnFindNext", "SourcesListView").PerformClick();
            Assert.Equal(new[] { 3 }, app.Groups.SelectedIndices.Cast<int>());
            // A second Next stays on row 3, and Prev then moves back to row 2.
            app.Find<Button>("btnFindNext", "SourcesListView").PerformClick();
            Assert.Equal(new[] { 3 }, app.Groups.SelectedIndices.Cast<int>());
            app.Find<Button>("btnFindPrev", "SourcesListView").PerformClick();
            Assert.Equal(new[] { 2 }, app.Groups.SelectedIndices.Cast<int>());
        });

        [Fact]
        public void TheHistoryListsTheCitationsTouchedInThisRun() => App.Run(app =>
        {
            app.OpenSources();
            app.Edit(app.Find<TextBox>("textBoxCitationDetail"), "Piece 1234, folio 57");
            app.SelectCitation(1);
            app.Edit(app.Find<TextBox>("textBoxCitationText"), "Ann Hill, daughter");

            // Item 1 of the btnStack tool strip switches the groups list to the history, which
            // must hold the two citations edited above.
            app.Find<ToolStrip>("btnStack").Items[1].PerformClick();
            app.WaitFor(() => app.Groups.VirtualListSize == 2, "two citations in the history");
            // A history row reads as master title, repository, then the citation detail.
            Assert.StartsWith("General Register Office, 1881 England Census, National Archives; Piece 1234, folio 57", app.Groups.Items[0].Text);
            app.SelectGroup(1, 1, 5);
        });

        [Fact]
        public void LinkedPeopleShowTheirColourGroupsWhenColourCodingIsOn() => Ui.Run(() =>
        {
            // Colour coding is a shared setting, so it is switched off again in finally to keep it
            // from carrying into other tests.
            FTM.Shared.Settings.Default.PeopleIndexColorCoding = true;
            try
            {
                App.Run(app =>
                {
                    app.OpenSources();
                    app.SortGroups("Linked people", 6);
                    Assert.True(app.Groups.Columns[1].Width > 0);
                    // The xml transform gives Thomas the colour #FF0000, so his colour subitem
                    // must hold exactly red, compared by ARGB value.
                    var colours = (PersonColorSubItem)app.Groups.Items[2].SubItems[1];
                    Assert.Equal(new[] { System.Drawing.Color.Red.ToArgb() }, colours.PersonColors.Select(c => c.ToArgb()));
                }, xml => xml.Replace("given=\"Thomas\"", "given=\"Thomas\" colors=\"#FF0000\""));
            }
            finally
            {
                FTM.Shared.Settings.Default.PeopleIndexColorCoding = false;
            }
        });
    }
}
