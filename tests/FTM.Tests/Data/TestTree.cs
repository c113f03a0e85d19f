/*
 * Builds a fresh copy of one small tree for each data test: the constructor fills the XML
 * template, writes it to a uniquely named temp file and opens it, the helpers look up citations,
 * people and preferred facts by number, and Dispose closes the database and deletes the file.
 * Reopen loads the file again so tests can check what was actually saved.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.Tests.Data
{
    /// <summary>The small tree the data tests share, written to a temp file and opened (it becomes the current tree).</summary>
    public sealed class TestTree : IDisposable
    {
        /// <summary>
        /// A composite format string: {0} takes the readOnly value, so every literal brace in
        /// citation 5's RTF footnote is doubled. Citations 4 and 5 have no source and no links,
        /// citation 3 is linked twice, and source 3 has no citations.
        /// </summary>
        public const string Xml = @"<tree readOnly=""{0}"">
  <template id=""1"" name=""Census Record""/>
  <repository id=""1"" name=""County Archive"" address=""Main St""/>
  <repository id=""2"" name=""Empty Library"" address=""""/>
  <source id=""1"" title=""Parish Register"" author=""St. Mary"" publisher=""Diocese"" repository=""1"" template=""1""/>
  <source id=""2"" title=""Family Bible"" author="""" publisher="""" template=""0""/>
  <source id=""3"" title=""Unused Source"" repository=""2""/>
  <citation id=""1"" source=""1"" page=""p. 12"" text=""Baptism of John"" url=""http://x.org/1"" footnote="""">
    <note>Checked the original</note><media file=""reg.jpg"" caption=""Register page""/>
  </citation>
  <citation id=""2"" source=""1"" page=""p. 40"" text=""Burial""/>
  <citation id=""3"" source=""2"" page=""Front leaf""/>
  <citation id=""4"" page=""Loose letter"" text=""Dear Mary""/>
  <citation id=""5"" footnote=""{{\rtf1\ansi{{\fonttbl{{\f0 Arial;}}}}\f0 Custom \i note\i0 .\par}}""/>
  <person id=""1"" given=""John"" surname=""Smith"" sex=""Male"">
    <fact id=""10"" type=""Name""/>
    <fact id=""11"" type=""Birth"" date=""12 Mar 1850"" place=""Boston"">
      <link citation=""1"" score=""3"" calculated=""true"" original=""true"" primary=""true"" direct=""true"" clear=""true"" justification=""signed""/>
    </fact>
    <fact id=""12"" type=""Death"" date=""1900""><link citation=""2""/></fact>
  </person>
  <person id=""2"" given=""Mary"" surname=""Jones"" sex=""Female"" colors=""#FF0000"">
    <fact id=""20"" type=""Name""/>
    <fact id=""21"" type=""Birth"" date=""1852""><link citation=""3""/></fact>
  </person>
  <relationship id=""1"" primary=""1"" secondary=""2""><fact id=""30"" type=""Marriage"" date=""1875"" place=""Salem""><link citation=""3""/></fact></relationship>
</tree>";

        public TestTree(bool readOnly = false)
        {
            // A new GUID per instance keeps tests from sharing or overwriting each other's files.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ftm-test-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(Path, string.Format(Xml, readOnly ? "true" : "false"));
            Db = FtmDatabase.Open(Path);
        }

        public string Path { get; }
        public FtmDatabase Db { get; private set; }

        /// <summary>Opens the file again (what was saved).</summary>
        public FtmDatabase Reopen() => Db = FtmDatabase.Open(Path);

        public ICitation Citation(int id) => Db.Citations.Get(new SourceID(id));
        public IPerson Person(int id) => Db.People.Get(id);
        public IFact Fact(int personId, FactTypeID type) => Person(personId).Facts.GetPreferred(type);
        /// <summary>
        /// Ids are sorted ascending with duplicates kept, so asserts do not depend on list order
        /// but still count repeated links.
        /// </summary>
        public int[] Ids(System.Collections.Generic.IEnumerable<ICitation> citations) => citations.Select(c => (int)c.ID).OrderBy(i => i).ToArray();

        public void Dispose()
        {
            Db.Close();
            File.Delete(Path);
        }
    }
}
