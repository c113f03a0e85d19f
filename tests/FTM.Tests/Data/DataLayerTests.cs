/*
 * Exercises the data layer on the small tree that TestTree writes to a temp file: deleting,
 * attaching and detaching citation links, the unlinked-citation filters, the sorted lists and
 * their prefix searches, the citation, fact and name text formats, and saving and reopening
 * through source commands. Each test opens its own TestTree in a using block, so every case starts
 * from the same XML and its file is closed and deleted afterwards. All four classes share the
 * FtmDatabase collection, so xUnit runs them one after another, since opening a tree makes it the
 * current one.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Data
{
    /// <summary>Citations, links and the unlinked lists.</summary>
    [Collection("FtmDatabase")]
    public class CitationRulesTests
    {
        /// <summary>
        /// Citation 1 has master source 1 and is linked from John's birth; citation 4 has no source
        /// attribute and no link, so the data returned for it reports master source 0.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(4, 0)]
        public void DeleteRemovesCitationAndLinksAndReportsMasterSource(int citationId, int masterId)
        {
            using (var tree = new TestTree())
            {
                var citation = tree.Citation(citationId);
                // Delete returns the removed citation's data, which the asserts read after the
                // citation itself is gone from the database.
                var data = tree.Db.Citations.Delete(citation);

                Assert.Equal(citationId, (int)data.ID);
                Assert.Equal(masterId, (int)data.MasterSourceID);
                Assert.Null(tree.Citation(citationId));
                // GetReferences still accepts the deleted citation object and must now find no
                // link to it.
                Assert.Empty(tree.Db.Citations.GetReferences(citation));
                // For citation 1 this checks that the link on person 1's birth went with the
                // citation; citation 4 was never linked there.
                Assert.Null(tree.Fact(1, FactTypeID.Birth).Citations.Get(citation.ID));
            }
        }

        [Fact]
        public void AttachMakesALinkOwnedByTheFactThatWritesThroughAndDetachRemovesIt()
        {
            using (var tree = new TestTree())
            {
                var death = tree.Fact(1, FactTypeID.Death);
                // Citation 4 starts with no link, so the single reference found below is the new
                // link on John's death.
                var link = death.Citations.Attach(tree.Citation(4));

                Assert.Same(death, ((IOwned)link).Owner);
                Assert.Same(tree.Person(1), ((IOwned)death).Owner);
                Assert.IsAssignableFrom<IEvidence>(link);
                // The link compares equal to the citation it points at, and a Location set on the
                // link shows on the citation read back from the database.
                Assert.Equal(tree.Citation(4), link);
                Assert.Single(tree.Db.Citations.GetReferences(tree.Citation(4)));
                link.Location = "Second page";
                Assert.Equal("Second page", tree.Citation(4).Location);

                Assert.True(death.Citations.Detach(link));
                Assert.Empty(tree.Db.Citations.GetReferences(tree.Citation(4)));
                // A second Detach of the same link finds nothing to remove and returns false.
                Assert.False(death.Citations.Detach(link));
            }
        }

        [Fact]
        public void AttachingAnAlreadyLinkedCitationKeepsTheOneLink()
        {
            using (var tree = new TestTree())
            {
                var birth = tree.Fact(1, FactTypeID.Birth);
                var existing = birth.Citations.Get(new SourceID(1));

                // John's birth already links citation 1 with score 3 from the XML; attaching it
                // again returns that same link rather than adding a second, and its score stays 3.
                Assert.Same(existing, birth.Citations.Attach(tree.Citation(1)));
                Assert.Equal(1, birth.Citations.Count);
                Assert.Equal(3, ((IEvidence)existing).Score);
            }
        }

        /// <summary>
        /// Citations 1 to 3 are linked to facts of John and Mary, while 4 and 5 have no source.
        /// Traced per filter: All returns all five; MasterSource those without a master source (4,
        /// 5); Repository adds 3, whose source 2 has no repository; LinkedPerson those on no
        /// person's fact (4, 5).
        /// </summary>
        [Theory]
        [InlineData(SourceListFilterType.All, new[] { 1, 2, 3, 4, 5 })]
        [InlineData(SourceListFilterType.MasterSource, new[] { 4, 5 })]
        [InlineData(SourceListFilterType.Repository, new[] { 3, 4, 5 })]
        [InlineData(SourceListFilterType.LinkedPerson, new[] { 4, 5 })]
        public void UnlinkedCitationsPerFilter(SourceListFilterType filter, int[] expected)
        {
            using (var tree = new TestTree())
            {
                Assert.Equal(expected, tree.Ids(tree.Db.Citations.GetUnlinkedCitations(filter)));
            }
        }

        [Fact]
        public void ContainersListTheirCitations()
        {
            using (var tree = new TestTree())
            {
                // Master source 1 and repository 1, reached through source 1, both hold citations
                // 1 and 2.
                Assert.Equal(new[] { 1, 2 }, tree.Ids(tree.Db.MasterSources.Get(new SourceID(1)).Citations.GetAll()));
                Assert.Equal(new[] { 1, 2 }, tree.Ids(tree.Db.Repositories.Get(new RepositoryID(1)).Citations.GetAll()));
                // Mary: her birth and the marriage fact of her relationship cite 3.
                Assert.Equal(new[] { 3, 3 }, tree.Ids(tree.Person(2).Citations.GetAssociatedCitations()));
            }
        }
    }

    /// <summary>Sorted lists and their prefix search.</summary>
    [Collection("FtmDatabase")]
    public class SortedListTests
    {
        [Fact]
        public async Task CitationTextListFindsByPrefixFirstNextAndPrevious()
        {
            using (var tree = new TestTree())
            {
                // Sorted without regard to case the texts run Apple, apricot, Avocado, Banana,
                // which is ids 1, 2, 4, 3.
                var texts = new System.Collections.Generic.Dictionary<int, string> { { 1, "Apple" }, { 2, "apricot" }, { 3, "Banana" }, { 4, "Avocado" } };
                using (var list = await tree.Db.Citations.CreatePreparedCitationSortedList(texts))
                {
                    Assert.Equal(new[] { 1, 2, 4, 3 }, Enumerable.Range(0, list.Count).Select(i => (int)list[i]));
                    // Prefix matching ignores case, so "AP" finds Apple at index 0.
                    Assert.Equal(0, list.FindFirstIndex("AP"));
                    // FindNextIndex includes its start index: from 1, apricot matches at once;
                    // from 2, neither Avocado nor Banana starts with "ap", giving -1.
                    Assert.Equal(1, list.FindNextIndex("ap", 1));
                    Assert.Equal(-1, list.FindNextIndex("ap", 2));
                    // FindPrevIndex walks back from its start: from 3 it passes Banana and Avocado
                    // to reach apricot at 1; from 2 it never reaches Banana at 3, so "b" gives -1.
                    Assert.Equal(1, list.FindPrevIndex("ap", 3));
                    Assert.Equal(-1, list.FindPrevIndex("b", 2));
                    // IndexOf maps a citation id to its sorted position: id 3, Banana, sits last.
                    Assert.Equal(3, list.IndexOf(new SourceID(3)));
                }
            }
        }

        [Fact]
        public async Task PeopleAreSortedSurnameFirstAndFoundByEitherNameForm()
        {
            using (var tree = new TestTree())
            using (var people = await ((FtmPersonManager)tree.Db.People).GetSorted())
            {
                // Surname first, Jones, Mary sorts before Smith, John, and format R gives that
                // surname-first form.
                Assert.Equal("Jones, Mary", people[0].ToString("R"));
                // With true the search matches the surname-first form, so "smith" finds index 1;
                // with false it matches the given-first form John Smith, where "smith" is no
                // prefix.
                Assert.Equal(1, people.FindFirstIndexAmongName("smith", true));
                Assert.Equal(-1, people.FindFirstIndexAmongName("smith", false));
                // From 0 in the given-first form, Mary Jones fails and John Smith at 1 starts with
                // John.
                Assert.Equal(1, people.FindNextIndexAmongName("John", 0, false));
                // Backwards from 1 in the surname-first form, Smith, John fails and Jones, Mary at
                // 0 starts with jo.
                Assert.Equal(0, people.FindPrevIndexAmongName("jo", 1, true));
            }
        }

        [Fact]
        public async Task MasterSourcesAreSortedByTitle()
        {
            using (var tree = new TestTree())
            using (var sources = await tree.Db.MasterSources.GetSortedByTitle())
            {
                // Titles sort alphabetically; "u" matches Unused Source at 2 regardless of case,
                // and source id 1, Parish Register, sits at 1.
                Assert.Equal(new[] { "Family Bible", "Parish Register", "Unused Source" }, Enumerable.Range(0, sources.Count).Select(i => sources[i].Title));
                Assert.Equal(2, sources.FindFirstIndex("u"));
                Assert.Equal(1, sources.IndexOf(new SourceID(1)));
            }
        }
    }

    /// <summary>The citation texts.</summary>
    [Collection("FtmDatabase")]
    public class CitationFormatTests
    {
        /// <summary>
        /// Citation 1's full reference note is its source's author, title and publisher, then the
        /// page, ending with a period; each flag appends one more part, first the citation text,
        /// then its URL.
        /// </summary>
        [Theory]
        [InlineData(CitationInfo.None, "St. Mary, Parish Register, Diocese; p. 12.")]
        [InlineData(CitationInfo.FootnoteUseDetailText, "St. Mary, Parish Register, Diocese; p. 12; Baptism of John.")]
        [InlineData(CitationInfo.FootnoteUseDetailText | CitationInfo.FootnoteUseLink, "St. Mary, Parish Register, Diocese; p. 12; Baptism of John; http://x.org/1.")]
        public void FullReferenceNoteFollowsTheIncludeFlags(CitationInfo info, string expected)
        {
            using (var tree = new TestTree())
            {
                var citation = tree.Citation(1);
                citation.Info = info;
                Assert.Equal(expected, citation.ToString("FRN"));
                // ToString without a format gives the same text, so FRN acts as the default.
                Assert.Equal(expected, citation.ToString());
            }
        }

        [Fact]
        public void StoredFootnoteIsUsedAsPlainText()
        {
            using (var tree = new TestTree())
            {
                // Citation 5 has a stored RTF footnote; the output keeps only its text, dropping
                // the font table and the italic control words.
                Assert.Equal("Custom note.", tree.Citation(5).ToString("FRN"));
            }
        }

        [Theory]
        [InlineData(@"{\rtf1\ansi \u8220\'93Old\u8221\'94}", "\u201cOld\u201d")]
        [InlineData(@"{\rtf1\ansi\ansicpg1252 \'93Old\'94 \'96 copy}", "\u201cOld\u201d \u2013 copy")]
        public void RichFootnoteEscapesGiveEachCharacterOnce(string footnote, string expected)
        {
            using (var tree = new TestTree())
            {
                tree.Citation(4).Footnote = footnote;
                Assert.Equal(expected, tree.Citation(4).ToString("FRN"));
            }
        }

        [Fact]
        public void ShortFormIsTheCitationsOwnPartAndFormatInfoPicksTheFormat()
        {
            using (var tree = new TestTree())
            {
                // Default is cloned before DefaultFormat is changed, and the last assert checks
                // the shared instance still says FRN.
                var format = (CitationFormatInfo)CitationFormatInfo.Default.Clone();
                format.DefaultFormat = "SLE";
                // SLE gives only the citation's own page and text, with no source part and no
                // closing period.
                Assert.Equal("p. 12; Baptism of John", tree.Citation(1).ToString("SLE"));
                // Passing the format info applies its DefaultFormat, SLE, to citation 4.
                Assert.Equal("Loose letter; Dear Mary", tree.Citation(4).ToString(format));
                Assert.Equal("FRN", CitationFormatInfo.Default.DefaultFormat);
            }
        }

        [Fact]
        public void FactAndNameFormats()
        {
            using (var tree = new TestTree())
            {
                var john = tree.Person(1);
                // In "d, p" the d and p become the birth's date and place, and the ", " between
                // them is kept as written.
                Assert.Equal("12 Mar 1850, Boston", string.Format("{0:d, p}", john.Birth));
                Assert.Equal("Smith John", john.Name.ToString("LFM"));
                // Spouse and Marriage come from relationship 1, whose marriage fact has date 1875
                // and place Salem.
                Assert.Equal("Mary Jones", john.Spouse.ToString());
                Assert.Equal("1875, Salem", john.Marriage.ToString());
            }
        }
    }

    /// <summary>Loading and saving through source commands.</summary>
    [Collection("FtmDatabase")]
    public class TreeFileTests
    {
        [Fact]
        public void OutermostSourceCommandSavesAndAReloadShowsTheChange()
        {
            using (var tree = new TestTree())
            {
                string before = File.ReadAllText(tree.Path);
                // Commands nest here: only the outermost, disposed last, writes the file.
                using (SourceCommandCreator.Create<CommandLinkMultipleCitations>(2))
                {
                    using (var command = SourceCommandCreator.Create<CommandEditCitation>())
                    {
                        tree.Citation(4).Location = "p. 99";
                        command.UpdateCommand(4, tree.Citation(4).ToString());
                    }
                    // The inner edit command is already disposed, yet the file still matches its
                    // original text.
                    Assert.Equal(before, File.ReadAllText(tree.Path));
                    // Linking citation 4 to Mary's birth happens inside the outer command, so it
                    // is written together with the edit when that command is disposed.
                    tree.Fact(2, FactTypeID.Birth).Citations.Attach(tree.Citation(4));
                }

                // Reopen reads the file back, so these asserts check what was written: the edit,
                // the new link, and that untouched data (score, note, color group, template name)
                // survived the rewrite.
                tree.Reopen();
                Assert.Equal("p. 99", tree.Citation(4).Location);
                Assert.Single(tree.Db.Citations.GetReferences(tree.Citation(4)));
                Assert.Equal(3, ((IEvidence)tree.Fact(1, FactTypeID.Birth).Citations.Get(new SourceID(1))).Score);
                Assert.Equal(1, ((INoteContainer)tree.Citation(1)).Notes.Count);
                Assert.True(tree.Db.DynamicFilter.IsAnyColorGroup());
                Assert.Equal("Census Record", tree.Db.GetTemplateName(1));
            }
        }

        [Fact]
        public void SavesFromSeveralThreadsAtOnceAllSucceed()
        {
            using (var tree = new TestTree())
            {
                // Fifty concurrent saves must not throw or leave an unreadable file; the reopened
                // tree still shows citation 2's page.
                Parallel.For(0, 50, i => tree.Db.Save());
                Assert.Equal("p. 40", tree.Reopen().Citations.Get(new SourceID(2)).Location);
            }
        }

        [Fact]
        public void ReadOnlyTreeIsReportedAndNeverSaved()
        {
            // The readOnly attribute of the XML is set to true for this tree.
            using (var tree = new TestTree(readOnly: true))
            {
                string before = File.ReadAllText(tree.Path);
                Assert.True(tree.Db.IsReadOnly);
                // A change made under a command on a read-only tree leaves the file text exactly
                // as it was.
                using (SourceCommandCreator.Create<CommandEditCitation>())
                {
                    tree.Citation(4).Location = "changed";
                }
                Assert.Equal(before, File.ReadAllText(tree.Path));
            }
        }

        [Fact]
        public void MissingOrInvalidFileIsRefused()
        {
            string path = Path.GetTempFileName();
            // The single citation names source 9, which the tree does not contain, so opening
            // fails as invalid data; the .missing path names no file at all.
            File.WriteAllText(path, "<tree><citation id=\"1\" source=\"9\"/></tree>");
            Assert.Throws<FileNotFoundException>(() => FtmDatabase.Open(path + ".missing"));
            Assert.Throws<InvalidDataException>(() => FtmDatabase.Open(path));
            File.Delete(path);
        }
    }
}
