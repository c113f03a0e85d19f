using System;
using System.Collections.Generic;
using System.Drawing;
using FTM.Data;

namespace TaldaTor.Shared.Interfaces
{
    #region Ids

    /// <summary>Id of a citation or a master source (ids are positive; 0 is <see cref="None"/>).</summary>
    [Serializable]
    public readonly struct SourceID : IEquatable<SourceID>, IComparable<SourceID>
    {
        private readonly int _value;
        /// <summary>Creates an id from its number.</summary>
        public SourceID(int value) { _value = value; }
        /// <summary>The id of nothing.</summary>
        public static SourceID None => default;
        /// <summary>True for a real (positive) id.</summary>
        public bool IsValid => _value > 0;
        /// <summary>The id's number.</summary>
        public static explicit operator int(SourceID id) => id._value;
        /// <summary>An id from its number.</summary>
        public static explicit operator SourceID(int value) => new SourceID(value);
        /// <summary>Equal ids.</summary>
        public static bool operator ==(SourceID a, SourceID b) => a._value == b._value;
        /// <summary>Different ids.</summary>
        public static bool operator !=(SourceID a, SourceID b) => a._value != b._value;
        /// <inheritdoc/>
        public bool Equals(SourceID other) => _value == other._value;
        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is SourceID other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => _value;
        /// <inheritdoc/>
        public int CompareTo(SourceID other) => _value.CompareTo(other._value);
        /// <inheritdoc/>
        public override string ToString() => _value.ToString();
    }

    /// <summary>Id of a repository (ids are positive; 0 is <see cref="None"/>).</summary>
    [Serializable]
    public readonly struct RepositoryID : IEquatable<RepositoryID>, IComparable<RepositoryID>
    {
        private readonly int _value;
        /// <summary>Creates an id from its number.</summary>
        public RepositoryID(int value) { _value = value; }
        /// <summary>The id of nothing.</summary>
        public static RepositoryID None => default;
        /// <summary>True for a real (positive) id.</summary>
        public bool IsValid => _value > 0;
        /// <summary>The id's number.</summary>
        public static explicit operator int(RepositoryID id) => id._value;
        /// <summary>An id from its number.</summary>
        public static explicit operator RepositoryID(int value) => new RepositoryID(value);
        /// <summary>Equal ids.</summary>
        public static bool operator ==(RepositoryID a, RepositoryID b) => a._value == b._value;
        /// <summary>Different ids.</summary>
        public static bool operator !=(RepositoryID a, RepositoryID b) => a._value != b._value;
        /// <inheritdoc/>
        public bool Equals(RepositoryID other) => _value == other._value;
        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is RepositoryID other && Equals(other);
        /// <inheritdoc/>
        public override int GetHashCode() => _value;
        /// <inheritdoc/>
        public int CompareTo(RepositoryID other) => _value.CompareTo(other._value);
        /// <inheritdoc/>
        public override string ToString() => _value.ToString();
    }

    /// <summary>Persistent id of a citation in an online tree (the optional <c>pid</c> attribute).</summary>
    public sealed class PersistentID
    {
        /// <summary>Creates the id from its text.</summary>
        public PersistentID(string value) { Value = value ?? string.Empty; }
        /// <summary>The id's text.</summary>
        public string Value { get; }
        /// <summary>True when the id has text.</summary>
        public bool IsValid => Value.Trim().Length > 0;
        /// <inheritdoc/>
        public override string ToString() => Value;
    }

    #endregion

    #region Enumerations

    /// <summary>Sex of a person.</summary>
    public enum Sex { Unknown, Male, Female }

    /// <summary>Kinds of facts.</summary>
    /// <remarks>RelationshipStart is a marriage, RelationshipEnd a divorce; Custom is any other type (labelled as written).</remarks>
    public enum FactTypeID
    {
        NoInformation, Name, Birth, Christening, Baptism, Death, Burial, Residence, Occupation, Census,
        RelationshipStart, RelationshipEnd, Custom
    }

    /// <summary>What a citation's composed reference note includes.</summary>
    [Flags]
    public enum CitationInfo
    {
        /// <summary>Nothing extra.</summary>
        None = 0,
        /// <summary>Include the citation text.</summary>
        FootnoteUseDetailText = 1,
        /// <summary>Include the web link.</summary>
        FootnoteUseLink = 2
    }

    /// <summary>Kinds of notes.</summary>
    public enum NoteType { Note, Research }

    #endregion

    #region Markers and small interfaces

    /// <summary>A citation or a master source.</summary>
    public interface ISource { }
    /// <summary>A place (marker).</summary>
    public interface IPlace { }
    /// <summary>Something owned by another object.</summary>
    public interface IOwned
    {
        /// <summary>The owner (a fact's person or relationship; a link's fact).</summary>
        object Owner { get; }
    }

    /// <summary>Something made from a source template.</summary>
    public interface ITemplatized
    {
        /// <summary>Template id (0: none).</summary>
        int TemplateId { get; }
    }

    /// <summary>Evidence rating carried by a citation link.</summary>
    public interface IEvidence
    {
        /// <summary>Score 0–4.</summary>
        int Score { get; set; }
        /// <summary>Score calculated from the flags.</summary>
        bool Calculated { get; set; }
        /// <summary>Original (not derivative) source.</summary>
        bool Original { get; set; }
        /// <summary>Primary information.</summary>
        bool Primary { get; set; }
        /// <summary>Direct evidence.</summary>
        bool Direct { get; set; }
        /// <summary>Clear (legible) evidence.</summary>
        bool Clear { get; set; }
        /// <summary>Why the rating was given.</summary>
        string Justification { get; set; }
    }

    /// <summary>A note.</summary>
    public interface INote
    {
        /// <summary>Text (plain or RTF).</summary>
        string Text { get; set; }
        /// <summary>Kind of note.</summary>
        NoteType Type { get; set; }
    }

    /// <summary>A media item.</summary>
    public interface IMedia
    {
        /// <summary>File path.</summary>
        string File { get; set; }
        /// <summary>Caption.</summary>
        string Caption { get; set; }
    }

    /// <summary>The notes of an object.</summary>
    public interface INoteCollection : IEnumerable<INote>
    {
        /// <summary>Number of notes.</summary>
        int Count { get; }
        /// <summary>The note at an index.</summary>
        INote this[int index] { get; }
        /// <summary>Adds a note.</summary>
        INote Add(string text, NoteType type = NoteType.Note);
        /// <summary>Removes a note; false when it was not there.</summary>
        bool Remove(INote note);
    }

    /// <summary>The media of an object.</summary>
    public interface IMediaCollection : IEnumerable<IMedia>
    {
        /// <summary>Number of the object's own media.</summary>
        int Count { get; }
        /// <summary>Number of all media shown for the object.</summary>
        int CountAll { get; }
        /// <summary>The media item at an index.</summary>
        IMedia this[int index] { get; }
        /// <summary>Adds a media item.</summary>
        IMedia Add(string file, string caption);
        /// <summary>Removes a media item; false when it was not there.</summary>
        bool Remove(IMedia media);
    }

    /// <summary>Has notes.</summary>
    public interface INoteContainer
    {
        /// <summary>The notes.</summary>
        INoteCollection Notes { get; }
    }

    /// <summary>Has media.</summary>
    public interface IMediaContainer
    {
        /// <summary>The media.</summary>
        IMediaCollection Media { get; }
    }

    #endregion

    #region Citations and sources

    /// <summary>Citations of a container (the tree, a master source, a repository, a person, a relationship or a fact).</summary>
    public interface ICitationManager
    {
        /// <summary>Number of citations (for a fact: of links).</summary>
        int Count { get; }
        /// <summary>The container's own citations (for a fact: its links).</summary>
        IList<ICitation> GetAll();
        /// <summary>The citations of the container and of what it holds (a person's: those linked to its facts).</summary>
        IEnumerable<ICitation> GetAssociatedCitations();
        /// <summary>The citation (or link) with this id, or null.</summary>
        ICitation Get(SourceID id);
        /// <summary>Attaches a citation (to a fact: makes and returns a link).</summary>
        ICitation Attach(ICitation citation);
        /// <summary>Detaches a citation; false when it was not attached.</summary>
        bool Detach(ICitation citation);
    }

    /// <summary>Has citations.</summary>
    public interface ICitationContainer
    {
        /// <summary>The citations.</summary>
        ICitationManager Citations { get; }
    }

    /// <summary>A repository holding master sources.</summary>
    public interface IRepository : ICitationContainer
    {
        /// <summary>Id.</summary>
        RepositoryID ID { get; }
        /// <summary>Name.</summary>
        string Name { get; set; }
        /// <summary>Address.</summary>
        string Address { get; set; }
    }

    /// <summary>A master source (title, author, publisher) holding citations; ToString() is its title.</summary>
    public interface IMasterSource : ISource, ICitationContainer
    {
        /// <summary>Id.</summary>
        SourceID ID { get; }
        /// <summary>Title.</summary>
        string Title { get; set; }
        /// <summary>Author.</summary>
        string Author { get; set; }
        /// <summary>Publisher.</summary>
        string Publisher { get; set; }
        /// <summary>Repository, or null.</summary>
        IRepository Repository { get; set; }
    }

    /// <summary>A citation (or a link to one: same id, same fields).</summary>
    public interface ICitation : ISource, INoteContainer, IMediaContainer
    {
        /// <summary>Id.</summary>
        SourceID ID { get; }
        /// <summary>Master source, or null.</summary>
        IMasterSource Master { get; set; }
        /// <summary>Page / detail.</summary>
        string Location { get; set; }
        /// <summary>Citation text.</summary>
        string CitationText { get; set; }
        /// <summary>Web link.</summary>
        string Url { get; set; }
        /// <summary>Stored reference note (RTF or plain), or null/empty to compose it.</summary>
        string Footnote { get; set; }
        /// <summary>What the composed reference note includes.</summary>
        CitationInfo Info { get; set; }
        /// <summary>Persistent online id, or null.</summary>
        PersistentID PID { get; }
        /// <summary>Formats: "FRN" full reference note, "SLE" the citation's own part.</summary>
        string ToString(string format);
        /// <summary>Formats with a <see cref="TaldaTor.Shared.Data.CitationFormatInfo"/> (its DefaultFormat).</summary>
        string ToString(IFormatProvider provider);
    }

    #endregion

    #region People and facts

    /// <summary>A person's name.</summary>
    public interface IName
    {
        /// <summary>Given names.</summary>
        string Given { get; }
        /// <summary>Surname.</summary>
        string Surname { get; }
        /// <summary>Formats: null/"G" "Given Surname"; "R" "Surname, Given"; "LFM" "Surname First Middle".</summary>
        string ToString(string format);
    }

    /// <summary>Kind of a fact.</summary>
    public interface IFactType
    {
        /// <summary>Kind.</summary>
        FactTypeID ID { get; }
        /// <summary>Label shown.</summary>
        string Label { get; }
        /// <summary>Label (with a <see cref="FactTypeFormatInfo"/>).</summary>
        string ToString(IFormatProvider provider);
    }

    /// <summary>Facts of a person or relationship.</summary>
    public interface IFactManager
    {
        /// <summary>Number of facts.</summary>
        int Count { get; }
        /// <summary>All facts, in file order.</summary>
        IList<IFact> GetAll();
        /// <summary>The preferred (first) fact of a type, or null.</summary>
        IFact GetPreferred(FactTypeID type);
    }

    /// <summary>Has facts.</summary>
    public interface IFactContainer
    {
        /// <summary>The facts.</summary>
        IFactManager Facts { get; }
    }

    /// <summary>A fact; ToString() is "date, place"; format letters d (date), p (place), others literal.</summary>
    public interface IFact : ICitationContainer, IOwned, IFormattable
    {
        /// <summary>Id.</summary>
        int ID { get; }
        /// <summary>Kind.</summary>
        IFactType Type { get; }
        /// <summary>Date, or null.</summary>
        FactDate Date { get; }
        /// <summary>Place text, or null.</summary>
        string Place { get; }
    }

    /// <summary>A person.</summary>
    public interface IPerson : IFactContainer, ICitationContainer
    {
        /// <summary>Id.</summary>
        int ID { get; }
        /// <summary>Name.</summary>
        IName Name { get; }
        /// <summary>Sex.</summary>
        Sex Sex { get; }
        /// <summary>Preferred birth fact, or null.</summary>
        IFact Birth { get; }
        /// <summary>Preferred death fact, or null.</summary>
        IFact Death { get; }
        /// <summary>Marriage fact of the first relationship, or null.</summary>
        IFact Marriage { get; }
        /// <summary>Partner in the first relationship, or null.</summary>
        IPerson Spouse { get; }
        /// <summary>The person's couple relationships (only the first when preferredOnly).</summary>
        IList<IRelationship> GetRelationships(bool preferredOnly);
        /// <summary>The name in a format of <see cref="IName.ToString(string)"/>.</summary>
        string ToString(string format);
    }

    /// <summary>A couple.</summary>
    public interface IRelationship : IFactContainer, ICitationContainer
    {
        /// <summary>Id.</summary>
        int ID { get; }
        /// <summary>First partner, or null.</summary>
        IPerson Primary { get; }
        /// <summary>Second partner, or null.</summary>
        IPerson Secondary { get; }
    }

    #endregion

    #region Data service

    /// <summary>Person colour groups.</summary>
    public interface IDynamicFilter
    {
        /// <summary>True when any person belongs to a colour group.</summary>
        bool IsAnyColorGroup();
        /// <summary>The colours of a person's groups.</summary>
        IEnumerable<Color> GetColorsForPerson(int personId);
    }

    /// <summary>The open tree.</summary>
    public interface IDataService
    {
        /// <summary>All citations.</summary>
        GeneralCitationManager Citations { get; }
        /// <summary>All master sources.</summary>
        MasterSourceManager MasterSources { get; }
        /// <summary>All repositories.</summary>
        RepositoryManager Repositories { get; }
        /// <summary>All people.</summary>
        PersonManager People { get; }
        /// <summary>True when the tree may not be changed.</summary>
        bool IsReadOnly { get; }
        /// <summary>Person colour groups.</summary>
        IDynamicFilter DynamicFilter { get; }
        /// <summary>Accepts the citation with this id.</summary>
        Predicate<ICitation> FilterCitation_ByID(SourceID id);
        /// <summary>Accepts the citations of this master source.</summary>
        Predicate<ICitation> FilterCitation_ByMasterSource(SourceID masterSourceId);
        /// <summary>Name of a source template, or null when unknown.</summary>
        string GetTemplateName(int templateId);
    }

    #endregion
}
