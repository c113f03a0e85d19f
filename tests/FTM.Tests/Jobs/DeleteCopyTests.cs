/*
 * Drives the Sources workspace through its delete and copy menu commands and checks the saved tree
 * after each step. Each test opens the workspace and sets the answer to the confirmation prompt
 * before it clicks the menu item. It then reads the result back from the stored data or from the
 * root work item's state.
 */
using System.Linq;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>Deleting one or several citations, and copying one.</summary>
    public class DeleteCopyTests
    {
        [Fact]
        public void ACitationIsDeletedOnlyWhenTheUserConfirms() => App.Run(app =>
        {
            app.OpenSources();
            // The first delete is answered No, so citation 1 must still be in the saved tree
            // afterwards.
            app.AnswerWith("No");
            app.ClickMenu("menuDeleteCitation");
            Assert.NotNull(app.Saved(1));

            app.AnswerWith("Yes");
            app.ClickMenu("menuDeleteCitation");
            // After Yes, only citation 5 is left in the first group's list, so the test waits for
            // exactly that id.
            app.WaitFor(() => app.CitationIds.SequenceEqual(new[] { 5 }), "the list without it");
            Assert.Null(app.Saved(1));
        });

        [Fact]
        public void SeveralSelectedCitationsAreDeletedTogetherWhenConfirmed() => App.Run(app =>
        {
            app.OpenSources();
            // The All sort has a single group holding all six citations; rows 0 and 1 of its list
            // are then both selected.
            app.SortGroups("All", 1);
            app.SelectGroup(0, 1, 2, 3, 4, 5, 6);
            app.SelectCitation(0);
            app.Citations.SelectedIndices.Add(1);
            app.Pump();

            app.AnswerWith("Cancel");
            app.ClickMenu("menuDeleteCitation");
            // Cancel leaves all six citations; Reload reads the tree back from storage, not from
            // the open view.
            Assert.Equal(6, app.Reload().Citations.Count);

            app.AnswerWith("OK");
            app.ClickMenu("menuDeleteCitation");
            app.WaitFor(() => app.CitationIds.Length == 4, "the list without them");
            // OK removes the two selected citations, ids 1 and 4, leaving 2, 3, 5 and 6, sorted so
            // list order does not matter.
            Assert.Equal(new[] { 2, 3, 5, 6 }, app.Reload().Citations.GetAll().Select(c => (int)c.ID).OrderBy(i => i));
        });

        [Fact]
        public void CopyingACitationKeepsItsIdForPasting() => App.Run(app =>
        {
            app.OpenSources();
            app.ClickMenu("menuCopyCitation");
            // Copy stores the selected citation's id, 1, under CopiedSourceID in the root state,
            // where a later paste can find it.
            Assert.Equal(new SourceID(1), app.Root.State["CopiedSourceID"]);
        });
    }
}
