/*
 * Loads a family tree from its XML file into in-memory maps and lists, serves it to the managers,
 * and writes it back to the same file. Open checks the path, clears the ISource format cache and
 * parses the file in dependency order. Only a fully loaded tree becomes the static current tree.
 * Managers read and change the maps while holding SyncRoot. Nested BeginCommand/EndCommand pairs
 * are counted, and the outermost EndCommand calls Save, which takes an XML snapshot under the lock
 * and writes it through a temporary file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using FTM.Data.Model;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data
{
    /// <summary>
    /// A tree opened from a tree XML file into memory. <see cref="Open"/> makes it the current tree, which
    /// source commands save (to the same file, in the same format) when the outermost one is disposed.
    /// Everything is guarded by one lock, so it may be used from worker threads.
    /// </summary>
    public sealed class FtmDatabase : IDataService, IDynamicFilter
    {
        /// <summary>
        /// The last tree that Open loaded successfully; it is read with Volatile and cleared with
        /// Interlocked, so threads see a fully built tree or null.
        /// </summary>
        private static FtmDatabase _current;
        /// <summary>
        /// Guards the maps, the relationship list, the templates and the command depth; managers
        /// lock the same object through SyncRoot.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Serializes whole saves so two callers never write the same temporary file at once; it is
        /// kept apart from _lock so disk writes do not block readers.
        /// </summary>
        private readonly object _saveLock = new object();
        /// <summary>
        /// Template names by id, filled only by Load and written back unchanged by ToXml.
        /// </summary>
        private readonly Dictionary<int, string> _templates = new Dictionary<int, string>();
        /// <summary>
        /// Depth of nested source commands; changed only under _lock.
        /// </summary>
        private int _commandDepth;

        /// <summary>
        /// The maps and the list are filled by Load; the helper methods below that take no lock
        /// expect the caller to hold SyncRoot.
        /// </summary>
        internal Dictionary<SourceID, Citation> CitationMap { get; } = new Dictionary<SourceID, Citation>();
        internal Dictionary<SourceID, MasterSource> MasterSourceMap { get; } = new Dictionary<SourceID, MasterSource>();
        internal Dictionary<RepositoryID, Repository> RepositoryMap { get; } = new Dictionary<RepositoryID, Repository>();
        internal Dictionary<int, Person> PersonMap { get; } = new Dictionary<int, Person>();
        internal List<Relationship> Relationships { get; } = new List<Relationship>();

        /// <summary>
        /// The only caller is Open, so every instance starts empty and is filled by Load; each
        /// manager gets a back-reference to this tree.
        /// </summary>
        private FtmDatabase(string path)
        {
            Path = path;
            Citations = new GeneralCitationManager(this);
            MasterSources = new MasterSourceManager(this);
            Repositories = new RepositoryManager(this);
            People = new FtmPersonManager(this);
        }

        #region Opening, saving, closing

        /// <summary>The tree opened last (and not closed), or null.</summary>
        public static FtmDatabase Current => Volatile.Read(ref _current);
        /// <summary>Path of the tree file.</summary>
        public string Path { get; }
        /// <summary>
        /// Opens a tree file and makes it the current tree.
        /// Throws <see cref="FileNotFoundException"/> when it is missing, <see cref="InvalidDataException"/> when it is not a valid tree.
        /// </summary>
        public static FtmDatabase Open(string path)
        {
            // Fails before any state changes, so the previous current tree stays current.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FileNotFoundException($"Tree file not found: {path}", path);
            }

            // Keeping the full path means Save writes to the same file even if the working
            // directory changes later.
            var db = new FtmDatabase(System.IO.Path.GetFullPath(path));
            FormatInfo.RemoveFromCache<ISource>();
            try
            {
                db.Load(XDocument.Load(db.Path));
            }
            catch (Exception ex) when (!(ex is InvalidDataException) && !(ex is IOException) && !(ex is UnauthorizedAccessException))
            {
                throw new InvalidDataException($"Invalid tree file '{path}': {ex.Message}", ex);
            }

            // Reached only after Load succeeds, so a failed open never replaces the current tree.
            Volatile.Write(ref _current, db);
            return db;
        }

        /// <summary>Writes the tree back to its file (a read-only tree is never written).</summary>
        public void Save()
        {
            // IsReadOnly comes from the file's readOnly attribute.
            if (IsReadOnly) return;
            lock (_saveLock)
            {
                XDocument doc;
                // Only the snapshot is taken under _lock; the slow file write runs after the lock
                // is released.
                lock (_lock) doc = ToXml();
                // If writing the temporary file throws, the tree file itself is left untouched;
                // the copy then overwrites it.
                string temp = Path + ".saving";
                doc.Save(temp);
                File.Copy(temp, Path, true);
                File.Delete(temp);
            }
        }

        /// <summary>Stops being the current tree.</summary>
        public void Close()
        {
            // Clears the current tree only if it is still this one, so closing an older tree
            // leaves a newer one current.
            Interlocked.CompareExchange(ref _current, null, this);
            FormatInfo.RemoveFromCache<ISource>();
        }

        /// <summary>A source command starts.</summary>
        internal void BeginCommand() { lock (_lock) _commandDepth++; }
        /// <summary>A source command ends; the outermost one saves.</summary>
        internal void EndCommand()
        {
            bool outermost;
            // The > 0 guard keeps an unmatched EndCommand from driving the depth negative. With
            // depth 2, the first EndCommand leaves 1 and does not save; the second reaches 0 and
            // saves. Save runs outside _lock because it takes _lock itself.
            lock (_lock) outermost = _commandDepth > 0 && --_commandDepth == 0;
            if (outermost) Save();
        }

        #endregion

        #region IDataService

        /// <inheritdoc/>
        public GeneralCitationManager Citations { get; }
        /// <inheritdoc/>
        public MasterSourceManager MasterSources { get; }
        /// <inheritdoc/>
        public RepositoryManager Repositories { get; }
        /// <inheritdoc/>
        public PersonManager People { get; }
        /// <inheritdoc/>
        public bool IsReadOnly { get; private set; }
        /// <inheritdoc/>
        public IDynamicFilter DynamicFilter => this;
        /// <inheritdoc/>
        public Predicate<ICitation> FilterCitation_ByID(SourceID id) => c => c != null && c.ID == id;
        /// <inheritdoc/>
        public Predicate<ICitation> FilterCitation_ByMasterSource(SourceID masterSourceId) =>
            c => c?.Master != null && c.Master.ID == masterSourceId;
        /// <inheritdoc/>
        public string GetTemplateName(int templateId) { lock (_lock) return _templates.TryGetValue(templateId, out var n) ? n : null; }

        /// <summary>
        /// False for an empty tree or when no person has a colour.
        /// </summary>
        bool IDynamicFilter.IsAnyColorGroup() { lock (_lock) return PersonMap.Values.Any(p => p.Colors.Count > 0); }

        IEnumerable<Color> IDynamicFilter.GetColorsForPerson(int personId)
        {
            // Returns a copy, so callers can enumerate it after the lock is released; an unknown
            // id gives an empty list.
            lock (_lock) return PersonMap.TryGetValue(personId, out var p) ? p.Colors.ToList() : new List<Color>();
        }

        #endregion

        #region Helpers for the managers (call under the lock)

        internal object SyncRoot => _lock;

        /// <summary>
        /// Yields people's facts by ascending person id, then relationship facts in list order. It
        /// is lazy, so the caller must hold the lock while enumerating.
        /// </summary>
        internal IEnumerable<Fact> AllFacts() =>
            PersonMap.Values.OrderBy(p => p.ID).SelectMany(p => ((FactManager)p.Facts).Items)
                .Concat(Relationships.SelectMany(r => ((FactManager)r.Facts).Items));

        internal IEnumerable<CitationLink> AllLinks() => AllFacts().SelectMany(f => f.Links);

        /// <summary>
        /// Links with this id are stripped from every fact even when the citation is not in the
        /// map.
        /// </summary>
        internal void RemoveCitation(SourceID id)
        {
            if (CitationMap.TryGetValue(id, out var citation)) FormatInfo.RemoveFromCache(citation);
            CitationMap.Remove(id);
            foreach (var fact in AllFacts()) fact.Links.RemoveAll(l => l.ID == id);
        }

        internal IList<IRelationship> RelationshipsOf(Person person)
        {
            // Takes the lock itself and returns a new list of relationships in which the person is
            // either partner, in list order.
            lock (_lock) return Relationships.Where(r => r.Primary == person || r.Secondary == person).Cast<IRelationship>().ToList();
        }

        /// <summary>
        /// Unlike the two resolvers below, this one takes no lock, so the caller must hold
        /// SyncRoot.
        /// </summary>
        internal Citation ResolveCitation(SourceID id) =>
            CitationMap.TryGetValue(id, out var c) ? c : throw new ArgumentException($"Citation {id} is not in this tree.");

        internal MasterSource ResolveMasterSource(SourceID id)
        {
            lock (_lock) return MasterSourceMap.TryGetValue(id, out var m) ? m : throw new ArgumentException($"Master source {id} is not in this tree.");
        }

        internal Repository ResolveRepository(RepositoryID id)
        {
            lock (_lock) return RepositoryMap.TryGetValue(id, out var r) ? r : throw new ArgumentException($"Repository {id} is not in this tree.");
        }

        /// <summary>
        /// The next id is the highest existing id plus one: keys 3 and 7 give 8, and an empty map
        /// gives 1. Gaps are never reused.
        /// </summary>
        internal int NextCitationId() => CitationMap.Keys.Select(k => (int)k).DefaultIfEmpty(0).Max() + 1;
        internal int NextMasterSourceId() => MasterSourceMap.Keys.Select(k => (int)k).DefaultIfEmpty(0).Max() + 1;
        internal int NextRepositoryId() => RepositoryMap.Keys.Select(k => (int)k).DefaultIfEmpty(0).Max() + 1;

        #endregion

        #region Reading

        /// <summary>
        /// The sections are read in this order because each resolves references through Ref into
        /// maps filled earlier: sources need repositories, citations need sources, links need
        /// citations and relationships need people. A reference to an element read later fails.
        /// </summary>
        private void Load(XDocument doc)
        {
            var root = doc.Root;
            if (root == null || root.Name != "tree") throw new InvalidDataException("The root element must be <tree>.");
            // A missing attribute means writable.
            IsReadOnly = Bool(root, "readOnly");

            foreach (var e in root.Elements("template"))
            {
                // A duplicate template id makes Dictionary.Add throw ArgumentException, which Open
                // wraps as InvalidDataException.
                _templates.Add(Id(e), (string)e.Attribute("name"));
            }

            foreach (var e in root.Elements("repository"))
            {
                var r = new Repository(this, new RepositoryID(Id(e))) { Name = (string)e.Attribute("name"), Address = (string)e.Attribute("address") };
                Add(RepositoryMap, r.ID, r, e);
            }

            foreach (var e in root.Elements("source"))
            {
                var m = new MasterSource(this, new SourceID(Id(e)))
                {
                    Title = (string)e.Attribute("title"),
                    Author = (string)e.Attribute("author"),
                    Publisher = (string)e.Attribute("publisher"),
                    TemplateId = Int(e, "template")
                };
                int repository = Int(e, "repository");
                // A missing or 0 repository attribute means no repository.
                if (repository != 0) m.Repository = Ref(RepositoryMap, new RepositoryID(repository), e);
                Add(MasterSourceMap, m.ID, m, e);
            }

            foreach (var e in root.Elements("citation"))
            {
                var c = new Citation(this, new SourceID(Id(e)))
                {
                    Location = (string)e.Attribute("page"),
                    CitationText = (string)e.Attribute("text"),
                    Url = (string)e.Attribute("url"),
                    Footnote = (string)e.Attribute("footnote"),
                    Info = e.Attribute("flags") == null ? CitationInfo.None : (CitationInfo)Enum.Parse(typeof(CitationInfo), (string)e.Attribute("flags")),
                    PID = e.Attribute("pid") == null ? null : new PersistentID((string)e.Attribute("pid"))
                };
                int master = Int(e, "source");
                if (master != 0) c.Master = Ref(MasterSourceMap, new SourceID(master), e);
                foreach (var n in e.Elements("note"))
                {
                    c.Notes.Add(n.Value, n.Attribute("type") == null ? NoteType.Note : (NoteType)Enum.Parse(typeof(NoteType), (string)n.Attribute("type")));
                }
                foreach (var m in e.Elements("media"))
                {
                    c.Media.Add((string)m.Attribute("file"), (string)m.Attribute("caption"));
                }
                Add(CitationMap, c.ID, c, e);
            }

            // One set for the whole tree, so fact ids must be unique across people and
            // relationships alike.
            var factIds = new HashSet<int>();
            foreach (var e in root.Elements("person"))
            {
                // Parsing ignores case; a missing or unknown value leaves Sex.Unknown, the enum's
                // default.
                Enum.TryParse((string)e.Attribute("sex"), true, out Sex sex);
                var p = new Person(this, Id(e), new PersonName((string)e.Attribute("given"), (string)e.Attribute("surname")), sex);
                var colors = (string)e.Attribute("colors");
                if (!string.IsNullOrWhiteSpace(colors))
                {
                    // Comma-separated HTML colours, each trimmed, for example "#FF0000, #00FF00".
                    p.Colors.AddRange(colors.Split(',').Select(s => ColorTranslator.FromHtml(s.Trim())));
                }
                ReadFacts(e, p, (FactManager)p.Facts, factIds);
                Add(PersonMap, p.ID, p, e);
            }

            var relationshipIds = new HashSet<int>();
            foreach (var e in root.Elements("relationship"))
            {
                int primary = Int(e, "primary"), secondary = Int(e, "secondary");
                // A 0 or missing partner id gives a null partner; a nonzero id that names no
                // person fails.
                var r = new Relationship(this, Id(e),
                    primary == 0 ? null : Ref(PersonMap, primary, e),
                    secondary == 0 ? null : Ref(PersonMap, secondary, e));
                if (!relationshipIds.Add(r.ID)) throw new InvalidDataException($"Duplicate <relationship> id {r.ID}.");
                ReadFacts(e, r, (FactManager)r.Facts, factIds);
                Relationships.Add(r);
            }
        }

        private void ReadFacts(XElement holder, object owner, FactManager facts, HashSet<int> factIds)
        {
            foreach (var e in holder.Elements("fact"))
            {
                var fact = new Fact(this, Id(e), owner, (string)e.Attribute("type"), (string)e.Attribute("date"), (string)e.Attribute("place"));
                if (!factIds.Add(fact.ID)) throw new InvalidDataException($"Duplicate <fact> id {fact.ID}.");
                foreach (var l in e.Elements("link"))
                {
                    // A missing citation attribute reads as 0, which no stored citation has, so
                    // Ref rejects it.
                    var citation = Ref(CitationMap, new SourceID(Int(l, "citation")), l);
                    var evidence = new EvidenceData
                    {
                        Score = Int(l, "score"),
                        Calculated = Bool(l, "calculated"),
                        Original = Bool(l, "original"),
                        Primary = Bool(l, "primary"),
                        Direct = Bool(l, "direct"),
                        Clear = Bool(l, "clear"),
                        Justification = (string)l.Attribute("justification") ?? string.Empty
                    };
                    // A citation may be linked at most once to each fact.
                    if (fact.Links.Any(x => x.ID == citation.ID)) throw new InvalidDataException($"Citation {citation.ID} is linked twice to fact {fact.ID}.");
                    fact.Links.Add(new CitationLink(citation, fact, evidence));
                }
                facts.Items.Add(fact);
            }
        }

        private static int Id(XElement e)
        {
            int id = Int(e, "id");
            // A missing id reads as 0 and is rejected here.
            if (id <= 0) throw new InvalidDataException($"<{e.Name}> needs a positive id.");
            return id;
        }

        private static int Int(XElement e, string name)
        {
            var a = e.Attribute(name);
            // A missing or blank attribute gives 0. Otherwise the value is parsed with the
            // invariant culture, and surrounding spaces are allowed, so " 12 " gives 12.
            return a == null || a.Value.Trim().Length == 0 ? 0 : int.Parse(a.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static bool Bool(XElement e, string name)
        {
            var a = e.Attribute(name);
            // A missing attribute means false; bool.Parse ignores case.
            return a != null && bool.Parse(a.Value.Trim());
        }

        private static void Add<TKey, T>(Dictionary<TKey, T> map, TKey id, T item, XElement e)
        {
            // Checking first lets the error name the element instead of surfacing Dictionary's own
            // exception.
            if (map.ContainsKey(id)) throw new InvalidDataException($"Duplicate <{e.Name}> id {id}.");
            map.Add(id, item);
        }

        private static T Ref<TKey, T>(Dictionary<TKey, T> map, TKey id, XElement e) =>
            map.TryGetValue(id, out var item) ? item : throw new InvalidDataException($"<{e.Name}> refers to a missing item {id}.");

        #endregion

        #region Writing

        /// <summary>
        /// Sections are written in the order Load reads them, so every reference points backwards
        /// and the saved file loads again. readOnly is always false because read-only trees are
        /// never saved.
        /// </summary>
        private XDocument ToXml()
        {
            var root = new XElement("tree", new XAttribute("readOnly", "false"));
            root.Add(_templates.OrderBy(t => t.Key).Select(t => new XElement("template", Attr("id", t.Key), Attr("name", t.Value))));
            root.Add(RepositoryMap.Values.OrderBy(r => r.ID).Select(r => new XElement("repository",
                Attr("id", r.ID), Attr("name", r.Name), Attr("address", r.Address))));
            root.Add(MasterSourceMap.Values.OrderBy(m => m.ID).Select(m => new XElement("source",
                Attr("id", m.ID), Attr("title", m.Title), Attr("author", m.Author), Attr("publisher", m.Publisher),
                m.Repository == null ? null : Attr("repository", m.Repository.ID), Attr("template", m.TemplateId))));
            root.Add(CitationMap.Values.OrderBy(c => c.ID).Select(c => new XElement("citation",
                Attr("id", c.ID), c.Master == null ? null : Attr("source", c.Master.ID),
                Attr("page", c.Location), Attr("text", c.CitationText), Attr("url", c.Url), Attr("footnote", c.Footnote),
                c.Info == CitationInfo.None ? null : Attr("flags", c.Info),
                c.PID == null ? null : Attr("pid", c.PID),
                c.Notes.Select(n => new XElement("note", n.Type == NoteType.Note ? null : Attr("type", n.Type), n.Text ?? string.Empty)),
                c.Media.Select(m => new XElement("media", Attr("file", m.File), Attr("caption", m.Caption))))));
            root.Add(PersonMap.Values.OrderBy(p => p.ID).Select(p => new XElement("person",
                Attr("id", p.ID), Attr("given", p.Name.Given), Attr("surname", p.Name.Surname), Attr("sex", p.Sex),
                p.Colors.Count == 0 ? null : Attr("colors", string.Join(",", p.Colors.Select(c => $"#{c.R:X2}{c.G:X2}{c.B:X2}"))),
                FactsXml((FactManager)p.Facts))));
            root.Add(Relationships.Select(r => new XElement("relationship",
                Attr("id", r.ID), r.Primary == null ? null : Attr("primary", r.Primary.ID),
                r.Secondary == null ? null : Attr("secondary", r.Secondary.ID), FactsXml((FactManager)r.Facts))));
            return new XDocument(root);
        }

        /// <summary>
        /// A null date or place is omitted; every link writes all its evidence fields.
        /// </summary>
        private static IEnumerable<XElement> FactsXml(FactManager facts) => facts.Items.Select(f => new XElement("fact",
            Attr("id", f.ID), Attr("type", f.Type.Label),
            f.Date == null ? null : Attr("date", f.Date.Text), f.Place == null ? null : Attr("place", f.Place),
            f.Links.Select(l => new XElement("link", Attr("citation", l.ID), Attr("score", l.Score),
                Attr("calculated", l.Calculated), Attr("original", l.Original), Attr("primary", l.Primary),
                Attr("direct", l.Direct), Attr("clear", l.Clear), Attr("justification", l.Justification)))));

        /// <summary>
        /// Bools are written as lower-case true and false. Other values use the invariant culture,
        /// and null becomes an empty string. Enums are written by name, for example Sex.Male
        /// becomes "Male", which Load parses back.
        /// </summary>
        private static XAttribute Attr(string name, object value) =>
            new XAttribute(name, value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);

        #endregion
    }
}
