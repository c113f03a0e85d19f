/*
 * Presenter for the dialog that links citations to a person's facts. LoadPeople gets the sorted
 * person list from the data service's person manager without blocking, and records whether a
 * reverse-name order is in use. Cancel works through the token source that LoadPeople creates.
 * AttachSourceToPersonFacts pairs every citation with every fact and skips any citation whose ID a
 * fact already holds. It resets each new link's evidence to defaults, stores the person in root
 * work item state and publishes the pairs it attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Shared;
using System.Threading.Tasks;
using System.Threading;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Data.Commands.Sources;
using FTM.Data.Commands.CommandCreators;
using TaldaTor.Shared.Interfaces;


namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Presenter for link to person dialog.
    /// </summary>
    public class SourceLinkToPersonPlaceDialogPresenter : Presenter<ISourceLinkToPersonPlaceDialog>
    {
        /// <summary>Token source for cancel asynchronous operations.</summary>
        private CancellationTokenSource _cancelSource;

        /// <summary>Flag showing that reverse name used.</summary>
        private bool _isReverseNameUsed;


        /// <summary>
        /// Fired on link sources to facts
        /// </summary>
        [EventPublication("SourceLinkAdded", PublicationScope.Global)]
        public event EventHandler<EventArgs<IList<System.Tuple<ICitationContainer, ICitation>>>> SourceLinkAdded;

        /// <summary>
        /// Fired on add new source
        /// </summary>
        [EventPublication("SourceLinksAdded")]
        public event EventHandler<EventArgs<ICitation>> SourceLinksAdded;

        /// <summary>
        /// Gets <see cref="IFtmPersonSortedList"/> using async method.
        /// </summary>
        /// <returns>Task, that returns the sorted person list.</returns>
        public Task<IFtmPersonSortedList> LoadPeople()
        {
            // The cast requires People to be an FtmPersonManager; any other implementation throws
            // InvalidCastException here.
            var ftmPersonManager = (FtmPersonManager)WorkItem.Services.Get<IDataService>().People;
            var task = ftmPersonManager.GetSorted();
            var sortUsed = ftmPersonManager.GetCurrentSortedOrder();
            // Either of the two reverse-name orders sets the flag, which reflects the order at the
            // most recent LoadPeople call.
            _isReverseNameUsed = sortUsed.Item1 == FtmPersonSortOrder.NameReverse || sortUsed.Item1 == FtmPersonSortOrder.NameReverseRinGigCom;

            // Each call replaces the token source, so Cancel affects only the latest load.
            _cancelSource = new CancellationTokenSource();

            // The token cancels only this continuation, not GetSorted; if cancelled before the
            // continuation runs, the returned task ends Canceled.
            return task.ContinueWith(t =>
            {
                IFtmPersonSortedList result = null;
                // A faulted or cancelled load gives null instead of rethrowing, so callers must
                // check the result for null.
                if (t.Status == TaskStatus.RanToCompletion)
                    result = t.Result;

                return result;
            }, _cancelSource.Token);
        }
    
        /// <summary>
        /// Cancel asynchronous operation.
        /// </summary>
        public void Cancel()
        {
            // Does nothing if LoadPeople was never called.
            _cancelSource?.Cancel();
        }

        /// <summary>
        /// In reverse-name format arranging of the displaying names.
        /// </summary>
        public bool IsReverseNameUsed
        {
            get { return _isReverseNameUsed; }
        }

        /// <summary>
        /// Contains last linked person.
        /// </summary>
        public IPerson LastLinkedPerson
        {
            // Kept in root work item state so it outlives this dialog; the as-cast gives null when
            // unset.
            get { return WorkItem.RootWorkItem.State["LastPersonLinked"] as IPerson; }
            private set { WorkItem.RootWorkItem.State["LastPersonLinked"] = value; }
        }

        internal void AttachSourceToPersonFacts(IPerson person, IList<IFact> facts, IList<ICitation> sources)
        {
            var citations = new List<System.Tuple<ICitationContainer, ICitation>>();
            ISourceCommand multipleCitationAttachingCommand = null;

            // With one source this stays null and the using below skips it. For example, 3 sources
            // and 2 facts give 6 attach attempts inside one command created with count 3.
            if (sources.Count > 1)
                multipleCitationAttachingCommand = SourceCommandCreator.Create<CommandLinkMultipleCitations>(sources.Count);

            using (multipleCitationAttachingCommand)
            {
                foreach (var source in sources)
                {
                    foreach (var fact in facts)
                    {
                        // Only pairs actually attached are reported, so duplicates are left out of
                        // the event.
                        if (AttachSourceToPersonFact(person, fact, source))
                            citations.Add(System.Tuple.Create(fact as ICitationContainer, source));
                    }
                }
            }
            
            // Set even when every pair was a duplicate and nothing was attached.
            LastLinkedPerson = person;

            // Raised even with an empty list.
            SourceLinkAdded.Raise(this, new EventArgs<IList<System.Tuple<ICitationContainer, ICitation>>>(citations));
        }

        private bool AttachSourceToPersonFact(IPerson person, IFact fact, ICitation source)
        {
            var container = (ICitationContainer)fact;
            // Duplicates are detected by citation ID alone.
            foreach (var alreadyAttachedSource in container.Citations.GetAll())
            {
                if (source.ID == alreadyAttachedSource.ID)
                    return false;
            }

            using (SourceCommandCreator.Create<CommandAttachCitation>(person, fact))
            {
                // The citation returned by Attach replaces the local one, so the evidence defaults
                // below go to the attached instance.
                source = container.Citations.Attach(source);
                var defEvidence = new EvidenceData();
                var evidence = (IEvidence)source;

                // Each evidence field is copied from a fresh EvidenceData, so new links start with
                // its default values.
                evidence.Calculated = defEvidence.Calculated;
                evidence.Clear = defEvidence.Clear;
                evidence.Direct = defEvidence.Direct;
                evidence.Justification = defEvidence.Justification;
                evidence.Original = defEvidence.Original;
                evidence.Primary = defEvidence.Primary;
                evidence.Score = defEvidence.Score;
            }

            return true;
        }

        internal void RaiseSourceLinksAdded(ICitation source)
        {
            SourceLinksAdded.Raise(this, new EventArgs<ICitation>(source));
        }

        internal bool IsReadOnly()
        {
            return WorkItem.Services.Get<IDataService>().IsReadOnly;
        }
    }
}
