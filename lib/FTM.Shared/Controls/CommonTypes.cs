using System;

namespace FTM.UI.Common
{
    /// <summary>What changed when the program's settings changed (the data of "ProgramSettingsChanged").</summary>
    public class ProgramSettingsInfoChanged
    {
        /// <summary>The kinds of settings that changed.</summary>
        [Flags]
        public enum SettingsChanged
        {
            None = 0,
            /// <summary>Display choices (fonts, sizes, what is shown).</summary>
            Display = 1,
            /// <summary>The colour scheme.</summary>
            DisplayColors = 2,
            /// <summary>The colours of the lists (colour coding).</summary>
            fColors = 4,
            /// <summary>How labels (names, dates) are written.</summary>
            LabelDisplay = 8,
            /// <summary>How lists are sorted.</summary>
            SortOrder = 16,
        }
    }

    /// <summary>Constants of the program's shell.</summary>
    public static class Constants
    {
        /// <summary>The workspaces of the program, in the order of their menu and shortcut (Ctrl+1 ...).</summary>
        public enum Menus
        {
            Plan = 1,
            People = 2,
            Places = 3,
            Media = 4,
            Sources = 5,
            Publish = 6,
            WebSearch = 7,
        }
    }

    /// <summary>Which splitter tooltip is showing.</summary>
    public enum SliderTooltipType
    {
        None,
        OpenClosePanel,
        ResizeRightPanel,
        OpenCloseBottomPanel,
        ResizeBottomPanel,
    }

    /// <summary>What kind of object the notes of a <see cref="NotesEditor"/> belong to.</summary>
    public enum NoteOwner
    {
        /// <summary>A source citation.</summary>
        Source,
    }
}
