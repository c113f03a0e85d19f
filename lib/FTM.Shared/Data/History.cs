using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FTM.Data
{
    /// <summary>Kinds of history entries.</summary>
    public enum HistoryEntryType
    {
        /// <summary>A citation.</summary>
        Source,
        /// <summary>A person.</summary>
        Person,
        /// <summary>A place.</summary>
        Place,
        /// <summary>A media item.</summary>
        Media
    }

    /// <summary>One thing recently touched.</summary>
    public class HistoryEntry
    {
        /// <summary>Creates the entry.</summary>
        /// <param name="id">Id of the item (e.g. a SourceID).</param>
        /// <param name="text">Display text of the item.</param>
        /// <param name="loggedAs">What happened to it.</param>
        /// <param name="type">Kind of item.</param>
        /// <param name="time">When.</param>
        public HistoryEntry(object id, string text, string loggedAs, HistoryEntryType type, DateTime time)
        {
            ID = id;
            Text = text;
            LoggedAs = loggedAs;
            Type = type;
            Time = time;
        }

        /// <summary>Id of the item.</summary>
        public object ID { get; }
        /// <summary>Display text of the item.</summary>
        public string Text { get; }
        /// <summary>What happened to it.</summary>
        public string LoggedAs { get; }
        /// <summary>Kind of item.</summary>
        public HistoryEntryType Type { get; }
        /// <summary>When.</summary>
        public DateTime Time { get; }
    }

    /// <summary>The list of recently touched items, newest first.</summary>
    public interface IHistoryListService
    {
        /// <summary>Adds an entry (replacing an older one for the same item).</summary>
        void AddHistoryEntry(HistoryEntry entry);
        /// <summary>Removes the entry of an item; false when there was none.</summary>
        bool RemoveHistoryEntry(object id, HistoryEntryType type);
        /// <summary>The entries of a kind, newest first.</summary>
        IList<HistoryEntry> GetHistoryList(HistoryEntryType type);
        /// <summary>Tooltip of an item's entry ("what: when"), empty when there is none.</summary>
        string RetrieveHistoryTooltip(object id, HistoryEntryType type);
    }

    /// <summary>In-memory history list, keeping the newest <see cref="MaxEntries"/> entries of each kind.</summary>
    public class HistoryListService : IHistoryListService
    {
        /// <summary>Entries kept per kind.</summary>
        public const int MaxEntries = 100;

        private readonly object _lock = new object();
        private readonly List<HistoryEntry> _entries = new List<HistoryEntry>();
        /// <inheritdoc/>
        public void AddHistoryEntry(HistoryEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            lock (_lock)
            {
                _entries.RemoveAll(e => Same(e, entry.ID, entry.Type));
                _entries.Insert(0, entry);
                var old = _entries.Where(e => e.Type == entry.Type).Skip(MaxEntries).ToList();
                old.ForEach(e => _entries.Remove(e));
            }
        }

        /// <inheritdoc/>
        public bool RemoveHistoryEntry(object id, HistoryEntryType type)
        {
            lock (_lock)
            {
                return _entries.RemoveAll(e => Same(e, id, type)) > 0;
            }
        }

        /// <inheritdoc/>
        public IList<HistoryEntry> GetHistoryList(HistoryEntryType type)
        {
            lock (_lock)
            {
                return _entries.Where(e => e.Type == type).ToList();
            }
        }

        /// <inheritdoc/>
        public string RetrieveHistoryTooltip(object id, HistoryEntryType type)
        {
            lock (_lock)
            {
                var entry = _entries.FirstOrDefault(e => Same(e, id, type));
                return entry == null ? string.Empty
                    : string.Format(CultureInfo.CurrentCulture, "{0}: {1:g}", entry.LoggedAs, entry.Time);
            }
        }

        private static bool Same(HistoryEntry e, object id, HistoryEntryType type) => e.Type == type && Equals(e.ID, id);
    }
}
