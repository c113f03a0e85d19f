using Microsoft.Practices.SmartClient.Library;

using TaldaTor.Shared.Interfaces;

using FTM.Shared;

namespace FTM.UI.SourceModule
{
	/// <summary>
	/// Supplies data to WorkSpace.Controls.SourceCollectionView
	/// </summary>
	public class SourceCollectionViewPresenter : Presenter<ISourceCollectionView>
    {
    }
}
