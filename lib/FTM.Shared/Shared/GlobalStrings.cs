/*
 * Fixed interface texts, each returned as a literal by a read-only property. Texts with braced
 * placeholders are meant for string.Format, and callers must pass at least as many arguments as
 * the highest placeholder index plus one. Some properties return the same text. They are still
 * separate members, so one can be changed without touching the other.
 */
namespace FTM.Shared
{
    /// <summary>Texts the program shows. Format strings name their placeholders in the comments.</summary>
    public static class GlobalStrings
    {
        #region Words and labels
        /// <summary>
        /// Source and SourceLabel return the same text. Callers choose between them by where the
        /// word is used.
        /// </summary>
        public static string Source => "Source";
        public static string SourceLabel => "Source";
        public static string SourcesLabel => "Sources";
        public static string Repository => "Repository";
        public static string Person => "Person";
        public static string MasterRepositoriesTitle => "Repositories";
        public static string SourceGroups => "Source groups";
        public static string CategoryAll => "All";
        public static string ColorColumnHeader => "Color";
        public static string ComboOptionNone => "<None>";
        public static string RepositoryNone => "No repository";
        public static string SourceListUnlinked => "(Unlinked citations)";
        public static string Preferred => "Preferred";
        public static string CtrlPlus => "Ctrl+";
        /// <summary>
        /// A single space rather than an empty string.
        /// </summary>
        public static string WindowTitleBlank => " ";
        public static string Unlink => "Unlink";
        public static string GoTo => "Go to";
        /// <summary>Prefix of the link dialog's title; the citation follows.</summary>
        public static string LinkTo => "Link to: ";
        #endregion

        #region Menu texts ({0}: what the command acts on)
        /// <summary>
        /// For example, string.Format(AddItem, "Source") gives "Add Source". EditCombined,
        /// DeleteCombined and ManageCombined follow the same pattern with one argument.
        /// </summary>
        public static string AddItem => "Add {0}";
        public static string EditCombined => "Edit {0}";
        public static string DeleteCombined => "Delete {0}";
        public static string ManageCombined => "Manage {0}";
        public static string GoToDest => "Go to {0}";
        public static string UnlinkSourceFrom => "Unlink source from {0}";
        public static string AddSource => "Add a new source";
        public static string EditSource => "Edit the selected source";
        /// <summary>
        /// Same text as DeleteSourceItemTitle, but kept as a separate member.
        /// </summary>
        public static string Sources_DeleteSourceCitation => "Delete Source Citation";
        public static string Sources_DeleteMultipleSourceCitation => "Delete Source Citations";
        public static string Sources_CopySourceCitation => "Copy Source Citation";
        #endregion

        #region Tab texts and directions
        /// <summary>{0}: owner kind ("Source").</summary>
        public static string TabNotesToolTip => "{0} notes";
        /// <summary>{0}: owner kind ("Source"); {1}: a suffix such as a count, may be empty.</summary>
        public static string TabMediaToolTip => "{0} media{1}";
        /// <summary>
        /// The note and media directions are plain text with no placeholders, so they are used as
        /// they are.
        /// </summary>
        public static string AddSourceNoteDirections => "Type a note about this source citation here. It is saved when you leave the box.";
        public static string AddSourceMediaDirections => "Media items attached to this source citation are listed here. Double-click one to open it.";
        /// <summary>{0}: name line; {1}: (empty); {2}: birth line; {3}: marriage line(s); {4}: death.</summary>
        public static string PersonListToolTip => "{0}{1}Birth: {2}Marriage: {3}Death: {4}";
        #endregion

        #region Splitter tooltips
        public static string TT_OpenCloseLeftPanel => "Click to open or close the left panel";
        public static string TT_SizeRightPanel => "Drag to resize the right panel";
        public static string TT_OpenCloseBottomPanel => "Click to open or close the bottom panel";
        public static string TT_SizeBottomPanel => "Drag to resize the bottom panel";
        #endregion

        #region History entries
        public static string History_SourceAdded => "Source citation added";
        public static string History_SourceChanged => "Source citation changed";
        public static string History_SourceLinkAdded => "Source citation linked";
        public static string History_SourceLinkDeleted => "Source citation unlinked";
        #endregion

        #region Questions and warnings
        /// <summary>
        /// DeleteSourceItemConfirmation puts a blank line (two CRLFs) between the question and the
        /// citation text.
        /// </summary>
        public static string DeleteSourceItemTitle => "Delete Source Citation";
        /// <summary>{0}: the citation's text.</summary>
        public static string DeleteSourceItemConfirmation => "Are you sure you want to delete this source citation and all its links?\r\n\r\n{0}";
        public static string DeleteSourceCitationsQuestionTitle => "Delete the selected source citations?";
        /// <summary>{0}: number of citations.</summary>
        public static string DeleteSourceCitationsQuestionFormat => "{0} source citations and all their links to people and facts will be deleted. This cannot be undone.";
        public static string UnlinkSourcePersonPlaceTitle => "Unlink Source Citation";
        /// <summary>{0}: the citation text (with leading line breaks); {1}: fact type; {2}: person.</summary>
        public static string DeleteSourceLinkConfirmation => "Are you sure you want to unlink this source citation{0}\r\rfrom the {1} fact of {2}?";
        /// <summary>
        /// OK and Cancel are named in the text, so it is meant for a box with those two buttons.
        /// </summary>
        public static string SourceEmptyWarningMessage => "This source citation has no source and no detail. Click OK to delete it, or Cancel to keep it.";
        public static string SourceFootnoteResetTitle => "Reset Reference Note";
        public static string SourceFootnoteResetText => "Replace the edited reference note with the one built from the source citation?";
        public static string RemoveUnlinkedCitationCaption => "Delete Unlinked Source Citation";
        public static string RemoveUnlinkedCitationMessage => "This source citation is no longer linked to anything. Do you want to delete it?";
        public static string UnableToLinkSourceItem => "Unable to Link Source Citation";
        /// <summary>{0}: the citation(s); {1}: the person.</summary>
        public static string HasAlreadyBeenLinkedTo => "{0} has already been linked to these facts of {1}:";
        #endregion
    }
}
