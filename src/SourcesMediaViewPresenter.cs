/*
 * Presenter for the sources media tab. It creates and sets up the media tab view and shows the
 * media of a citation only when its work item and its view are both active. It remembers the last
 * citation from SourceSelected, from DisplayMedia calls and from activation; on activation it
 * shows the citation in the root "SelectedCitation" entry.
 */
using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;

using TaldaTor.Shared.Interfaces;
using FTM.Shared;
using FTM.Media.Views;

namespace FTM.UI.SourceModule
{
    public class SourcesMediaViewPresenter : Presenter<ISourcesMediaView>
    {
        private MediaTabView mediaTabView = null;
        ICitation sourceCitation = null;

        public SourcesMediaViewPresenter()
        {
        }

        /// <summary>
        /// Created once in WorkItem.Items under a fixed ID; titles, texts and menu options are set
        /// again on every read.
        /// </summary>
        public MediaTabView MediaTabView
        {
            get
            {
                if (null == mediaTabView)
                {
                    mediaTabView = WorkItem.Items.AddNew<MediaTabView>("SourcesMediaViewPresenter.MediaTabView");                    
                }
                mediaTabView.NoMediaTitle = string.Format(GlobalStrings.TabMediaToolTip, GlobalStrings.SourceLabel, "");
                mediaTabView.NoMediaText = GlobalStrings.AddSourceMediaDirections;
                mediaTabView.ToolstripMenuOptions = ToolstripOptions.New |
                                                    ToolstripOptions.AddExisting |
                                                    ToolstripOptions.Change |
                                                    ToolstripOptions.Fields |
                                                    ToolstripOptions.MediaAssociations |
                                                    ToolstripOptions.ClearSearchCriteria;

                mediaTabView.ContextMenuOptions = MenuOptions.OpenMedia |
                                                  MenuOptions.SetAsPrimary |
                                                  MenuOptions.ViewFieldAssociations |
                                                  MenuOptions.Unlink |
                                                  MenuOptions.Delete |
                                                  MenuOptions.Display |
                                                  MenuOptions.Edit |
                                                  MenuOptions.LaunchMM;

                return mediaTabView;
            }
        }

        public override void OnBuiltUp(string viewId)
        {
            WorkItem.Activated += WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
        }

        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        public void OnSourceSelected(object sender, EventArgs<ICitation> args)
        {
            // Only stores the citation; nothing is displayed until InitializeMediaList runs.
            sourceCitation = args.Data;
        }

        /// <summary>
        /// Uses the mediaTabView field directly, so the MediaTabView getter must have run first to
        /// create it.
        /// </summary>
        internal void InitializeMediaList(ICitation citation)
        {
            sourceCitation = citation;
            // If the work item is inactive, the media tab is hidden or the citation is null, the
            // citation is stored but nothing is displayed.
            if (this.WorkItem.Status == WorkItemStatus.Active && 
                this.View.IsViewActive && 
                citation != null)
            {
                // A citation that does not implement IMediaContainer is passed on as null.
                mediaTabView.DisplayMedia(citation as IMediaContainer, true, true, true);   // initialize for media tab
            }
        }

        void WorkItem_Activated(object sender, EventArgs args)
        {
            InitializeMediaList(WorkItem.RootWorkItem.State["SelectedCitation"] as ICitation);
        }

    }
}
