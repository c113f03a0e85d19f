using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The dialog that links citations to facts of a person.
    /// </summary>
    public interface ISourceLinkToPersonPlaceDialog
    {
        /// <summary>
        /// A list, so several citations can be linked in one pass.
        /// </summary>
        IList<ICitation> Source { get; set; }

        IPerson Person { get; set; }

        IFact Fact { get; set; }
    }
}
