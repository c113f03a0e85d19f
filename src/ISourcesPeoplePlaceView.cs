using FTM.UI.Common;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The links tab: the people and facts citing the selected citation.
    /// </summary>
    public interface ISourcesPeoplePlaceView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        void SelectPerson(IPerson person);

        void RefreshLinksList();

        void InvalidateLinksList();

        /// <summary>
        /// Shown while the links list is still being filled.
        /// </summary>
        void ShowLoadingMessage();
    }
}
