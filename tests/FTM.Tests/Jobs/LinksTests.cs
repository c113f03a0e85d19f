/*
 * Tests the links tab and the link dialog. The tab lists the people and facts citing the selected
 * citation; the dialog adds such links. The nested PeopleWorkspace is added to the root work item,
 * where it records in order the commands and events the Sources workspace sends for people. The
 * helpers wait for the link list to reach a size, click the tab's toolbar buttons, read citing
 * fact ids from a tree and fill in the link dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Jobs
{
    /// <summary>The links tab and the link dialog: who cites a citation, unlink, go to, link, rate.</summary>
    public class LinksTests
    {
        /// <summary>Stands in for the People workspace: hears what the Sources workspace hands on to it.</summary>
        public class PeopleWorkspace
        {
            /// <summary>
            /// Entries are kept in arrival order, and one test compares the whole sequence.
            /// </summary>
            public List<string> Heard { get; } = new List<string>();

            /// <summary>
            /// The CAB attributes bind these methods by topic name once the object is added to a
            /// work item, so the names must match the ones the workspace uses.
            /// </summary>
            [CommandHandler("People_ViewPerson")]
            public void View(object sender, EventArgs e) => Heard.Add("view");

            [CommandHandler("EditPerson")]
            public void Edit(object sender, EventArgs e) => Heard.Add("edit");

            [EventSubscription("PersonSelected")]
            public void Selected(object sender, EventArgs<Tuple<IPerson, bool>> e) => Heard.Add(e.Data.Item1.Name.ToString("R"));
        }

        private static ListView Links(App app, int count)
        {
            var links = app.Find<ListView>("lstLinks");
            // The list fills later than the selection, so the helper waits until VirtualListSize
            // equals count; the count is part of the timeout message.
            app.WaitFor(() => links.VirtualListSize == count, count + " links");
            return links;
        }

        private static void ClickTool(App app, string name) =>
            app.Find<ToolStrip>("toolStrip", "SourcesPeoplePlaceView").Items[name].PerformClick();

        private static IEnumerable<int> CitingFacts(FtmDatabase tree, int citationId) =>
            tree.Citations.GetReferences(tree.Citations.Get(new SourceID(citationId))).Select(l => ((IFact)((IOwned)l).Owner).ID).OrderBy(i => i);

        /// <summary>In the link dialog: picks the person and the fact of that type, and clicks OK.</summary>
        private static void LinkTo(App app, Form dialog, string person, string factType)
        {
            var people = App.All(dialog).OfType<ListView>().Single(l => l.Name == "lstPeople");
            // The people list is virtual and filled later, so the helper waits for rows and then
            // scans indices for the exact text.
            app.WaitFor(() => people.VirtualListSize > 0, "the people");
            people.Items[Enumerable.Range(0, people.VirtualListSize).First(i => people.Items[i].Text == person)].Selected = true;
            // Pump lets the facts list refresh for the chosen person before it is searched.
            app.Pump();
            var facts = App.All(dialog).OfType<ListView>().Single(l => l.Name == "lstFacts");
            // Each fact row's Tag is an EventArgs of IFact; the first fact whose type label
            // matches is picked.
            facts.Items.Cast<ListViewItem>().First(i => ((EventArgs<IFact>)i.Tag).Data.Type.Label == factType).Selected = true;
            App.Click(dialog, "OK");
        }

        [Fact]
        public void TheTabListsWhoCitesTheCitationAndUnlinkingOffersToDeleteACitationLeftUnlinked() => App.Run(app =>
        {
            app.OpenSources();
            ListView links = Links(app, 1);
            Assert.Equal("Carter, Thomas", links.Items[0].Text);
            Assert.Equal("Residence: 3 Apr 1881, Ashford, Kent", links.Items[0].SubItems[1].Text);
            // The rating column shows the score followed by the clear flag, so "3True" is score 3,
            // clear.
            Assert.Equal("3True", links.Items[0].SubItems[2].Text);

            links.Items[0].Selected = true;
            // Two answers are queued: Yes to unlink, then No to the offer to delete the citation
            // now left unlinked, so citation 1 stays with no citing facts.
            app.AnswerWith("Yes");
            app.AnswerWith("No");
            ClickTool(app, "tsbDelete");
            Links(app, 0);
            FtmDatabase saved = app.Reload();
            Assert.Empty(CitingFacts(saved, 1));
            Assert.NotNull(saved.Citations.Get(new SourceID(1)));
        });

        [Fact]
        public void TheTabFollowsARenameAndAnUnlinkMadeInThePeopleWorkspace() => App.Run(app =>
        {
            app.OpenSources();
            app.SelectGroup(1, 4);
            ListView links = Links(app, 2);
            IPerson william = app.Data.People.Get(3);
            // Person 3's name is replaced through its private backing field, and PersonNameChanged
            // is then fired globally as the People workspace would.
            var rename = william.GetType().GetField("<Name>k__BackingField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            rename.SetValue(william, Activator.CreateInstance(william.Name.GetType(), "Albert", "Carter"));
            app.Root.EventTopics["PersonNameChanged"].Fire(this, new EventArgs<IPerson>(william), app.Root, PublicationScope.Global);
            // The list must re-sort by the new name, so Carter, Albert comes before Carter,
            // Thomas.
            app.WaitFor(() => links.Items[0].Text == "Carter, Albert" && links.Items[1].Text == "Carter, Thomas", "the links sorted by the new name");

            ICitation citation = app.Data.Citations.Get(new SourceID(4));
            // Detaching citation 4 from the person and firing SourceLinkDeleted must drop that
            // person's row from the tab.
            william.Citations.Detach(citation);
            app.Root.EventTopics["SourceLinkDeleted"].Fire(this, new EventArgs<Tuple<ICitationContainer, ICitation>>(Tuple.Create<ICitationContainer, ICitation>(william, citation)), app.Root, PublicationScope.Global);
            Assert.Equal("Carter, Thomas", Links(app, 1).Items[0].Text);
        });

        [Fact]
        public void GoingToOrEditingALinkedPersonHandsThePersonOn() => App.Run(app =>
        {
            // The recorder is added before the workspace opens, so its handlers are subscribed
            // before any link is used.
            var people = app.Root.Items.AddNew<PeopleWorkspace>();
            app.OpenSources();
            Links(app, 1).Items[0].Selected = true;
            app.Raise(app.Find<ListView>("lstLinks"), "OnDoubleClick");
            app.Find<ListView>("lstLinks").ContextMenuStrip.Items["menuEditPerson"].PerformClick();
            // A double-click sends the view command and then PersonSelected; the Edit Person menu
            // sends PersonSelected and then the edit command.
            Assert.Equal(new[] { "view", "Carter, Thomas", "Carter, Thomas", "edit" }, people.Heard);
        });

        [Fact]
        public void CitationsAreLinkedToAFactOnceEach() => App.Run(app =>
        {
            app.OpenSources();
            // Group 3 holds citation 6; linking it to Edith Baker's birth makes fact 6 its only
            // citing fact.
            app.SelectGroup(3, 6);
            app.Answer(dialog => LinkTo(app, dialog, "Baker, Edith", "Birth"));
            app.ClickMenu("menuLinkCitation");
            Assert.Equal(new[] { 6 }, CitingFacts(app.Reload(), 6));
            Links(app, 1);

            // With citations 2 and 3 both selected, one pass through the dialog links both to
            // George Baker's birth, fact 7.
            app.SelectGroup(2, 2, 3);
            app.Citations.SelectedIndices.Add(1);
            app.Pump();
            app.Answer(dialog => LinkTo(app, dialog, "Baker, George", "Birth"));
            app.ClickMenu("menuLinkCitation");
            FtmDatabase saved = app.Reload();
            Assert.Equal(new[] { 1, 7 }, CitingFacts(saved, 2));
            Assert.Equal(new[] { 7, 8 }, CitingFacts(saved, 3));

            string refusal = null;
            app.Answer(dialog =>
            {
                LinkTo(app, dialog, "Baker, George", "Birth");
                App.Click(dialog, "Cancel");
            });
            // Linking the same fact again must bring up a message box with UnableToLinkSourceItem,
            // and citation 2 must keep only facts 1 and 7.
            app.Answer(box =>
            {
                refusal = box.Text;
                App.Click(box, "OK");
            });
            app.ClickMenu("menuLinkCitation");
            Assert.Equal(GlobalStrings.UnableToLinkSourceItem, refusal);
            Assert.Equal(new[] { 1, 7 }, CitingFacts(app.Reload(), 2));
        });

        [Fact]
        public void RatingALinkChangesItsStarsAndLasts() => App.Run(app =>
        {
            app.OpenSources();
            Links(app, 1).Items[0].Selected = true;
            app.Answer(dialog =>
            {
                // The rate dialog is answered with checkClear set; afterwards the row reads
                // "4True" and the saved link has score 4 and is clear.
                App.All(dialog).OfType<CheckBox>().Single(c => c.Name == "checkClear").Checked = true;
                App.Click(dialog, "OK");
            });
            ClickTool(app, "tsbRate");
            Assert.Equal("4True", Links(app, 1).Items[0].SubItems[2].Text);
            var link = (IEvidence)app.Reload().Citations.GetReferences(app.Saved(1)).Single();
            Assert.Equal(4, link.Score);
            Assert.True(link.Clear);
        });
    }
}
