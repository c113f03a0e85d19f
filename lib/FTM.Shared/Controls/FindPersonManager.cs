using System.Threading;
using System.Threading.Tasks;
using FTM.Data.Sort;

namespace FTM.Shared.Controls
{
    /// <summary>The screen a <see cref="FindPersonManager"/> reports to (called on the thread that started the search).</summary>
    public interface ISearchUIInterface
    {
        /// <summary>A search found the person at this sorted index (-1: none).</summary>
        void SearchResult(int index);
        /// <summary>A search starts.</summary>
        void BeginSearch();
        /// <summary>A search ended (found, not found or cancelled).</summary>
        void EndSearch();
    }

    /// <summary>Finds a person by name prefix in a sorted people list in the background, one search at a time.</summary>
    public class FindPersonManager
    {
        private readonly ISearchUIInterface _ui;
        private CancellationTokenSource _cancel;

        /// <summary>Creates the manager reporting to <paramref name="ui"/>.</summary>
        public FindPersonManager(ISearchUIInterface ui)
        {
            _ui = ui;
        }

        /// <summary>
        /// Cancels the running search and searches <paramref name="list"/> for the first name starting with
        /// <paramref name="text"/> ("Surname, Given" when <paramref name="reverse"/>). BeginSearch, SearchResult
        /// (unless cancelled) and EndSearch are called on the calling (UI) thread.
        /// </summary>
        public async Task SearchAsync(IFtmPersonSortedList list, string text, bool reverse)
        {
            Cancel();
            if (list == null || string.IsNullOrEmpty(text)) return;
            var cancel = new CancellationTokenSource();
            _cancel = cancel;
            _ui.BeginSearch();
            try
            {
                int index = await Task.Run(() => list.FindFirstIndexAmongName(text, reverse), cancel.Token);
                if (!cancel.IsCancellationRequested) _ui.SearchResult(index);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                if (_cancel == cancel) _cancel = null;
                cancel.Dispose();
                _ui.EndSearch();
            }
        }

        /// <summary>Cancels the running search, if any: its result is not reported.</summary>
        public void Cancel()
        {
            _cancel?.Cancel();
        }
    }
}
