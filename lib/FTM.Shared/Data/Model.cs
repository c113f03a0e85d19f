/*
 * Holds the in-memory objects of a family tree: repositories, master sources, citations, links
 * from citations to facts, notes and media, names, fact types, facts, people and relationships.
 * Repositories, master sources, facts, people and relationships each build a citation manager over
 * themselves, so citation queries go through the tree's maps under its SyncRoot lock. Citation and
 * master source text setters clear cached formatted text through FormatInfo, so the next ToString
 * recomposes it. Sources and citations compare by ID alone. NoteCollection and MediaCollection
 * lock on their own, but Fact.Links and FactManager.Items are plain lists that callers must guard
 * with the tree's lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data.Model
{
    #region Sources

    /// <summary>A repository of the tree.</summary>
    internal sealed class Repository : IRepository
    {
        /// <summary>
        /// The manager is given this instance and selects citations whose master's repository
        /// equals it, which works through the ID-based Equals below.
        /// </summary>
        public Repository(FtmDatabase db, RepositoryID id) { ID = id; Citations = new RepositoryCitationManager(db, this); }

        public RepositoryID ID { get; }
        public string Name { get; set; }
        public string Address { get; set; }
        public ICitationManager Citations { get; }

        /// <summary>
        /// Any IRepository with the same ID counts as equal, which is how RepositoryManager.Delete
        /// finds the master sources to clear; hashing the ID keeps GetHashCode consistent with
        /// Equals.
        /// </summary>
        public override bool Equals(object obj) => obj is IRepository other && other.ID == ID;
        public override int GetHashCode() => (int)ID;
        public override string ToString() => Name ?? string.Empty;
    }

    /// <summary>A master source of the tree.</summary>
    internal sealed class MasterSource : IMasterSource, ITemplatized
    {
        private readonly FtmDatabase _db;
        private string _title, _author, _publisher;
        private Repository _repository;

        public MasterSource(FtmDatabase db, SourceID id) { _db = db; ID = id; Citations = new MasterSourceCitationManager(db, this); }

        public SourceID ID { get; }
        /// <summary>
        /// These setters call Changed on every assignment, even when the value is unchanged, so
        /// cached formatted text is dropped each time.
        /// </summary>
        public string Title { get => _title; set { _title = value; Changed(); } }
        public string Author { get => _author; set { _author = value; Changed(); } }
        public string Publisher { get => _publisher; set { _publisher = value; Changed(); } }
        /// <summary>
        /// Unlike the text fields, a template change does not clear the format cache.
        /// </summary>
        public int TemplateId { get; set; }
        public ICitationManager Citations { get; }

        public IRepository Repository
        {
            get => _repository;
            // Null clears the link; otherwise the stored value is what the tree resolves for
            // value.ID, not value itself, so the field always holds the tree's concrete Repository
            // type.
            set => _repository = value == null ? null : _db.ResolveRepository(value.ID);
        }

        /// <summary>Composed reference notes show the master source: forget them.</summary>
        private static void Changed() => FormatInfo.RemoveFromCache<ISource>();

        /// <summary>
        /// ID-only equality is what lets MasterSourceCitationManager and MasterSourceManager.Delete
        /// match citations with Equals(c.Master, master).
        /// </summary>
        public override bool Equals(object obj) => obj is IMasterSource other && other.ID == ID;
        public override int GetHashCode() => (int)ID;
        public override string ToString() => Title ?? string.Empty;
    }

    /// <summary>A citation of the tree.</summary>
    internal sealed class Citation : ICitation, INoteContainer, IMediaContainer
    {
        private readonly FtmDatabase _db;
        private MasterSource _master;
        private string _location, _text, _url, _footnote;
        private CitationInfo _info;

        public Citation(FtmDatabase db, SourceID id)
        {
            _db = db;
            ID = id;
            Notes = new NoteCollection(db);
            Media = new MediaCollection(db);
        }

        public SourceID ID { get; }
        /// <summary>
        /// Like MasterSource.Repository, the setter stores the tree's object for the ID rather than
        /// the one passed. Every setter here then calls Changed, which clears only this citation's
        /// cached strings.
        /// </summary>
        public IMasterSource Master { get => _master; set { _master = value == null ? null : _db.ResolveMasterSource(value.ID); Changed(); } }
        public string Location { get => _location; set { _location = value; Changed(); } }
        public string CitationText { get => _text; set { _text = value; Changed(); } }
        public string Url { get => _url; set { _url = value; Changed(); } }
        public string Footnote { get => _footnote; set { _footnote = value; Changed(); } }
        public CitationInfo Info { get => _info; set { _info = value; Changed(); } }
        /// <summary>
        /// PID is not part of the formatted text, so setting it leaves the cache alone.
        /// </summary>
        public PersistentID PID { get; set; }
        public INoteCollection Notes { get; }
        public IMediaCollection Media { get; }

        private void Changed() => FormatInfo.RemoveFromCache(this);

        public string ToString(string format)
        {
            // Null and empty fall back to "FRN", the same format the parameterless ToString uses,
            // so all three calls reach the cache with one key.
            format = string.IsNullOrEmpty(format) ? "FRN" : format;
            // The composing lambda runs only when FormatInfo holds nothing for this citation and
            // format; the setters' Changed calls make sure edits are picked up.
            return FormatInfo.GetCached(this, format, () => CitationFormatInfo.Default.Format(this, format));
        }

        /// <summary>
        /// A null provider, or one without a CitationFormatInfo, falls back to the default; the
        /// chosen DefaultFormat then goes through the cached ToString(string).
        /// </summary>
        public string ToString(IFormatProvider provider) =>
            ToString((provider?.GetFormat(typeof(CitationFormatInfo)) as CitationFormatInfo ?? CitationFormatInfo.Default).DefaultFormat);

        public override string ToString() => ToString("FRN");
        /// <summary>
        /// Comparing by ID against any ICitation makes a CitationLink equal to its Citation, and
        /// both hash alike.
        /// </summary>
        public override bool Equals(object obj) => obj is ICitation other && other.ID == ID;
        public override int GetHashCode() => (int)ID;
    }

    /// <summary>A citation attached to a fact: owned by the fact, rated, reading and writing through to the citation.</summary>
    internal sealed class CitationLink : ICitation, IEvidence, IOwned, INoteContainer, IMediaContainer
    {
        private int _score;

        /// <summary>
        /// FactCitationManager.Attach passes null evidence, which becomes a fresh EvidenceData.
        /// Score is assigned through its setter, so a stored score outside 0 to 4 throws here.
        /// </summary>
        public CitationLink(Citation citation, Fact fact, EvidenceData evidence)
        {
            Target = citation;
            Fact = fact;
            evidence = evidence ?? new EvidenceData();
            Score = evidence.Score;
            Calculated = evidence.Calculated;
            Original = evidence.Original;
            Primary = evidence.Primary;
            Direct = evidence.Direct;
            Clear = evidence.Clear;
            Justification = evidence.Justification;
        }

        public Citation Target { get; }
        public Fact Fact { get; }
        public object Owner => Fact;

        public int Score
        {
            get => _score;
            // Accepts 0 through 4 inclusive. For example, 4 is kept, while 5 or -1 throws
            // ArgumentOutOfRangeException.
            set => _score = value >= 0 && value <= 4 ? value : throw new ArgumentOutOfRangeException(nameof(Score), value, "A score is 0 to 4.");
        }

        public bool Calculated { get; set; }
        public bool Original { get; set; }
        public bool Primary { get; set; }
        public bool Direct { get; set; }
        public bool Clear { get; set; }
        public string Justification { get; set; }

        /// <summary>
        /// Everything below reads and writes the shared Citation, so an edit through one link shows
        /// on every other link to it, and the Citation's setters clear its cache. PID is read-only
        /// here, though it is settable on Citation.
        /// </summary>
        public SourceID ID => Target.ID;
        public IMasterSource Master { get => Target.Master; set => Target.Master = value; }
        public string Location { get => Target.Location; set => Target.Location = value; }
        public string CitationText { get => Target.CitationText; set => Target.CitationText = value; }
        public string Url { get => Target.Url; set => Target.Url = value; }
        public string Footnote { get => Target.Footnote; set => Target.Footnote = value; }
        public CitationInfo Info { get => Target.Info; set => Target.Info = value; }
        public PersistentID PID => Target.PID;
        public INoteCollection Notes => Target.Notes;
        public IMediaCollection Media => Target.Media;

        /// <summary>
        /// The text comes only from the citation; the link's evidence ratings never appear in it.
        /// </summary>
        public string ToString(string format) => Target.ToString(format);
        public string ToString(IFormatProvider provider) => Target.ToString(provider);
        public override string ToString() => Target.ToString();
        /// <summary>
        /// Two links to the same citation on different facts are equal. FactCitationManager.Attach
        /// relies on ID matching to keep one link per citation on a fact.
        /// </summary>
        public override bool Equals(object obj) => obj is ICitation other && other.ID == ID;
        public override int GetHashCode() => (int)ID;
    }

    #endregion

    #region Notes and media

    internal sealed class Note : INote
    {
        public string Text { get; set; }
        public NoteType Type { get; set; }
        /// <summary>
        /// Text is run through RtfText.ToPlain before display.
        /// </summary>
        public override string ToString() => RtfText.ToPlain(Text);
    }

    internal sealed class MediaItem : IMedia
    {
        public string File { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Falls back to the file when Caption is null or empty.
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Caption) ? File : Caption;
    }

    /// <summary>A list guarded by the tree's lock.</summary>
    internal abstract class LockedList<T> : IEnumerable<T>
    {
        private readonly FtmDatabase _db;
        private readonly List<T> _items = new List<T>();

        protected LockedList(FtmDatabase db) { _db = db; }

        public int Count { get { lock (_db.SyncRoot) return _items.Count; } }
        /// <summary>
        /// Each member takes the lock on its own, so reading by index and then removing are two
        /// separate locked steps.
        /// </summary>
        public T this[int index] { get { lock (_db.SyncRoot) return _items[index]; } }
        public bool Remove(T item) { lock (_db.SyncRoot) return _items.Remove(item); }
        protected T AddItem(T item) { lock (_db.SyncRoot) _items.Add(item); return item; }
        /// <summary>
        /// The enumerator walks a copy made under the lock, so callers can iterate without holding
        /// it. Items added after GetEnumerator are not seen.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { lock (_db.SyncRoot) return _items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class NoteCollection : LockedList<INote>, INoteCollection
    {
        public NoteCollection(FtmDatabase db) : base(db) { }
        public INote Add(string text, NoteType type = NoteType.Note) => AddItem(new Note { Text = text, Type = type });
    }

    internal sealed class MediaCollection : LockedList<IMedia>, IMediaCollection
    {
        public MediaCollection(FtmDatabase db) : base(db) { }
        /// <summary>A citation shows only its own media.</summary>
        public int CountAll => Count;
        public IMedia Add(string file, string caption) => AddItem(new MediaItem { File = file, Caption = caption });
    }

    #endregion

    #region People and facts

    internal sealed class PersonName : IName
    {
        /// <summary>
        /// Nulls become empty strings, so the format cases can test Length safely.
        /// </summary>
        public PersonName(string given, string surname) { Given = given ?? string.Empty; Surname = surname ?? string.Empty; }

        public string Given { get; }
        public string Surname { get; }

        public string ToString(string format)
        {
            switch (format)
            {
                case null: case "": case "G":
                    return $"{Given} {Surname}".Trim();
                case "R":
                    // With both parts present, Given "Ann" and Surname "Lee" give "Lee, Ann". With
                    // one part empty they are joined without a separator, so only "Lee" gives
                    // "Lee", and both empty gives "".
                    return Given.Length == 0 || Surname.Length == 0 ? $"{Surname}{Given}" : $"{Surname}, {Given}";
                case "LFM":
                    // Surname first with a space, trimmed. PersonSortedList sorts by this unless
                    // the order is Name.
                    return $"{Surname} {Given}".Trim();
                default:
                    // Any other format, such as "X", throws.
                    throw new FormatException("Unknown name format: " + format);
            }
        }

        public override string ToString() => ToString(null);
    }

    internal sealed class FactType : IFactType
    {
        public FactType(string name)
        {
            // "Marriage" and "Divorce" map to the relationship start and end in any case. Other
            // names parse as the enum ignoring case. Numeric strings are refused even when
            // Enum.TryParse would accept them. "Custom", unknown names and null all end as Custom.
            if (string.Equals(name, "Marriage", StringComparison.OrdinalIgnoreCase)) ID = FactTypeID.RelationshipStart;
            else if (string.Equals(name, "Divorce", StringComparison.OrdinalIgnoreCase)) ID = FactTypeID.RelationshipEnd;
            else if (Enum.TryParse(name, true, out FactTypeID id) && id != FactTypeID.Custom && !int.TryParse(name, out _)) ID = id;
            else ID = FactTypeID.Custom;

            // For example, "birth" parses to Birth and is labelled "Birth", while an unknown name
            // keeps its own text, and null gives "".
            Label = ID == FactTypeID.RelationshipStart ? "Marriage"
                : ID == FactTypeID.RelationshipEnd ? "Divorce"
                : ID == FactTypeID.Custom ? name ?? string.Empty
                : ID.ToString();
        }

        public FactTypeID ID { get; }
        public string Label { get; }
        public string ToString(IFormatProvider provider) => Label;
        public override string ToString() => Label;
    }

    internal sealed class Fact : IFact
    {
        public Fact(FtmDatabase db, int id, object owner, string type, string date, string place)
        {
            ID = id;
            Owner = owner;
            Type = new FactType(type);
            // A blank date becomes null, so both ToString forms skip it.
            Date = string.IsNullOrWhiteSpace(date) ? null : new FactDate(date);
            Place = place;
            Citations = new FactCitationManager(db, this);
        }

        public int ID { get; }
        public object Owner { get; }
        public IFactType Type { get; }
        public FactDate Date { get; }
        public string Place { get; }
        public ICitationManager Citations { get; }
        /// <summary>Links to citations (guarded by the tree's lock).</summary>
        public List<CitationLink> Links { get; } = new List<CitationLink>();

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format) || format == "G")
            {
                return ToString();
            }
            var sb = new System.Text.StringBuilder();
            // Each character is a token: 'd' gives the date, 'p' the place, and anything else is
            // copied. For example, "d (p)" gives "date (place)", and a missing date adds nothing.
            foreach (char c in format)
            {
                sb.Append(c == 'd' ? Date?.ToString() : c == 'p' ? Place : c.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins only the non-blank parts with ", ", so a fact with just a place prints the place
        /// alone, and an empty fact prints "".
        /// </summary>
        public override string ToString() => string.Join(", ", new[] { Date?.ToString(), Place }.Where(s => !string.IsNullOrWhiteSpace(s)));
    }

    internal sealed class FactManager : IFactManager
    {
        private readonly FtmDatabase _db;
        public FactManager(FtmDatabase db) { _db = db; }
        /// <summary>The facts (guarded by the tree's lock).</summary>
        public List<Fact> Items { get; } = new List<Fact>();

        public int Count { get { lock (_db.SyncRoot) return Items.Count; } }
        public IList<IFact> GetAll() { lock (_db.SyncRoot) return Items.Cast<IFact>().ToList(); }
        /// <summary>
        /// Preferred means the first fact of that type in list order, or null.
        /// HolderCitationManager.Attach throws when that is null.
        /// </summary>
        public IFact GetPreferred(FactTypeID type) { lock (_db.SyncRoot) return Items.FirstOrDefault(f => f.Type.ID == type); }
    }

    internal sealed class Person : IPerson
    {
        private readonly FtmDatabase _db;

        public Person(FtmDatabase db, int id, PersonName name, Sex sex)
        {
            _db = db;
            ID = id;
            Name = name;
            Sex = sex;
            Facts = new FactManager(db);
            // The holder manager is given this person, and its Associated also includes the facts
            // of every relationship from GetRelationships(false).
            Citations = new HolderCitationManager(db, this);
        }

        public int ID { get; }
        public IName Name { get; }
        public Sex Sex { get; }
        public IFactManager Facts { get; }
        public ICitationManager Citations { get; }
        public List<Color> Colors { get; } = new List<Color>();

        public IFact Birth => Facts.GetPreferred(FactTypeID.Birth);
        public IFact Death => Facts.GetPreferred(FactTypeID.Death);
        /// <summary>
        /// The start fact of the first relationship, or null when there is no relationship or no
        /// such fact.
        /// </summary>
        public IFact Marriage => GetRelationships(true).FirstOrDefault()?.Facts.GetPreferred(FactTypeID.RelationshipStart);

        public IPerson Spouse
        {
            get
            {
                var r = GetRelationships(true).FirstOrDefault();
                // Picks the other side by reference identity, so this must be the same object the
                // relationship holds.
                return r == null ? null : ReferenceEquals(r.Primary, this) ? r.Secondary : r.Primary;
            }
        }

        public IList<IRelationship> GetRelationships(bool preferredOnly)
        {
            var all = _db.RelationshipsOf(this);
            // The preferred relationship is the first one the tree returns; with preferredOnly
            // false the tree's list is returned as it is.
            return preferredOnly ? all.Take(1).ToList() : all;
        }

        public string ToString(string format) => Name.ToString(format);
        public override string ToString() => Name.ToString();
    }

    internal sealed class Relationship : IRelationship
    {
        public Relationship(FtmDatabase db, int id, Person primary, Person secondary)
        {
            ID = id;
            Primary = primary;
            Secondary = secondary;
            Facts = new FactManager(db);
            Citations = new HolderCitationManager(db, this);
        }

        public int ID { get; }
        public IPerson Primary { get; }
        public IPerson Secondary { get; }
        public IFactManager Facts { get; }
        public ICitationManager Citations { get; }

        /// <summary>
        /// Joins both people's display names, so each uses PersonName's "G" form.
        /// </summary>
        public override string ToString() => $"{Primary} & {Secondary}";
    }

    #endregion
}
