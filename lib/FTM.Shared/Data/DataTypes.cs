using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FTM.Data.Sort;
using TaldaTor.Shared.Interfaces;

namespace TaldaTor.Shared
{
    /// <summary>Which citations a source group list shows when nothing in it is selected.</summary>
    public enum SourceListFilterType
    {
        /// <summary>Every citation.</summary>
        All,
        /// <summary>Citations without a master source.</summary>
        MasterSource,
        /// <summary>Citations whose master source has no repository.</summary>
        Repository,
        /// <summary>Citations linked to nobody.</summary>
        LinkedPerson,
        /// <summary>The history list.</summary>
        History
    }
}

namespace TaldaTor.Shared.Interfaces
{
    /// <summary>An evidence rating (the defaults are those of a new link).</summary>
    public class EvidenceData
    {
        /// <summary>Score 0–4.</summary>
        public int Score { get; set; }
        /// <summary>Score calculated from the flags.</summary>
        public bool Calculated { get; set; }
        /// <summary>Original source.</summary>
        public bool Original { get; set; }
        /// <summary>Primary information.</summary>
        public bool Primary { get; set; }
        /// <summary>Direct evidence.</summary>
        public bool Direct { get; set; }
        /// <summary>Clear evidence.</summary>
        public bool Clear { get; set; }
        /// <summary>Why the rating was given.</summary>
        public string Justification { get; set; } = string.Empty;
        /// <summary>Reference note of the rated citation.</summary>
        public string Footnote { get; set; } = string.Empty;
    }
}

namespace FTM.Shared
{
    /// <summary>What is left of a deleted citation.</summary>
    public class CitationData
    {
        /// <summary>Creates the record.</summary>
        public CitationData(SourceID id, SourceID masterSourceId) { ID = id; MasterSourceID = masterSourceId; }
        /// <summary>Id of the deleted citation.</summary>
        public SourceID ID { get; }
        /// <summary>Id of its master source (None when it had none).</summary>
        public SourceID MasterSourceID { get; }
    }
}

namespace FTM.Data
{
    /// <summary>What is left of a deleted person.</summary>
    public class PersonData
    {
        /// <summary>Creates the record.</summary>
        public PersonData(int id) { ID = id; }
        /// <summary>Id of the person.</summary>
        public int ID { get; }
    }

    /// <summary>What is left of a deleted fact.</summary>
    public class FactData
    {
        /// <summary>Creates the record.</summary>
        public FactData(int id) { ID = id; }
        /// <summary>Id of the fact.</summary>
        public int ID { get; }
    }

    /// <summary>What is left of a deleted master source.</summary>
    public class MasterSourceData
    {
        /// <summary>Creates the record.</summary>
        public MasterSourceData(SourceID id, IList<FTM.Shared.CitationData> deletedCitations)
        {
            ID = id;
            DeletedCitations = deletedCitations;
        }
        /// <summary>Id of the master source.</summary>
        public SourceID ID { get; }
        /// <summary>The citations deleted with it.</summary>
        public IList<FTM.Shared.CitationData> DeletedCitations { get; }
    }

    /// <summary>Media added, deleted, linked or unlinked.</summary>
    public class MediaEventArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public MediaEventArgs(IList<IMedia> media) { Media = media ?? new List<IMedia>(); }
        /// <summary>The media concerned.</summary>
        public IList<IMedia> Media { get; }
    }

    /// <summary>Orders of the people list.</summary>
    public enum FtmPersonSortOrder
    {
        /// <summary>"Given Surname".</summary>
        Name,
        /// <summary>"Surname, Given" (the default).</summary>
        NameReverse,
        /// <summary>"Surname, Given", then by id.</summary>
        NameReverseRinGigCom
    }

    /// <summary>Sorted people.</summary>
    public interface IFtmPersonManager
    {
        /// <summary>The people in the current sort order.</summary>
        Task<IFtmPersonSortedList> GetSorted();
        /// <summary>The current sort order and whether it is ascending.</summary>
        Tuple<FtmPersonSortOrder, bool> GetCurrentSortedOrder();
    }

    /// <summary>Sorted master sources.</summary>
    public interface IFtmMasterSourceManager
    {
        /// <summary>The master sources by title.</summary>
        Task<IFtmMasterSourceSortedList> GetSortedByTitle();
    }

    /// <summary>Sorted repositories.</summary>
    public interface IFtmRepositoryManager
    {
        /// <summary>The repositories by name.</summary>
        Task<IFtmRepositorySortedList> GetSortedByName();
    }

    /// <summary>Makes a list of citation ids sorted by their display text.</summary>
    public interface ISortedCitation
    {
        /// <summary>Sorts ids by their text (case-insensitive, then by id).</summary>
        Task<IFtmCitationTextSortedList> CreatePreparedCitationSortedList(Dictionary<int, string> idToText);
    }
}

namespace FTM.Data.Sort
{
    /// <summary>People in sorted order.</summary>
    public interface IFtmPersonSortedList : IDisposable
    {
        /// <summary>Number of people.</summary>
        int Count { get; }
        /// <summary>The person at a sorted index.</summary>
        IPerson this[int index] { get; }
        /// <summary>Sorted index of a person, or -1.</summary>
        int IndexOf(int personId);
        /// <summary>True when the person is in the list.</summary>
        bool Contains(int personId);
        /// <summary>First index whose name starts with the prefix ("Surname, Given" when reverse), or -1.</summary>
        int FindFirstIndexAmongName(string prefix, bool reverse);
        /// <summary>First index at or after start whose name starts with the prefix, or -1.</summary>
        int FindNextIndexAmongName(string prefix, int start, bool reverse);
        /// <summary>Last index at or before start whose name starts with the prefix, or -1.</summary>
        int FindPrevIndexAmongName(string prefix, int start, bool reverse);
    }

    /// <summary>Master sources sorted by title.</summary>
    public interface IFtmMasterSourceSortedList : IDisposable
    {
        /// <summary>Number of master sources.</summary>
        int Count { get; }
        /// <summary>The master source at a sorted index.</summary>
        IMasterSource this[int index] { get; }
        /// <summary>Sorted index, or -1.</summary>
        int IndexOf(SourceID id);
        /// <summary>True when in the list.</summary>
        bool Contains(SourceID id);
        /// <summary>First index whose title starts with the prefix, or -1.</summary>
        int FindFirstIndex(string prefix);
        /// <summary>First index at or after start whose title starts with the prefix, or -1.</summary>
        int FindNextIndex(string prefix, int start);
        /// <summary>Last index at or before start whose title starts with the prefix, or -1.</summary>
        int FindPrevIndex(string prefix, int start);
    }

    /// <summary>Repositories sorted by name.</summary>
    public interface IFtmRepositorySortedList : IDisposable
    {
        /// <summary>Number of repositories.</summary>
        int Count { get; }
        /// <summary>The repository at a sorted index.</summary>
        IRepository this[int index] { get; }
        /// <summary>Sorted index, or -1.</summary>
        int IndexOf(RepositoryID id);
        /// <summary>True when in the list.</summary>
        bool Contains(RepositoryID id);
        /// <summary>First index whose name starts with the prefix, or -1.</summary>
        int FindFirstIndex(string prefix);
        /// <summary>First index at or after start whose name starts with the prefix, or -1.</summary>
        int FindNextIndex(string prefix, int start);
        /// <summary>Last index at or before start whose name starts with the prefix, or -1.</summary>
        int FindPrevIndex(string prefix, int start);
    }

    /// <summary>Citation ids sorted by their display text.</summary>
    public interface IFtmCitationTextSortedList : IDisposable
    {
        /// <summary>Number of citations.</summary>
        int Count { get; }
        /// <summary>The citation id at a sorted index.</summary>
        SourceID this[int sortedIndex] { get; }
        /// <summary>The display text at a sorted index.</summary>
        string GetText(int sortedIndex);
        /// <summary>Sorted index, or -1.</summary>
        int IndexOf(SourceID id);
        /// <summary>True when in the list.</summary>
        bool Contains(SourceID id);
        /// <summary>First index whose text starts with the prefix (case-insensitive), or -1.</summary>
        int FindFirstIndex(string prefix);
        /// <summary>First index at or after start whose text starts with the prefix, or -1.</summary>
        int FindNextIndex(string prefix, int start);
        /// <summary>Last index at or before start whose text starts with the prefix, or -1.</summary>
        int FindPrevIndex(string prefix, int start);
    }
}

namespace FTM.Data.Commands.Sources
{
    /// <summary>A change to the tree; disposing the outermost open command saves the tree file.</summary>
    public interface ISourceCommand : IDisposable
    {
    }

    /// <summary>A command told afterwards which item it changed.</summary>
    public interface ISourceCommandPostUpdate : ISourceCommand
    {
        /// <summary>Records the id and text of the changed item.</summary>
        void UpdateCommand(int id, string text);
    }
}
