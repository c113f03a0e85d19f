using System;
using FTM.Data;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Source templates of the open tree (the <c>template</c> entries of the tree file).
    /// </summary>
    public static class SourceTemplateSelectionDialog
    {
        /// <summary>
        /// Formats a template id as the template's name.
        /// </summary>
        public class MySourceTypeFormatter : ICustomFormatter, IFormatProvider
        {
            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                // Only int arguments are template ids; with no open tree the name is empty, and
                // any other argument formats as its own text.
                return arg is int templateId ? FtmDatabase.Current?.GetTemplateName(templateId) ?? string.Empty : arg?.ToString();
            }

            public object GetFormat(Type formatType)
            {
                // Returning itself only for ICustomFormatter makes string.Format pass each
                // argument through Format above.
                return formatType == typeof(ICustomFormatter) ? this : null;
            }
        }
    }
}
