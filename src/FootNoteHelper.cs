using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Puts a plain-text reference note into the footnote box.
    /// </summary>
    public static class FootNoteHelper
    {
        /// <summary>
        /// Replaces the box's content with the text, in the regular style.
        /// </summary>
        /// <param name="text">the plain text of the note</param>
        /// <param name="richTextBox">the footnote box</param>
        /// <param name="changeFontStyle">applies a style to the box's selection without saving</param>
        public static void SetFootnoteWithText(string text, RichTextBox richTextBox, Action<FontStyle> changeFontStyle)
        {
            // Clearing first makes the regular font set on the empty selection apply to the text
            // that is set afterwards.
            richTextBox.Clear();
            richTextBox.SelectionFont = new Font(richTextBox.Font, FontStyle.Regular);
            // Null text leaves the box empty.
            richTextBox.Text = text ?? string.Empty;
        }
    }
}
