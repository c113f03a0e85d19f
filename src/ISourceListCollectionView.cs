/*
 * Declares what a citation list view offers its driver: loading citations with their sorted
 * citation texts and a title flag, selecting one, a wait state, and reacting to settings, media,
 * focus and repaint requests.
 */
using System.Collections.Generic;
using FTM.Data.Sort;
using FTM.UI.Common;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The list of the citations of the selected group.
    /// </summary>
    public interface ISourceListCollectionView
    {
        void Wait(bool wait);

        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);

        void OnMediaChanged(IList<IMedia> media);

        void LoadList(IList<ICitation> citations, IFtmCitationTextSortedList sorttedCitationText, bool bShowTitle);

        void SelectSourceItem(ICitation source);

        void ReceiveFocus();

        void Invalidate(bool invalidateChildren);
    }
}
