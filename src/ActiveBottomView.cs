namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The tab shown in the bottom view.
    /// </summary>
    public enum ActiveBottomView
    {
        /// <summary>
        /// None is the default value of zero, so an unset field reads as no tab.
        /// </summary>
        None,
        PeoplePlaces,
        Notes,
        Media
    }
}
