using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Shows the dialog that rates the evidence of a citation link.
    /// </summary>
    public class RateSourceController : WorkItemController
    {
        private EvidenceData _evidenceData;
        private string _title;

        /// <summary>
        /// Sets the rating to show and what it is the rating of.
        /// </summary>
        public void InitRateSourceView(EvidenceData evidenceData, string personName, IFact fact, string factLabel)
        {
            _evidenceData = evidenceData;
            // The title reads the person name, a colon, the fact label, then the fact as it
            // formats itself.
            _title = string.Format("{0}: {1} {2}", personName, factLabel, fact);
        }

        public override void Run()
        {
            using (var view = new RateSourceView(_evidenceData, _title))
            {
                // Only an accepted dialog replaces the rating; after a cancel, GetEvidenceData
                // returns the one given to InitRateSourceView.
                if (view.ShowModal(WorkItem))
                {
                    _evidenceData = view.GetEvidenceData();
                }
            }
            // The work item ends once the dialog closes, accepted or not.
            WorkItem.Terminate();
        }

        /// <summary>
        /// The rating: the edited one when the dialog was accepted, else the one given.
        /// </summary>
        public EvidenceData GetEvidenceData()
        {
            return _evidenceData;
        }
    }
}
