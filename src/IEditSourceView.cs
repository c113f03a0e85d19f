using FTM.UI.Common;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The edit pane of the selected citation.
    /// </summary>
    public interface IEditSourceView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        /// <summary>
        /// Called with null once the shown citation has been deleted.
        /// </summary>
        void DisplaySourceInformation(ICitation source);

        void UpdateMasterSourceList();

        void ReceiveFocus();
    }
}
