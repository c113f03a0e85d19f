/*
 * Checks opening the Sources workspace from the toolbar against the test tree. The first test
 * checks the view, the four group rows, the first group's two citations, the first citation's
 * detail, the links and notes counts and the Sources menu. The other tests check that menu items
 * follow the selection and that a read-only tree turns every change command off.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.UI.Common;
using FTM.UI.SourceModule;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>Opening the Sources workspace in the program as its start joins it.</summary>
    public class WorkspaceTests
    {
        [Fact]
        public void ToolbarOpensTheWorkspaceWithItsPanesFilledFromTheTree() => App.Run(app =>
        {
            app.OpenSources();

            Assert.True(app.Find<SourceCollectionView>("").Visible);
            var groups = app.Find<ColorCodingListView>("lstSource");
            // Four rows are the master sources plus the row for unlinked citations.
            app.WaitFor(() => groups.VirtualListSize == 4, "the master sources and the unlinked row");
            var citations = app.Find<SourceListView>("lstSources");
            app.WaitFor(() => citations.VirtualListSize == 2, "the citations of the first master source");
            Assert.Equal("Piece 1234, folio 56, page 7", app.Find<TextBox>("textBoxCitationDetail").Text);
            var linksTab = app.Find<TabButtonWithCount>("tabPeoplePlaces");
            // The links count is filled later, so the test waits for it; the notes count is
            // checked at once.
            app.WaitFor(() => linksTab.Count == 1, "the links count");
            Assert.Equal(1, app.Find<TabButtonWithCount>("tabNotes").Count);
            Assert.True(app.Form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "&Sources").Visible);
        });

        [Fact]
        public void TheSourcesMenuFollowsTheSelection() => App.Run(app =>
        {
            app.OpenSources();
            // These five commands act on a selected citation; Add Citation and Add Source are
            // checked as enabled only at first.
            string[] changes = { "menuEditCitation", "menuDeleteCitation", "menuCopyCitation", "menuLinkCitation", "menuReplaceCitation" };
            Assert.All(changes.Concat(new[] { "menuAddCitation", "menuAddSource" }), name => Assert.True(app.MenuItem(name).Enabled, name));

            app.SortGroups("Linked people", 6);
            // After row 0 of the Linked people sort is picked, every citation command must be
            // disabled, while Add Citation stays enabled.
            app.SelectGroup(0);
            Assert.All(changes, name => Assert.False(app.MenuItem(name).Enabled, name));
            Assert.True(app.MenuItem("menuAddCitation").Enabled);
        });

        [Fact]
        public void AReadOnlyTreeOffersNoChange() => App.Run(app =>
        {
            // The xml transform marks the tree read-only, so every change command and the citation
            // info panel must be disabled.
            app.OpenSources();
            Assert.All(new[] { "menuAddCitation", "menuEditCitation", "menuDeleteCitation", "menuLinkCitation", "menuCopyCitation" },
                name => Assert.False(app.MenuItem(name).Enabled, name));
            Assert.False(app.Find<Panel>("panelSourceInfo").Enabled);
        }, xml => xml.Replace("readOnly=\"false\"", "readOnly=\"true\""));
    }
}
