/*
 * Helpers shared across the program: raising events, letting tasks run unwatched while tracing
 * their faults, cutting text down for tooltips, selecting one row of a list view, and turning RTF
 * into plain text. The RTF reader is one pass over the characters. It keeps a stack of skip flags,
 * one per open group, and a count of fallback characters still to drop after each Unicode escape.
 * It decodes hex escapes through a static encoding that is resolved once.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>Extension methods used all over the program.</summary>
    public static class Extensions
    {
        /// <summary>Most lines a tooltip shows; the rest is cut and marked with "...".</summary>
        public const int MaxToolTipLines = 20;

        /// <summary>Raises the event when it has subscribers.</summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            // The handler is a parameter, so the invocation list is fixed when the call is made.
            // With no subscribers the handler is null and nothing is called.
            handler?.Invoke(sender, e);
        }

        /// <summary>Lets a task run on without waiting for it; its exception, if any, is observed and traced.</summary>
        public static void Forget(this Task task)
        {
            // The continuation runs only when the task faults, on the thread that completes it.
            // Reading t.Exception marks the fault as observed, and GetBaseException unwraps the
            // AggregateException down to its innermost error. A null task is ignored.
            task?.ContinueWith(
                t => Utils.InstrumentationTracer.TraceEvent(TraceEventType.Error, 0, "Background task failed", t.Exception?.GetBaseException().Message),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Tooltip text: trimmed, at most <see cref="MaxToolTipLines"/> lines, never null.</summary>
        public static string ToToolTip(this string text)
        {
            // Null, empty and whitespace-only text all become an empty string.
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            // CRLF is turned into LF before splitting, so both line-break styles count as one
            // break each. For example, 25 lines become the first 20 lines plus a 21st line reading
            // "...".
            string[] lines = text.Trim().Replace("\r\n", "\n").Split('\n');
            if (lines.Length <= MaxToolTipLines) return string.Join(Environment.NewLine, lines);
            return string.Join(Environment.NewLine, lines, 0, MaxToolTipLines) + Environment.NewLine + "...";
        }

        /// <summary>Selects and focuses item <paramref name="index"/> of a list (only that one) and scrolls to it.</summary>
        public static void SelectItemByIndex(this ListView listView, int index)
        {
            // A virtual list keeps no items of its own, so its size comes from VirtualListSize. An
            // index outside the range returns at once and leaves the current selection as it is.
            int count = listView.VirtualMode ? listView.VirtualListSize : listView.Items.Count;
            if (index < 0 || index >= count) return;
            // Clearing first means only this row stays selected, even when the list allows more
            // than one.
            listView.SelectedIndices.Clear();
            listView.SelectedIndices.Add(index);
            listView.FocusedItem = listView.Items[index];
            listView.EnsureVisible(index);
        }

        #region RTF

        /// <summary>
        /// Code page 1252 may not be available on every runtime. Code page 28591 is the fallback,
        /// so the static initializer does not throw.
        /// </summary>
        private static readonly Encoding Ansi = GetAnsiEncoding();

        private static Encoding GetAnsiEncoding()
        {
            try { return Encoding.GetEncoding(1252); }
            catch (Exception) { return Encoding.GetEncoding(28591); }
        }

        /// <summary>The plain text of an RTF text; a text that is no RTF is returned as it is.</summary>
        public static string RtfToText(this string rtf)
        {
            // Only text that starts with "{\rtf" after leading whitespace is parsed. Null or any
            // other text comes back unchanged.
            if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal)) return rtf;
            var text = new StringBuilder();
            // On '{' the current skip flag is pushed, and on '}' it is restored. Skipping that
            // starts inside a group therefore ends with that group. A stray '}' with an empty
            // stack sets skip to false.
            var skipDepths = new System.Collections.Generic.Stack<bool>();
            bool skip = false;
            int ucSkip = 1, pendingSkip = 0;
            string s = rtf.TrimStart();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '{')
                {
                    skipDepths.Push(skip);
                    continue;
                }
                if (c == '}')
                {
                    skip = skipDepths.Count > 0 && skipDepths.Pop();
                    continue;
                }
                // Raw line breaks in RTF are not text. Only \par, \line and \tab produce
                // whitespace.
                if (c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    if (pendingSkip > 0) { pendingSkip--; continue; }
                    if (!skip) text.Append(c);
                    continue;
                }
                // A backslash that is the last character ends the parse.
                if (++i >= s.Length) break;
                c = s[i];
                if (c == '\\' || c == '{' || c == '}')
                {
                    if (!skip) text.Append(c);
                    continue;
                }
                // \* marks an ignorable destination. Everything up to the close of the current
                // group is dropped.
                if (c == '*') { skip = true; continue; }
                if (c == '~') { if (!skip) text.Append('\u00A0'); continue; }
                if (c == '\'')
                {
                    // \'hh is one byte in hex, decoded through Ansi; for example, \'41 gives byte
                    // 0x41, which is 'A'. A hex escape also uses up a pending fallback character.
                    // i moves past the two digits even when they don't parse.
                    if (i + 2 < s.Length && int.TryParse(s.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out int code))
                    {
                        if (pendingSkip > 0) pendingSkip--;
                        else if (!skip) text.Append(Ansi.GetString(new[] { (byte)code }));
                    }
                    i += 2;
                    continue;
                }
                // Any other one-character control symbol is dropped.
                if (!char.IsLetter(c))
                {
                    continue; // other control symbols: \- \_ \| ...
                }
                // A control word is its letters followed by an optional signed number. If there is
                // no number, TryParse fails and param is 0.
                int start = i;
                while (i < s.Length && char.IsLetter(s[i])) i++;
                string word = s.Substring(start, i - start);
                int numStart = i;
                if (i < s.Length && (s[i] == '-' || char.IsDigit(s[i]))) i++;
                while (i < s.Length && char.IsDigit(s[i])) i++;
                int.TryParse(s.Substring(numStart, i - numStart), out int param);
                // If a space ends the word, i stays on it and the loop's i++ consumes it.
                // Otherwise i is stepped back so the next character is read again. For example, in
                // "\par}" the '}' is still handled.
                if (i >= s.Length || s[i] != ' ') i--; // the delimiting space belongs to the word
                switch (word)
                {
                    case "par": case "line": if (!skip) text.Append(Environment.NewLine); break;
                    case "tab": if (!skip) text.Append('\t'); break;
                    case "uc": ucSkip = param; break;
                    case "u":
                        if (!skip) text.Append((char)(param < 0 ? param + 65536 : param));
                        pendingSkip = ucSkip;
                        break;
                    // These destinations hold no body text. Their whole group is skipped.
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict":
                    case "header": case "footer": case "object":
                        skip = true;
                        break;
                }
            }
            // Trailing line breaks are trimmed, such as the one added by a final \par.
            return text.ToString().TrimEnd('\r', '\n');
        }

        #endregion
    }
}
