using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The notes tab of the selected citation.
    /// </summary>
    public interface ISourcesNotesView
    {
        /// <summary>
        /// force redisplays the note even when the citation has not changed.
        /// </summary>
        void DisplayNote(ICitation source, bool force);

        void ClearNotesList();
    }
}
