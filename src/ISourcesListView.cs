using TaldaTor.Shared.Interfaces;
using FTM.UI.Common;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The groups list of the Sources workspace: all citations, master sources, repositories and linked people.
    /// </summary>
    public interface ISourcesListView
    {
        /// <summary>Whether the colour column for linked people is shown.</summary>
        bool ShowColorCodingColumn { get; }

        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        void RepaintSourceList();

        void RefreshSourceList(int index, bool bForced);

        void SetSourceListFilterType(SourceListFilterType filterType, bool bForced);

        /// <summary>
        /// Brings the given master source into view in the groups list.
        /// </summary>
        void RevealMasterSource(IMasterSource masterSource);

        /// <summary>
        /// Brings the given repository into view in the groups list.
        /// </summary>
        void RevealRepository(IRepository repository);

        void ReceiveFocus();

        void ResetSelectedIndexes();
    }
}
