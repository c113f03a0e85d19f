namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The groups shown in the groups list; the first four are the indexes of its sort combo.
    /// </summary>
    public enum SourceListFilterType
    {
        All,
        MasterSource,
        Repository,
        LinkedPerson,
        /// <summary>
        /// History lies past the sort combo's four indexes.
        /// </summary>
        History
    }
}
