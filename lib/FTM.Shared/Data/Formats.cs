using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FTM.Data.Model;
using TaldaTor.Shared.Interfaces;

namespace TaldaTor.Shared.Interfaces
{
    /// <summary>Base of the format providers; keeps a cache of formatted texts per item.</summary>
    public abstract class FormatInfo : IFormatProvider
    {
        /// <summary>
        /// Bumping the generation stops a text that was computed before a removal from being stored
        /// after it, where it would outlive the change.
        /// </summary>
        private static readonly object _cacheLock = new object();
        private static long _generation;
        private static readonly Dictionary<object, Dictionary<string, string>> _cache =
            new Dictionary<object, Dictionary<string, string>>(new ReferenceComparer());

        /// <summary>
        /// Keys match by identity. RuntimeHelpers.GetHashCode ignores overrides, so an item whose
        /// Equals or hash changes after edits still finds its entry, and distinct but equal items
        /// keep separate texts.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);
            int IEqualityComparer<object>.GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }

        /// <inheritdoc/>
        public virtual object GetFormat(Type formatType) => formatType.IsInstanceOfType(this) ? this : null;

        /// <summary>The cached text of an item in a format, computed and kept when absent.</summary>
        internal static string GetCached(object item, string format, Func<string> compute)
        {
            long generation;
            lock (_cacheLock)
            {
                if (_cache.TryGetValue(item, out var texts) && texts.TryGetValue(format, out var text)) return text;
                // The generation is read under the same lock as the miss, so any removal after
                // this point is noticed when storing.
                generation = _generation;
            }

            // Computed outside the lock, so compute may use the cache itself. Two threads can
            // compute the same text, and the later store wins.
            string result = compute();
            lock (_cacheLock)
            {
                // Keep it only when nothing was forgotten meanwhile (it could be out of date).
                if (generation == _generation)
                {
                    if (!_cache.TryGetValue(item, out var texts)) _cache[item] = texts = new Dictionary<string, string>();
                    texts[format] = result;
                }
            }
            return result;
        }

        /// <summary>Forgets the cached texts of one item.</summary>
        internal static void RemoveFromCache(object item)
        {
            lock (_cacheLock)
            {
                _generation++;
                _cache.Remove(item);
            }
        }

        /// <summary>Forgets the cached texts of every item of type T.</summary>
        public static void RemoveFromCache<T>()
        {
            lock (_cacheLock)
            {
                _generation++;
                // The keys are copied first because removing entries while enumerating Keys
                // throws. OfType also matches items whose types derive from or implement T.
                foreach (var key in _cache.Keys.OfType<T>().Cast<object>().ToList())
                {
                    _cache.Remove(key);
                }
            }
        }
    }

    /// <summary>Format provider for fact types (their label).</summary>
    public class FactTypeFormatInfo : FormatInfo
    {
        /// <summary>The shared instance.</summary>
        public static FactTypeFormatInfo Default { get; } = new FactTypeFormatInfo();
    }

    /// <summary>A fact's date: its text and a sort key parsed from it.</summary>
    public sealed class FactDate : IComparable<FactDate>
    {
        private static readonly string[] _months = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };
        /// <summary>Parses a date text such as "12 Mar 1850", "abt 1850" or "1850-03-12".</summary>
        public FactDate(string text)
        {
            Text = text ?? string.Empty;
            SortKey = Parse(Text);
        }

        /// <summary>The date as written.</summary>
        public string Text { get; }
        /// <summary>yyyymmdd (unknown parts 0); 0 when no year was found.</summary>
        public int SortKey { get; }

        private static int Parse(string text)
        {
            // An ISO date wins: "1850-03-12" gives 18500312 and "1850-03" gives 18500300.
            // Three-digit years are accepted.
            var iso = Regex.Match(text, @"\b(\d{3,4})-(\d{1,2})(?:-(\d{1,2}))?\b");
            if (iso.Success)
            {
                int d = iso.Groups[3].Success ? int.Parse(iso.Groups[3].Value) : 0;
                return int.Parse(iso.Groups[1].Value) * 10000 + int.Parse(iso.Groups[2].Value) * 100 + d;
            }

            // The first standalone three- or four-digit number is the year. Without one the key is
            // 0, which FactDateComparer sorts last.
            var year = Regex.Match(text, @"\b\d{3,4}\b");
            if (!year.Success)
            {
                return 0;
            }

            int month = 0;
            var name = Regex.Match(text, @"\b([A-Za-z]{3})[A-Za-z]*\b");
            // The first word whose first three letters name a month sets it, so "abt" is passed
            // over and "March" gives 3.
            while (name.Success && month == 0)
            {
                month = Array.IndexOf(_months, name.Groups[1].Value.ToLowerInvariant()) + 1;
                name = name.NextMatch();
            }

            var day = Regex.Match(text, @"\b\d{1,2}\b");
            // "12 Mar 1850" gives 18500312 and "abt 1850" gives 18500000. The day is the first
            // standalone one- or two-digit number, used only when a month name was found.
            return int.Parse(year.Value) * 10000 + month * 100 + (month > 0 && day.Success ? int.Parse(day.Value) : 0);
        }

        /// <inheritdoc/>
        public int CompareTo(FactDate other) => other == null ? -1 : SortKey.CompareTo(other.SortKey);
        /// <inheritdoc/>
        public override string ToString() => Text;
    }
}

namespace TaldaTor.Shared
{
    /// <summary>Orders facts by date; facts without a (parsable) date come last.</summary>
    public class FactDateComparer : IComparer<IFact>
    {
        /// <inheritdoc/>
        public int Compare(IFact x, IFact y)
        {
            int kx = x?.Date?.SortKey ?? 0;
            int ky = y?.Date?.SortKey ?? 0;
            if (kx == 0 || ky == 0)
            {
                // An undated side sorts after a dated one, and two undated facts compare equal;
                // e.g. kx = 0 and ky = 18500312 give 1.
                return (kx == 0 ? 1 : 0) - (ky == 0 ? 1 : 0);
            }
            return kx.CompareTo(ky);
        }
    }
}

namespace TaldaTor.Shared.Data
{
    /// <summary>Gets ids out of ids, data objects or nothing.</summary>
    public static class ID
    {
        /// <summary>The id, or None for null.</summary>
        public static SourceID Get(SourceID? id) => id ?? SourceID.None;
        /// <summary>The id (SourceID or RepositoryID) of an id, a number, a citation, master source or repository; None otherwise.</summary>
        public static T Get<T>(object item) where T : struct
        {
            object id;
            switch (item)
            {
                // An item that already is a T is returned as it is. A null item matches no case
                // and gives default.
                case T same: return same;
                case ICitation citation: id = citation.ID; break;
                case IMasterSource master: id = master.ID; break;
                case IRepository repository: id = repository.ID; break;
                // A plain number is wrapped only into the id type asked for.
                case int number when typeof(T) == typeof(SourceID): id = new SourceID(number); break;
                case int number when typeof(T) == typeof(RepositoryID): id = new RepositoryID(number); break;
                default: id = null; break;
            }
            // An id of a type other than T, such as a repository's id when a SourceID is asked
            // for, gives default.
            return id is T result ? result : default;
        }
    }

    /// <summary>Format provider for texts that may be rich; output here is always plain text.</summary>
    public class RtfFormatInfo : FormatInfo, ICloneable
    {
        /// <summary>Formatting options (kept as flags; the text is plain).</summary>
        [Flags]
        public enum FormatOptions
        {
            /// <summary>None.</summary>
            None = 0,
            /// <summary>Plain text only.</summary>
            DisableRichText = 1,
            /// <summary>Mark linked citations.</summary>
            ShowLinkStatus = 2,
            /// <summary>Number footnotes.</summary>
            FootnoteNumber = 4,
            /// <summary>Start with a paragraph.</summary>
            IncludeStartParagraph = 8,
            /// <summary>Bold first name.</summary>
            BoldNameFirst = 16,
            /// <summary>Italic names.</summary>
            ItalicizedNames = 32,
            /// <summary>Best of the template's format variations.</summary>
            UseBestFormatFromVariations = 64
        }

        /// <summary>Options.</summary>
        public FormatOptions Options { get; set; } = FormatOptions.ShowLinkStatus | FormatOptions.FootnoteNumber
            | FormatOptions.IncludeStartParagraph | FormatOptions.ItalicizedNames | FormatOptions.UseBestFormatFromVariations;
        /// <summary>A copy.</summary>
        public virtual object Clone() => MemberwiseClone();
    }

    /// <summary>Formats citations: "FRN" full reference note, "SLE" the citation's own part.</summary>
    public class CitationFormatInfo : RtfFormatInfo
    {
        /// <summary>The shared instance (clone it before changing it).</summary>
        public static CitationFormatInfo Default { get; } = new CitationFormatInfo();
        /// <summary>Format used by ICitation.ToString(IFormatProvider).</summary>
        public string DefaultFormat { get; set; } = "FRN";
        /// <summary>Formats a citation ("FRN" or "SLE"; null/empty means <see cref="DefaultFormat"/>).</summary>
        public string Format(ICitation citation, string format)
        {
            // A null or empty format means DefaultFormat.
            switch (string.IsNullOrEmpty(format) ? DefaultFormat : format)
            {
                case "FRN":
                    // A stored footnote wins over the composed note. It may be RTF, so only its
                    // plain text is returned.
                    if (!string.IsNullOrWhiteSpace(citation.Footnote))
                    {
                        return RtfText.ToPlain(citation.Footnote).Trim();
                    }
                    // The citation text and the link are added only when the citation's flags ask
                    // for them.
                    return FormatReferenceNote(citation.Master, citation.Location,
                        (citation.Info & CitationInfo.FootnoteUseDetailText) != 0 ? citation.CitationText : null,
                        (citation.Info & CitationInfo.FootnoteUseLink) != 0 ? citation.Url : null);
                case "SLE":
                    return Join("; ", citation.Location, citation.CitationText);
                default:
                    throw new FormatException("Unknown citation format: " + format);
            }
        }

        /// <summary>
        /// Composes a reference note: master source author, title, publisher (", "), then "; " location,
        /// citation text and web link (each when not empty), ending with ".".
        /// </summary>
        public string FormatReferenceNote(IMasterSource master, string location, string citationText, string url)
        {
            string head = Join(", ", master?.Author, master?.Title, master?.Publisher);
            string note = Join("; ", head, location, citationText, url);
            // E.g. author "Smith", title "Census" and location "p. 4" give "Smith, Census; p. 4.".
            // An empty note stays empty.
            return note.Length == 0 || note.EndsWith(".") ? note : note + ".";
        }

        /// <summary>
        /// Blank parts are left out and the rest trimmed, so no doubled separators appear. All
        /// blank parts give "".
        /// </summary>
        private static string Join(string separator, params string[] parts) =>
            string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
    }

}

namespace FTM.Data.Model
{
    /// <summary>Plain text of an RTF string (plain strings are returned as they are).</summary>
    internal static class RtfText
    {
        private static readonly HashSet<string> _skipped = new HashSet<string>
            { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "generator", "listtable", "listoverridetable" };
        private static readonly Encoding _ansi = Encoding.GetEncoding(1252);
        /// <summary>Converts.</summary>
        public static string ToPlain(string text)
        {
            // Only text that starts with {\rtf, after leading white space, is parsed. Null gives
            // an empty string.
            if (text == null || !text.TrimStart().StartsWith(@"{\rtf"))
            {
                return text ?? string.Empty;
            }

            var sb = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            int ucSkip = 1, pendingSkip = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '{') { skip.Push(skipping); continue; }
                // Leaving a group restores the skipping state it started with. A stray '}' with
                // nothing open clears skipping.
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
                // Raw line breaks are not content in RTF; breaks come only from \par and \line.
                if (c == '\r' || c == '\n') continue;
                if (c != '\\') { if (pendingSkip > 0) pendingSkip--; else if (!skipping) sb.Append(c); continue; }

                if (++i >= text.Length) break;
                c = text[i];
                if (c == '\\' || c == '{' || c == '}') { if (!skipping) sb.Append(c); continue; }
                // \* marks the rest of the group as an ignorable destination.
                if (c == '*') { skipping = true; continue; }
                if (c == '\'')
                {
                    if (pendingSkip > 0) pendingSkip--;
                    else if (i + 2 < text.Length && !skipping)
                        sb.Append(_ansi.GetString(new[] { (byte)Convert.ToInt32(text.Substring(i + 1, 2), 16) }));
                    // Moves past both hex digits, whether or not the byte was written.
                    i += 2;
                    continue;
                }
                // Other control symbols, such as \~ or \-, are dropped.
                if (!char.IsLetter(c)) continue;

                int start = i;
                while (i < text.Length && char.IsLetter(text[i])) i++;
                string word = text.Substring(start, i - start);
                int numStart = i;
                if (i < text.Length && text[i] == '-') i++;
                while (i < text.Length && char.IsDigit(text[i])) i++;
                string number = text.Substring(numStart, i - numStart);
                // One space after a control word is its delimiter and is consumed; otherwise step
                // back so the loop's i++ lands on the next character.
                if (i >= text.Length || text[i] != ' ') i--;

                // Listed destinations mute the rest of their group, nested groups included, since
                // '{' pushes the current state.
                if (_skipped.Contains(word)) skipping = true;
                else if (skipping) continue;
                else if (word == "par" || word == "line") sb.Append('\n');
                else if (word == "tab") sb.Append('\t');
                else if (word == "uc" && int.TryParse(number, out int count)) ucSkip = count;
                else if (word == "u" && int.TryParse(number, out int code))
                {
                    sb.Append((char)(code < 0 ? code + 65536 : code));
                    pendingSkip = ucSkip;
                }
            }
            // Trailing breaks from a final \par are removed.
            return sb.ToString().TrimEnd('\n');
        }
    }
}
