using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The media tab of the selected citation.
    /// </summary>
    public interface ISourcesMediaView
    {
        /// <summary>
        /// Whether the media tab is the one currently in view.
        /// </summary>
        bool IsViewActive { get; }

        void DisplayMedia(ICitation citation);
    }
}
