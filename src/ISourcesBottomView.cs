using FTM.UI.Common;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The bottom tabs of the Sources workspace: links, notes and media of the selected citation.
    /// </summary>
    public interface ISourcesBottomView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        void ReceiveFocus();

        void ShowHideTabs();

        /// <summary>
        /// Switches the bottom tabs to the links tab.
        /// </summary>
        void DisplayPeoplePlacesView();
    }
}
