using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace FTM.Shared
{
    /// <summary>Small helpers used all over the program.</summary>
    public static partial class Utils
    {
        /// <summary>Longest text a list shows for one item; longer texts are cut and end in "...".</summary>
        public const int MaxDisplayLength = 500;

        /// <summary>Name of the help file, next to the program.</summary>
        public const string HelpFileName = "FTM.chm";

        #region URLs

        /// <summary>
        /// Whether <paramref name="text"/> is a web address (http, https or ftp; "www.example.com" counts
        /// as http). <paramref name="uri"/> gets the address, or null.
        /// </summary>
        public static bool IsValidUrl(string text, out Uri uri)
        {
            uri = null;
            string s = text?.Trim();
            if (string.IsNullOrEmpty(s) || s.IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) >= 0) return false;
            if (!s.Contains("://"))
            {
                s = "http://" + s;
            }
            if (!Uri.TryCreate(s, UriKind.Absolute, out Uri candidate)) return false;
            bool web = candidate.Scheme == Uri.UriSchemeHttp || candidate.Scheme == Uri.UriSchemeHttps || candidate.Scheme == Uri.UriSchemeFtp;
            if (!web || (candidate.Host.IndexOf('.') < 0 && candidate.Host != "localhost")) return false;
            uri = candidate;
            return true;
        }

        /// <summary>Opens a web address in the user's browser; does nothing for text that is no address.</summary>
        public static void OpenUrlInBrowser(string url)
        {
            if (IsValidUrl(url, out Uri uri)) ShellOpen(uri.AbsoluteUri);
        }

        /// <summary>Opens a file or address with the system's opener; false when that failed.</summary>
        internal static bool ShellOpen(string target)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
                }
                else
                {
                    var psi = new ProcessStartInfo("xdg-open", "\"" + target.Replace("\"", "\\\"") + "\"") { UseShellExecute = false };
                    Process.Start(psi);
                }
                return true;
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException || ex is FileNotFoundException)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Warning, 0, "Could not open " + target, ex.Message);
                return false;
            }
        }

        #endregion

        /// <summary>Cuts a text to <see cref="MaxDisplayLength"/> characters for display ("..." marks the cut).</summary>
        public static string TruncateDisplayString(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            return text.Length <= MaxDisplayLength ? text : text.Substring(0, MaxDisplayLength) + "...";
        }

        /// <summary>Full path of the program's help file (which may be missing).</summary>
        public static string GetHelpFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
        }

        #region Instrumentation

        /// <summary>Kinds of instrumentation events (the event id of <see cref="InstrumentationTracer.TraceEvent"/>).</summary>
        public enum InstrumentationEventType
        {
            /// <summary>The user did something (a command, a navigation).</summary>
            UserAction = 4,
        }

        /// <summary>Writes the program's instrumentation events to the trace source "FTM.Instrumentation".</summary>
        public static class InstrumentationTracer
        {
            /// <summary>The trace source the events go to (configure its listeners in the app config).</summary>
            public static readonly TraceSource Source = new TraceSource("FTM.Instrumentation", SourceLevels.All);

            /// <summary>Writes one event; <paramref name="data"/>, when given, follows the message.</summary>
            public static void TraceEvent(TraceEventType eventType, int id, string message, object data = null)
            {
                if (data == null)
                {
                    Source.TraceEvent(eventType, id, message);
                }
                else
                {
                    Source.TraceEvent(eventType, id, "{0}: {1}", message, data);
                }
            }
        }

        #endregion
    }
}
