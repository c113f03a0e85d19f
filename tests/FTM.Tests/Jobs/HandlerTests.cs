/*
 * Runs the module's add, edit, delete and replace commands for citations, master sources and
 * repositories. The commands are reached from the Sources menu, from a double-click on a group and
 * from the groups list's context menu. Each dialog is answered in advance with prepared text. The
 * test then reloads the tree to check what was saved. Fill sets a named text box in a dialog, and
 * GroupMenu clicks a context-menu item the way a user would.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The commands the module hands on, run from its own menus: citations, master sources, repositories.</summary>
    public class HandlerTests
    {
        /// <summary>
        /// Single fails the test if the dialog has no text box of that name or has more than one.
        /// </summary>
        private static void Fill(Form dialog, string field, string text) =>
            App.All(dialog).OfType<TextBox>().Single(t => t.Name == field).Text = text;

        /// <summary>Opens the groups list's context menu as a right click does and clicks one of its items.</summary>
        private static void GroupMenu(App app, string item)
        {
            ContextMenuStrip menu = app.Groups.ContextMenuStrip;
            // Showing the menu first raises its Opening event, so any item state set there is in
            // place before the item is checked.
            menu.Show(app.Groups, Point.Empty);
            app.Pump();
            ToolStripItem entry = menu.Items[item];
            // The item's name is the assertion message, so a failure names the entry that was
            // disabled or hidden.
            Assert.True(entry.Enabled && entry.Available, item);
            // The menu is closed before the click, so nothing stays open when the command's own
            // dialog appears.
            menu.Close();
            entry.PerformClick();
            app.Pump();
        }

        [Fact]
        public void CitationsAreAddedEditedAndReplaced() => App.Run(app =>
        {
            app.OpenSources();
            app.ClickMenu("menuAddCitation");
            // Adding a citation puts it under the selected master source, 1881 England Census,
            // with new id 7 and an empty detail box.
            app.WaitFor(() => app.CitationIds.Length == 3, "the new citation in the list");
            var added = (ICitation)app.Root.State["SelectedCitation"];
            Assert.Equal(7, (int)added.ID);
            Assert.Equal("1881 England Census", app.Saved(7).Master.Title);
            Assert.Equal(string.Empty, app.Find<TextBox>("textBoxCitationDetail").Text);

            // Editing the citation at row 2, id 5, selects it and moves focus to the master source
            // combo.
            app.SelectCitation(2);
            app.ClickMenu("menuEditCitation");
            Assert.Equal(5, (int)((ICitation)app.Root.State["SelectedCitation"]).ID);
            Assert.True(app.Find<ComboBox>("comboBoxMaster").Focused);

            // The replace dialog looks up "Piece 1234"; afterwards citation 5 is gone and citation
            // 1 is cited by facts 2 and 4.
            app.Answer(dialog =>
            {
                Fill(dialog, "textFind", "Piece 1234");
                App.Click(dialog, "OK");
            });
            app.ClickMenu("menuReplaceCitation");
            FtmDatabase saved = app.Reload();
            Assert.Null(saved.Citations.Get(new SourceID(5)));
            // Each reference is a link owned by a fact, so its owner cast to IFact gives the
            // citing fact's id.
            Assert.Equal(new[] { 2, 4 }, saved.Citations.GetReferences(saved.Citations.Get(new SourceID(1)))
                .Select(l => ((IFact)((IOwned)l).Owner).ID).OrderBy(i => i));
        });

        [Fact]
        public void MasterSourcesAreAddedEditedAndDeletedWithTheirCitations() => App.Run(app =>
        {
            app.OpenSources();
            app.Answer(dialog =>
            {
                Fill(dialog, "textTitle", "Kent Directory");
                App.Click(dialog, "OK");
            });
            app.ClickMenu("menuAddSource");
            // The new master source brings the groups list to five rows and sorts into row 2.
            app.WaitFor(() => app.Groups.VirtualListSize == 5, "the new master source");
            Assert.Equal("Kent Directory", app.Groups.Items[2].Text);

            app.SelectGroup(2);
            app.Answer(dialog =>
            {
                Fill(dialog, "textTitle", "Kent Directory 1882");
                App.Click(dialog, "OK");
            });
            // Double-clicking the selected group opens its edit dialog, which the queued answer
            // renames.
            app.Raise(app.Groups, "OnDoubleClick");
            Assert.Contains(app.Reload().MasterSources.GetAll(), m => m.Title == "Kent Directory 1882");

            app.SortGroups("Sources", 5);
            // In the Sources sort the parish master source is row 3; deleting it after Yes must
            // also delete its citation 2.
            app.SelectGroup(3, 2, 3);
            app.AnswerWith("Yes");
            GroupMenu(app, "deleteItemToolStripMenuItem");
            app.WaitFor(() => app.Groups.VirtualListSize == 4, "the master source gone");
            FtmDatabase saved = app.Reload();
            Assert.DoesNotContain(saved.MasterSources.GetAll(), m => m.Title.StartsWith("Parish"));
            Assert.Null(saved.Citations.Get(new SourceID(2)));
        });

        [Fact]
        public void RepositoriesAreAddedEditedAndDeleted() => App.Run(app =>
        {
            app.OpenSources();
            app.SortGroups("Repositories", 3);
            app.Answer(dialog =>
            {
                Fill(dialog, "textName", "County Record Office");
                App.Click(dialog, "OK");
            });
            GroupMenu(app, "addItemToolStripMenuItem");
            app.WaitFor(() => app.Groups.VirtualListSize == 4, "the new repository");
            // The new repository sorts into row 0.
            Assert.Equal("County Record Office", app.Groups.Items[0].Text);

            app.SelectGroup(0);
            app.Answer(dialog =>
            {
                Fill(dialog, "textAddress", "Maidstone, Kent");
                App.Click(dialog, "OK");
            });
            // A double-click edits the selected repository; the address is checked on the reloaded
            // tree by the repository's name.
            app.Raise(app.Groups, "OnDoubleClick");
            Assert.Equal("Maidstone, Kent", app.Reload().Repositories.GetAll().Single(r => r.Name == "County Record Office").Address);

            // Deleting National Archives keeps master source 1 but leaves it with no repository.
            app.SelectGroup(1, 1, 5);
            app.AnswerWith("Yes");
            GroupMenu(app, "deleteItemToolStripMenuItem");
            app.WaitFor(() => app.Groups.VirtualListSize == 3, "the repository gone");
            FtmDatabase saved = app.Reload();
            Assert.DoesNotContain(saved.Repositories.GetAll(), r => r.Name == "National Archives");
            Assert.Null(saved.MasterSources.Get(new SourceID(1)).Repository);
        });
    }
}
