/*
 * Supplies the bottom panel's view with its three child views and the current citation, and links
 * it to the event broker. The child views are created once in the work item when the view is
 * attached, and then people and places is shown. The citation is read each time from the root work
 * item's state. Broker events for selection, settings and focus are passed on to the view. Tab
 * presses are published again as a broker event, and work-item activation reopens people and
 * places when no view has been chosen yet.
 */
using System;
using FTM;
using TaldaTor.Shared;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI;
using FTM.UI.SourceModule;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    public class SourcesBottomViewPresenter : Presenter<ISourcesBottomView>
    {
        #region Private variables
        private IDataService _dbManager;
        private SourcesNotesView _notesView;
        private SourcesPeoplePlaceView _peoplePlaceView;
        private SourcesMediaView _mediaView;
        #endregion

        #region Events fired
        /// <summary>
        /// Published by topic name through the event broker, so subscribers need no reference to
        /// this presenter.
        /// </summary>
        [EventPublication("SourceDetailsBottomPanelTabPressed")]
        public event EventHandler<EventArgs> SourceDetailsBottomPanelTabPressed;
        #endregion

        #region Constructors
        /// <summary>
        /// The data service is injected from the work item's services.
        /// </summary>
        public SourcesBottomViewPresenter([ServiceDependency]IDataService dataManager)
        {
            _dbManager = dataManager;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read fresh on every call; it is null when the state entry is missing or does not hold an
        /// ICitation.
        /// </summary>
        public ICitation Source { get { return WorkItem.RootWorkItem.State["SelectedCitation"] as ICitation; } }
        public SourcesNotesView NotesView { get { return _notesView; } }
        public SourcesPeoplePlaceView PeoplePlaceView { get { return _peoplePlaceView; } }
        public SourcesMediaView MediaView { get { return _mediaView; } }
        #endregion

        #region private methods
        private void Initialize()
        {
            // Each child view is created at most once and added to the work item; without a work
            // item it stays null, and showing it then only empties the panel.
            if (_notesView == null && WorkItem != null)
            {
                _notesView = WorkItem.Items.AddNew<SourcesNotesView>();
            }

            if (_peoplePlaceView==null && WorkItem !=null)
            {
                _peoplePlaceView = WorkItem.Items.AddNew<SourcesPeoplePlaceView>();
            }

            if (_mediaView == null && WorkItem != null)
            {
                _mediaView = WorkItem.Items.AddNew<SourcesMediaView>();
            }

            // Shows people and places at once so that the view's ActiveBottomView leaves None.
            View.DisplayPeoplePlacesView();
        }

        protected override void OnViewSet()
        {
            Initialize();
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            if (View != null)
            {
                // Only when no tab has been chosen yet, so activation does not override the user's
                // tab; the cast expects the concrete SourcesBottomView.
                if ((View as SourcesBottomView).ActiveBottomView == ActiveBottomView.None)
                {
                    View.DisplayPeoplePlacesView();
                }
            }
        }
        #endregion

        #region Event Subscriptions
        [EventSubscription("SourceSelected", ThreadOption.UserInterface)]
        public void OnSourceSelected(object sender, FTM.Shared.EventArgs<ICitation> e)
        {
            // Enables or disables the tabs for the newly selected citation and refreshes whichever
            // view is showing.
            View.ShowHideTabs();
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
        }
        #endregion
        #region Event Handling
        internal void TabPressed()
        {
            // Fire the SourceDetailsBottomPanelTabPressed event
            if (SourceDetailsBottomPanelTabPressed != null)
            {
                // Raised with this presenter as sender and null arguments.
                SourceDetailsBottomPanelTabPressed(this, null);
            }
        }

        [EventSubscription("FocusSourceTabView", ThreadOption.UserInterface)]
        public void OnFocusSourceTabView(object sender, EventArgs eventArgs)
        {
            View.ReceiveFocus();
        }

        #endregion

        #region Overrides
        public override void OnBuiltUp(String id)
        {
            // Subscribed when the presenter is built up and removed in OnTearingDown; the new
            // delegate there still matches, because delegates compare equal by target and method.
            WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }
        #endregion
    }
}
