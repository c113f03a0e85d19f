using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.Sort;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A virtual one-column list of citations in the order of <see cref="SortedCitations"/> (sorted ids and
    /// texts); the citations themselves come from <see cref="UnsortedSourceList"/>. Selecting one row raises
    /// <see cref="SourceItemSelected"/>, several rows <see cref="BunchSelected"/>.
    /// </summary>
    public class SourceListView : ColorCodingListView
    {
        private IFtmCitationTextSortedList _sorted;
        private IList<ICitation> _unsorted;
        private readonly Dictionary<SourceID, ICitation> _citationsById = new Dictionary<SourceID, ICitation>();
        private readonly Dictionary<int, ListViewItem> _cachedItems = new Dictionary<int, ListViewItem>();
        private bool _includeAddItem;
        private bool _includeSourceTitle = true;
        private bool _loading;

        /// <summary>Creates the list with its one column.</summary>
        public SourceListView()
        {
            View = View.Details;
            VirtualMode = true;
            OwnerDraw = true;
            FullRowSelect = true;
            HideSelection = false;
            Columns.Add("Source citations", 300);
        }

        /// <summary>One row was selected: its citation.</summary>
        public event EventHandler<EventArgs<ICitation>> SourceItemSelected;

        /// <summary>Several rows were selected: their citations, in list order.</summary>
        public event EventHandler<EventArgs<ICitation[]>> BunchSelected;

        #region Properties

        /// <summary>The citation ids and texts in display order.</summary>
        public IFtmCitationTextSortedList SortedCitations
        {
            get => _sorted;
            set { _sorted = value; Reload(); }
        }

        /// <summary>The citations listed (any order); rows find their citation here by id.</summary>
        public IList<ICitation> UnsortedSourceList
        {
            get => _unsorted;
            set
            {
                _unsorted = value;
                _citationsById.Clear();
                foreach (ICitation citation in value?.Where(c => c != null) ?? Enumerable.Empty<ICitation>()) _citationsById[citation.ID] = citation;
                Reload();
            }
        }

        /// <summary>The current citation: selected (without events) when the list is loaded and holds it.</summary>
        public ICitation Source { get; set; }

        /// <summary>Whether the texts include the source title; without it a row's tooltip shows the full reference note.</summary>
        public bool IncludeSourceTitle { get => _includeSourceTitle; set { _includeSourceTitle = value; _cachedItems.Clear(); } }

        /// <summary>Whether the list ends with an "Add Source..." row (which has no citation).</summary>
        public bool IncludeAddItem { get => _includeAddItem; set { _includeAddItem = value; Reload(); } }

        /// <summary>Whether loading the list selects its first row (without events) when <see cref="Source"/> is not in it.</summary>
        public bool SelectFirstItemByDefault { get; set; }

        #endregion

        /// <summary>The citation shown at a sorted index (the one with that index's id in <see cref="UnsortedSourceList"/>), or null.</summary>
        public ICitation GetCitationBySortedIndex(int sortedIndex)
        {
            if (_sorted == null || sortedIndex < 0 || sortedIndex >= _sorted.Count) return null;
            SourceID id = _sorted[sortedIndex];
            if (!_citationsById.TryGetValue(id, out ICitation citation))
            {
                citation = _unsorted?.FirstOrDefault(c => c != null && c.ID == id);
                if (citation != null) _citationsById[id] = citation;
            }
            return citation;
        }

        /// <summary>Forgets the built rows of the citations holding any of <paramref name="media"/> (null: all rows), so they are built anew.</summary>
        public void ClearCachedItems(IList<IMedia> media)
        {
            foreach (int index in _cachedItems.Keys.ToList())
            {
                IMediaCollection held = (GetCitationBySortedIndex(index) as IMediaContainer)?.Media;
                if (media == null || media.Count == 0 || (held != null && held.Any(media.Contains))) _cachedItems.Remove(index);
            }
            Invalidate();
        }

        #region Loading, items and selection

        private void Reload()
        {
            _cachedItems.Clear();
            _loading = true;
            try
            {
                SelectedIndices.Clear();
                int count = _sorted?.Count ?? 0;
                VirtualListSize = count + (_includeAddItem ? 1 : 0);
                int select = Source != null && _sorted != null ? _sorted.IndexOf(Source.ID) : -1;
                if (select < 0 && SelectFirstItemByDefault && count > 0) select = 0;
                if (select >= 0)
                {
                    SelectedIndices.Add(select);
                    FocusedItem = Items[select];
                    if (IsHandleCreated) EnsureVisible(select);
                }
            }
            finally
            {
                _loading = false;
            }
            Invalidate();
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            base.OnRetrieveVirtualItem(e);
            if (e.Item == null)
            {
                if (!_cachedItems.TryGetValue(e.ItemIndex, out ListViewItem item)) _cachedItems[e.ItemIndex] = item = BuildItem(e.ItemIndex);
                e.Item = item;
            }
        }

        private ListViewItem BuildItem(int index)
        {
            if (index >= (_sorted?.Count ?? 0)) return new ListViewItem(string.Format(GlobalStrings.AddItem, GlobalStrings.Source) + "...");
            string text = _sorted.GetText(index);
            ICitation citation = GetCitationBySortedIndex(index);
            string tip = _includeSourceTitle || citation == null ? text : citation.ToString("FRN").RtfToText();
            return new ListViewItem(text) { Tag = citation, ToolTipText = tip.ToToolTip() };
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            ReportSelection();
        }

        protected override void OnVirtualItemsSelectionRangeChanged(ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            base.OnVirtualItemsSelectionRangeChanged(e);
            ReportSelection();
        }

        private void ReportSelection()
        {
            if (_loading) return;
            if (SelectedIndices.Count == 1)
            {
                ICitation citation = GetCitationBySortedIndex(SelectedIndices[0]);
                if (citation != null) SourceItemSelected.Raise(this, new EventArgs<ICitation>(citation));
            }
            else if (SelectedIndices.Count > 1)
            {
                ICitation[] citations = SelectedIndices.Cast<int>().OrderBy(i => i).Select(GetCitationBySortedIndex).Where(c => c != null).ToArray();
                BunchSelected.Raise(this, new EventArgs<ICitation[]>(citations));
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            if (Columns.Count > 0 && ClientSize.Width > 0) Columns[0].Width = ClientSize.Width;
        }

        #endregion
    }
}
