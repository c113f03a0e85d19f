using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.Model;
using FTM.Data.Sort;
using FTM.Shared;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data
{
    #region Citation managers

    /// <summary>Base of the citation managers of the tree and of its containers.</summary>
    public abstract class CitationManager : ICitationManager, ISortedCitation
    {
        private protected CitationManager(FtmDatabase db) { Db = db; }

        private protected FtmDatabase Db { get; }
        /// <summary>The container's own citations (called under the tree's lock).</summary>
        private protected abstract IEnumerable<ICitation> Own();
        /// <summary>The citations of the container and of what it holds (called under the tree's lock).</summary>
        private protected virtual IEnumerable<ICitation> Associated() => Own();
        /// <inheritdoc/>
        public int Count { get { lock (Db.SyncRoot) return Own().Count(); } }
        /// <inheritdoc/>
        public IList<ICitation> GetAll() { lock (Db.SyncRoot) return Own().ToList(); }
        /// <inheritdoc/>
        public IEnumerable<ICitation> GetAssociatedCitations() { lock (Db.SyncRoot) return Associated().ToList(); }
        /// <inheritdoc/>
        public virtual ICitation Get(SourceID id) { lock (Db.SyncRoot) return Own().FirstOrDefault(c => c.ID == id); }
        /// <inheritdoc/>
        public virtual ICitation Attach(ICitation citation) =>
            throw new NotSupportedException("Citations are attached to facts, people, relationships or master sources.");
        /// <inheritdoc/>
        public virtual bool Detach(ICitation citation) =>
            throw new NotSupportedException("Citations are detached from facts, people, relationships or master sources.");
        /// <inheritdoc/>
        public Task<IFtmCitationTextSortedList> CreatePreparedCitationSortedList(Dictionary<int, string> idToText)
        {
            var copy = new Dictionary<int, string>(idToText ?? throw new ArgumentNullException(nameof(idToText)));
            return Task.Factory.StartNew(() => (IFtmCitationTextSortedList)new CitationTextSortedList(copy),
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }
    }

    /// <summary>All citations of the tree.</summary>
    public sealed class GeneralCitationManager : CitationManager
    {
        internal GeneralCitationManager(FtmDatabase db) : base(db) { }

        private protected override IEnumerable<ICitation> Own() => Db.CitationMap.Values.OrderBy(c => c.ID);
        /// <inheritdoc/>
        public override ICitation Get(SourceID id) { lock (Db.SyncRoot) return Db.CitationMap.TryGetValue(id, out var c) ? c : null; }
        /// <summary>The citations a predicate accepts.</summary>
        public IList<ICitation> FindAll(Predicate<ICitation> match)
        {
            lock (Db.SyncRoot) return match == null ? new List<ICitation>() : Own().Where(c => match(c)).ToList();
        }

        /// <summary>The links (owned by facts) that cite this citation.</summary>
        public IList<ICitation> GetReferences(ICitation citation)
        {
            lock (Db.SyncRoot) return Db.AllLinks().Where(l => l.ID == citation.ID).Cast<ICitation>().ToList();
        }

        /// <summary>Citations shown in a source list's "unlinked" row.</summary>
        /// <param name="filter">All/History: every citation; MasterSource: those without a master source;
        /// Repository: those without a repository (via their master source); LinkedPerson: those linked to nobody.</param>
        public IList<ICitation> GetUnlinkedCitations(SourceListFilterType filter)
        {
            lock (Db.SyncRoot)
            {
                switch (filter)
                {
                    case SourceListFilterType.MasterSource:
                        return Own().Where(c => c.Master == null).ToList();
                    case SourceListFilterType.Repository:
                        return Own().Where(c => c.Master?.Repository == null).ToList();
                    case SourceListFilterType.LinkedPerson:
                        var linked = new HashSet<SourceID>(Db.AllLinks().Select(l => l.ID));
                        return Own().Where(c => !linked.Contains(c.ID)).ToList();
                    default:
                        return Own().ToList();
                }
            }
        }

        /// <summary>Creates a citation, optionally under a master source of the tree.</summary>
        public ICitation Create(IMasterSource master = null)
        {
            lock (Db.SyncRoot)
            {
                var citation = new Citation(Db, new SourceID(Db.NextCitationId()));
                citation.Master = master;
                Db.CitationMap.Add(citation.ID, citation);
                return citation;
            }
        }

        /// <summary>Deletes a citation and all its links; returns what is left of it.</summary>
        public CitationData Delete(ICitation citation)
        {
            if (citation == null) throw new ArgumentNullException(nameof(citation));
            lock (Db.SyncRoot)
            {
                var data = new CitationData(citation.ID, citation.Master?.ID ?? SourceID.None);
                Db.RemoveCitation(citation.ID);
                return data;
            }
        }
    }

    /// <summary>The citations under a master source.</summary>
    internal sealed class MasterSourceCitationManager : CitationManager
    {
        private readonly MasterSource _master;
        public MasterSourceCitationManager(FtmDatabase db, MasterSource master) : base(db) { _master = master; }

        private protected override IEnumerable<ICitation> Own() => Db.CitationMap.Values.Where(c => Equals(c.Master, _master)).OrderBy(c => c.ID);
        /// <summary>Moves the citation under this master source.</summary>
        public override ICitation Attach(ICitation citation)
        {
            lock (Db.SyncRoot)
            {
                var c = Db.ResolveCitation(citation.ID);
                c.Master = _master;
                return c;
            }
        }

        /// <summary>Takes the citation out of this master source.</summary>
        public override bool Detach(ICitation citation)
        {
            lock (Db.SyncRoot)
            {
                if (!Db.CitationMap.TryGetValue(citation.ID, out var c) || !Equals(c.Master, _master)) return false;
                c.Master = null;
                return true;
            }
        }
    }

    /// <summary>The citations whose master source is in a repository.</summary>
    internal sealed class RepositoryCitationManager : CitationManager
    {
        private readonly Repository _repository;
        public RepositoryCitationManager(FtmDatabase db, Repository repository) : base(db) { _repository = repository; }

        private protected override IEnumerable<ICitation> Own() =>
            Db.CitationMap.Values.Where(c => Equals(c.Master?.Repository, _repository)).OrderBy(c => c.ID);
    }

    /// <summary>The links of a fact.</summary>
    internal sealed class FactCitationManager : CitationManager
    {
        private readonly Fact _fact;
        public FactCitationManager(FtmDatabase db, Fact fact) : base(db) { _fact = fact; }

        private protected override IEnumerable<ICitation> Own() => _fact.Links;
        /// <summary>Links the citation to the fact; returns the new link (or the existing one).</summary>
        public override ICitation Attach(ICitation citation)
        {
            lock (Db.SyncRoot)
            {
                var existing = _fact.Links.FirstOrDefault(l => l.ID == citation.ID);
                if (existing != null) return existing;
                var link = new CitationLink(Db.ResolveCitation(citation.ID), _fact, null);
                _fact.Links.Add(link);
                return link;
            }
        }

        /// <inheritdoc/>
        public override bool Detach(ICitation citation)
        {
            lock (Db.SyncRoot) return _fact.Links.RemoveAll(l => l.ID == citation.ID) > 0;
        }
    }

    /// <summary>The links of a person's or relationship's facts.</summary>
    internal sealed class HolderCitationManager : CitationManager
    {
        private readonly IFactContainer _holder;
        public HolderCitationManager(FtmDatabase db, IFactContainer holder) : base(db) { _holder = holder; }

        private IEnumerable<Fact> Facts(IFactContainer holder) => ((FactManager)holder.Facts).Items;

        private protected override IEnumerable<ICitation> Own() => Facts(_holder).SelectMany(f => f.Links);
        /// <summary>For a person, also the links of its relationships' facts.</summary>
        private protected override IEnumerable<ICitation> Associated() => _holder is Person person
            ? Own().Concat(person.GetRelationships(false).SelectMany(r => Facts(r).SelectMany(f => f.Links)))
            : Own();
        /// <summary>Links the citation to the preferred name (person) or marriage (relationship) fact.</summary>
        public override ICitation Attach(ICitation citation)
        {
            var type = _holder is IPerson ? FactTypeID.Name : FactTypeID.RelationshipStart;
            var fact = _holder.Facts.GetPreferred(type)
                ?? throw new InvalidOperationException($"There is no {type} fact to link the citation to.");
            return fact.Citations.Attach(citation);
        }

        /// <summary>Unlinks the citation from all the holder's facts.</summary>
        public override bool Detach(ICitation citation)
        {
            lock (Db.SyncRoot) return Facts(_holder).Sum(f => f.Links.RemoveAll(l => l.ID == citation.ID)) > 0;
        }
    }

    #endregion

    #region Master sources, repositories, people

    /// <summary>All master sources of the tree.</summary>
    public sealed class MasterSourceManager : IFtmMasterSourceManager
    {
        private readonly FtmDatabase _db;
        internal MasterSourceManager(FtmDatabase db) { _db = db; }
        /// <summary>Number of master sources.</summary>
        public int Count { get { lock (_db.SyncRoot) return _db.MasterSourceMap.Count; } }
        /// <summary>The master source with this id, or null.</summary>
        public IMasterSource Get(SourceID id) { lock (_db.SyncRoot) return _db.MasterSourceMap.TryGetValue(id, out var m) ? m : null; }
        /// <summary>All master sources, by id.</summary>
        public IList<IMasterSource> GetAll() { lock (_db.SyncRoot) return _db.MasterSourceMap.Values.OrderBy(m => m.ID).Cast<IMasterSource>().ToList(); }
        /// <inheritdoc/>
        public Task<IFtmMasterSourceSortedList> GetSortedByTitle() => Task.Factory.StartNew(
            () => (IFtmMasterSourceSortedList)new MasterSourceSortedList(GetAll()),
            CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        /// <summary>Creates a master source.</summary>
        public IMasterSource Create(string title, string author = null, string publisher = null, IRepository repository = null)
        {
            lock (_db.SyncRoot)
            {
                var master = new MasterSource(_db, new SourceID(_db.NextMasterSourceId()))
                {
                    Title = title, Author = author, Publisher = publisher, Repository = repository
                };
                _db.MasterSourceMap.Add(master.ID, master);
                return master;
            }
        }

        /// <summary>Deletes a master source with its citations and their links.</summary>
        public MasterSourceData Delete(IMasterSource masterSource)
        {
            lock (_db.SyncRoot)
            {
                var deleted = _db.CitationMap.Values.Where(c => Equals(c.Master, masterSource)).ToList()
                    .Select(c => { _db.RemoveCitation(c.ID); return new CitationData(c.ID, masterSource.ID); }).ToList();
                _db.MasterSourceMap.Remove(masterSource.ID);
                return new MasterSourceData(masterSource.ID, deleted);
            }
        }
    }

    /// <summary>All repositories of the tree.</summary>
    public sealed class RepositoryManager : IFtmRepositoryManager
    {
        private readonly FtmDatabase _db;
        internal RepositoryManager(FtmDatabase db) { _db = db; }
        /// <summary>Number of repositories.</summary>
        public int Count { get { lock (_db.SyncRoot) return _db.RepositoryMap.Count; } }
        /// <summary>The repository with this id, or null.</summary>
        public IRepository Get(RepositoryID id) { lock (_db.SyncRoot) return _db.RepositoryMap.TryGetValue(id, out var r) ? r : null; }
        /// <summary>All repositories, by id.</summary>
        public IList<IRepository> GetAll() { lock (_db.SyncRoot) return _db.RepositoryMap.Values.OrderBy(r => r.ID).Cast<IRepository>().ToList(); }
        /// <inheritdoc/>
        public Task<IFtmRepositorySortedList> GetSortedByName() => Task.Factory.StartNew(
            () => (IFtmRepositorySortedList)new RepositorySortedList(GetAll()),
            CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        /// <summary>Creates a repository.</summary>
        public IRepository Create(string name, string address = null)
        {
            lock (_db.SyncRoot)
            {
                var repository = new Repository(_db, new RepositoryID(_db.NextRepositoryId())) { Name = name, Address = address };
                _db.RepositoryMap.Add(repository.ID, repository);
                return repository;
            }
        }

        /// <summary>Deletes a repository and clears it from its master sources; false when it was not in the tree.</summary>
        public bool Delete(IRepository repository)
        {
            lock (_db.SyncRoot)
            {
                foreach (var master in _db.MasterSourceMap.Values.Where(m => Equals(m.Repository, repository)))
                {
                    master.Repository = null;
                }
                return _db.RepositoryMap.Remove(repository.ID);
            }
        }
    }

    /// <summary>All people of the tree.</summary>
    public class PersonManager
    {
        private protected PersonManager(FtmDatabase db) { Db = db; }

        private protected FtmDatabase Db { get; }
        /// <summary>Number of people.</summary>
        public int Count { get { lock (Db.SyncRoot) return Db.PersonMap.Count; } }
        /// <summary>The person with this id, or null.</summary>
        public IPerson Get(int id) { lock (Db.SyncRoot) return Db.PersonMap.TryGetValue(id, out var p) ? p : null; }
        /// <summary>All people, by id.</summary>
        public IList<IPerson> GetAll() { lock (Db.SyncRoot) return Db.PersonMap.Values.OrderBy(p => p.ID).Cast<IPerson>().ToList(); }
    }

    /// <summary>All people, sortable.</summary>
    public sealed class FtmPersonManager : PersonManager, IFtmPersonManager
    {
        internal FtmPersonManager(FtmDatabase db) : base(db) { }
        /// <summary>Sort order of <see cref="GetSorted"/> (default: "Surname, Given").</summary>
        public FtmPersonSortOrder SortOrder { get; set; } = FtmPersonSortOrder.NameReverse;
        /// <inheritdoc/>
        public Tuple<FtmPersonSortOrder, bool> GetCurrentSortedOrder() => Tuple.Create(SortOrder, true);
        /// <inheritdoc/>
        public Task<IFtmPersonSortedList> GetSorted()
        {
            var order = SortOrder;
            return Task.Factory.StartNew(() => (IFtmPersonSortedList)new PersonSortedList(GetAll(), order),
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }
    }

    #endregion
}

namespace FTM.Data.Sort
{
    /// <summary>A sorted snapshot searchable by text prefix (case-insensitive).</summary>
    internal abstract class PrefixSortedList<T, TId> : IDisposable
    {
        private List<T> _items = new List<T>();
        private List<string> _texts = new List<string>();
        private Dictionary<TId, int> _index = new Dictionary<TId, int>();
        /// <summary>Fills the list, sorting by text then by the given tie-break order.</summary>
        protected void Fill(IEnumerable<T> items, Func<T, TId> id, Func<T, string> text, Func<T, int> tieBreak)
        {
            var sorted = items.Select(i => new { Item = i, Text = text(i) ?? string.Empty })
                .OrderBy(x => x.Text, StringComparer.CurrentCultureIgnoreCase).ThenBy(x => tieBreak(x.Item)).ToList();
            _items = sorted.Select(x => x.Item).ToList();
            _texts = sorted.Select(x => x.Text).ToList();
            _index = new Dictionary<TId, int>();
            for (int i = 0; i < _items.Count; i++) _index[id(_items[i])] = i;
        }

        public int Count => _items.Count;
        public T this[int index] => _items[index];
        public string GetText(int sortedIndex) => _texts[sortedIndex];
        public int IndexOf(TId id) => _index.TryGetValue(id, out int i) ? i : -1;
        public bool Contains(TId id) => _index.ContainsKey(id);
        public int FindFirstIndex(string prefix) => FindNext(_texts, prefix, 0);
        public int FindNextIndex(string prefix, int start) => FindNext(_texts, prefix, start);
        public int FindPrevIndex(string prefix, int start) => FindPrev(_texts, prefix, start);

        /// <summary>Nothing to free: the snapshot stays readable by whoever still shows it.</summary>
        public void Dispose()
        {
        }

        private static bool Matches(string text, string prefix) =>
            text.TrimStart().StartsWith(prefix ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
        /// <summary>First index at or after start whose text starts with the prefix, or -1.</summary>
        protected static int FindNext(IList<string> texts, string prefix, int start)
        {
            for (int i = Math.Max(0, start); i < texts.Count; i++) if (Matches(texts[i], prefix)) return i;
            return -1;
        }

        /// <summary>Last index at or before start whose text starts with the prefix, or -1.</summary>
        protected static int FindPrev(IList<string> texts, string prefix, int start)
        {
            for (int i = Math.Min(start, texts.Count - 1); i >= 0; i--) if (Matches(texts[i], prefix)) return i;
            return -1;
        }
    }

    internal sealed class MasterSourceSortedList : PrefixSortedList<IMasterSource, SourceID>, IFtmMasterSourceSortedList
    {
        public MasterSourceSortedList(IEnumerable<IMasterSource> items) { Fill(items, m => m.ID, m => m.Title, m => (int)m.ID); }
    }

    internal sealed class RepositorySortedList : PrefixSortedList<IRepository, RepositoryID>, IFtmRepositorySortedList
    {
        public RepositorySortedList(IEnumerable<IRepository> items) { Fill(items, r => r.ID, r => r.Name, r => (int)r.ID); }
    }

    internal sealed class CitationTextSortedList : PrefixSortedList<SourceID, SourceID>, IFtmCitationTextSortedList
    {
        public CitationTextSortedList(Dictionary<int, string> idToText)
        {
            var texts = idToText.ToDictionary(p => new SourceID(p.Key), p => p.Value);
            Fill(texts.Keys, id => id, id => texts[id], id => (int)id);
        }
    }

    internal sealed class PersonSortedList : PrefixSortedList<IPerson, int>, IFtmPersonSortedList
    {
        private List<string> _names = new List<string>(), _reverseNames = new List<string>();

        public PersonSortedList(IEnumerable<IPerson> people, FtmPersonSortOrder order)
        {
            Fill(people, p => p.ID, p => order == FtmPersonSortOrder.Name ? p.Name.ToString() : p.Name.ToString("LFM"), p => p.ID);
            for (int i = 0; i < Count; i++)
            {
                _names.Add(this[i].Name.ToString());
                _reverseNames.Add(this[i].Name.ToString("R"));
            }
        }

        public int FindFirstIndexAmongName(string prefix, bool reverse) => FindNext(reverse ? _reverseNames : _names, prefix, 0);
        public int FindNextIndexAmongName(string prefix, int start, bool reverse) => FindNext(reverse ? _reverseNames : _names, prefix, start);
        public int FindPrevIndexAmongName(string prefix, int start, bool reverse) => FindPrev(reverse ? _reverseNames : _names, prefix, start);
    }
}
