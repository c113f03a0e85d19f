/*
 * Holds the string names the program matches on: event broker topic names, command names and UI
 * extension site names. Each is a const whose value is the same text as its identifier. Matching
 * is by string, so changing a value changes which publishers, subscribers or handlers meet, even
 * when the identifier stays the same. Commands can only be constructed by a derived class, and the
 * sealed AppCommands has a private constructor, so neither is instantiated from outside. The
 * constants are reached by type name through either class.
 */
namespace FTM.Shared
{
    /// <summary>Names of the event broker topics; each value is its own name.</summary>
    public static class EventTopicNames
    {
        /// <summary>
        /// This topic is separate from MasterSourceDeleted: the strings differ, so a subscriber to
        /// one receives nothing published under the other.
        /// </summary>
        public const string BeforeMasterSourceDelete = "BeforeMasterSourceDelete";
        public const string FocusSourceListView = "FocusSourceListView";
        public const string FtmDatabaseClosing = "FtmDatabaseClosing";
        public const string GlobalRefresh = "GlobalRefresh";
        public const string ManyPersonsDeleted = "ManyPersonsDeleted";
        public const string MasterRepositoryAdded = "MasterRepositoryAdded";
        public const string MasterRepositoryChanged = "MasterRepositoryChanged";
        public const string MasterRepositoryDeleted = "MasterRepositoryDeleted";
        public const string MasterRepositoryReveal = "MasterRepositoryReveal";
        /// <summary>
        /// Added, Changed, Deleted and Reveal form one set of topics for master sources, as the
        /// MasterRepository topics above do for repositories; each of them is its own topic.
        /// </summary>
        public const string MasterSourceAdded = "MasterSourceAdded";
        public const string MasterSourceChanged = "MasterSourceChanged";
        public const string MasterSourceDeleted = "MasterSourceDeleted";
        public const string MasterSourceReveal = "MasterSourceReveal";
        public const string PersonAdded = "PersonAdded";
        public const string PersonDeleted = "PersonDeleted";
        public const string PersonNameChanged = "PersonNameChanged";
        public const string PersonSelected = "PersonSelected";
        public const string ProgramSettingsChanged = "ProgramSettingsChanged";
        public const string SourceCitationAdded = "SourceCitationAdded";
        public const string SourceCitationDeleted = "SourceCitationDeleted";
        public const string SourceCitationEdited = "SourceCitationEdited";
        public const string SourceFilterChanged = "SourceFilterChanged";
        public const string SourceFilterPersonSelected = "SourceFilterPersonSelected";
        public const string SourceFilterSelected = "SourceFilterSelected";
        public const string SourceIDCopied = "SourceIDCopied";
        public const string SourceLinkAdded = "SourceLinkAdded";
        public const string SourceLinkDeleted = "SourceLinkDeleted";
    }

    /// <summary>Names of the program's commands; each value is its own name.</summary>
    public class Commands
    {
        /// <summary>Hidden: only the derived name <see cref="AppCommands"/> and the constants are used.</summary>
        protected Commands() { }

        #region Sources workspace
        /// <summary>
        /// The Sources_ commands are different names from the unprefixed ones below, for example
        /// Sources_EditCitation versus EditSourceCitation, so a handler bound to one is not invoked
        /// for the other.
        /// </summary>
        public const string Sources_View = "Sources_View";
        public const string Sources_View_AllSourceCitations = "Sources_View_AllSourceCitations";
        public const string Sources_All = "Sources_All";
        public const string Sources_EditCitation = "Sources_EditCitation";
        public const string Sources_DeleteCitation = "Sources_DeleteCitation";
        public const string Sources_ReplaceCitation = "Sources_ReplaceCitation";
        public const string Sources_CopyCitation = "Sources_CopyCitation";
        public const string Sources_LinkCitation = "Sources_LinkCitation";
        public const string Sources_LinkMultipleCitations = "Sources_LinkMultipleCitations";
        #endregion

        #region Citations, master sources and repositories
        public const string AddSourceCitation = "AddSourceCitation";
        public const string EditSourceCitation = "EditSourceCitation";
        public const string ReplaceCitation = "ReplaceCitation";
        /// <summary>
        /// EditMasterSource and EditMasterSources, further down, are different strings and so
        /// different commands; a single trailing letter separates them.
        /// </summary>
        public const string AddMasterSource = "AddMasterSource";
        public const string EditMasterSource = "EditMasterSource";
        public const string DeleteMasterSource = "DeleteMasterSource";
        public const string EditMasterSources = "EditMasterSources";
        public const string AddRepository = "AddRepository";
        public const string EditRepository = "EditRepository";
        public const string DeleteRepository = "DeleteRepository";
        public const string EditMasterRepositories = "EditMasterRepositories";
        #endregion

        #region People
        public const string EditPerson = "EditPerson";
        public const string DeletePerson = "DeletePerson";
        #endregion
    }

    /// <summary>The program's command names under their other name (same constants as <see cref="Commands"/>).</summary>
    public sealed class AppCommands : Commands
    {
        /// <summary>
        /// With a private constructor on a sealed class, AppCommands can be neither created nor
        /// derived from. Its only members are the inherited constants, reached as, for example,
        /// AppCommands.EditPerson.
        /// </summary>
        private AppCommands() { }
    }

    /// <summary>Names of the UI extension sites of the shell; each value is its own name.</summary>
    public static class UISites
    {
        /// <summary>
        /// A site is looked up by this text, so it is found only when the same text was used to
        /// register it.
        /// </summary>
        public const string MainToolbar = "MainToolbar";
        public const string ViewMenu = "ViewMenu";
        public const string EndMenu = "EndMenu";
    }
}
