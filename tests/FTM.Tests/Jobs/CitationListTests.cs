/*
 * Drives the running program through App.Run on the sample tree: opening the Sources workspace,
 * choosing a group, then checking the citations list's order, its find box and buttons, and how
 * the menu and context items change when several citations are selected.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The citations list: sorted by reference note, find, one or several selected, its context menu.</summary>
    public class CitationListTests
    {
        [Fact]
        public void CitationsAreSortedAndFindMovesAmongThoseStartingWithTheText() => App.Run(app =>
        {
            app.OpenSources();
            app.SortGroups("All", 1);
            app.SelectGroup(0, 1, 2, 3, 4, 5, 6);
            // These are citation ids in list order, while the find asserts below compare row
            // indices.
            Assert.Equal(new[] { 4, 1, 5, 6, 2, 3 }, app.CitationIds);

            // Typing "gen" selects row 1, Find Next moves to row 2 and Find Previous returns to
            // row 1.
            app.Type(app.Find<TextBox>("txtFind", "SourceListCollectionView"), "gen");
            Assert.Equal(new[] { 1 }, app.Citations.SelectedIndices.Cast<int>());
            app.Find<Button>("btnFindNext", "SourceListCollectionView").PerformClick();
            Assert.Equal(new[] { 2 }, app.Citations.SelectedIndices.Cast<int>());
            app.Find<Button>("btnFindPrev", "SourceListCollectionView").PerformClick();
            Assert.Equal(new[] { 1 }, app.Citations.SelectedIndices.Cast<int>());
        });

        [Fact]
        public void SeveralSelectedCitationsChangeWhatTheMenusOffer() => App.Run(app =>
        {
            app.OpenSources();
            // Add keeps any existing selection instead of clearing it as SelectCitation does.
            app.Citations.SelectedIndices.Add(1);
            app.Pump();

            ToolStripMenuItem sources = app.MenuItem("menuSource");
            sources.ShowDropDown();
            Assert.Equal("Delete Source Citations", app.MenuItem("menuDeleteCitation").Text);
            Assert.False(app.MenuItem("menuCopyCitation").Enabled);
            sources.HideDropDown();

            // With several citations selected, editing and replacing are off while deleting stays
            // on.
            ContextMenuStrip context = app.Citations.ContextMenuStrip;
            context.Show(app.Citations, Point.Empty);
            app.Pump();
            Assert.False(context.Items["editSource"].Enabled);
            Assert.False(context.Items["replaceSourceCitationToolStripMenuItem"].Enabled);
            Assert.True(context.Items["deleteSource"].Enabled);
            context.Close();
        });
    }
}
