namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The four-pane layout of the Sources workspace.
    /// </summary>
    public interface ISourceCollectionView
    {
    }
}
