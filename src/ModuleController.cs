/*
 * Plugs the Sources workspace into the shell. On Run it adds a toolbar button and a View menu
 * entry that invoke Sources_View, wires this module's Sources drop-down items to their commands,
 * and starts with the citation commands switched off. Activating the work item checks both
 * entries, records Sources as the last used workspace, enables the commands unless the data is
 * read-only, and creates or reuses a child work item run by SourcesController. Selection is read
 * from shared State: the root work item holds SelectedCitation and SelectedMasterSource, and the
 * child holds SelectedCitationCollection. When the database closes, the cached data service is
 * dropped and the child work item is terminated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;

using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.UI.Common.Services;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.Shared;
using FTM.UI.Common;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Controller of the Sources module's work item; its Run builds the UI, and its handlers keep
    /// command states in step with activation and read-only status.
    /// </summary>
    public class ModuleController : WorkItemController
    {
        /// <summary>
        /// Holds the designer menu whose first item becomes the Sources menu in ExtendMenu.
        /// </summary>
        private ModuleComponent _component= new ModuleComponent();
        private ToolStripButton _toolStripButton;
        private ToolStripMenuItem _viewMenuItem;
        /// <summary>
        /// Filled lazily by DataManager and cleared by FtmDatabaseClosing. SelectedMasterSource and
        /// the Replace check read this field directly, so they see null until DataManager has been
        /// read once.
        /// </summary>
        private IDataService _dataManager;

        /// <summary>
        /// Raised with the CitationData of every citation removed by a single or multiple delete.
        /// </summary>
        [EventPublication(EventTopicNames.SourceCitationDeleted, PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<CitationData[]>> SourceDeleted;
        [EventPublication(EventTopicNames.SourceIDCopied, PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<TaldaTor.Shared.Interfaces.SourceID>> SourceIDCopied;

        /// <summary>
        /// Activation events are hooked before the UI is built so later Activate calls can check
        /// the button and menu item created below.
        /// </summary>
        public override void Run()
        {
            // Subscribe to the activated event so we can update our ui accordingly
            WorkItem.Activated += WorkItem_Activated;
            WorkItem.Deactivated += WorkItem_Deactivated;

            ExtendToolStrip();
            ExtendMenu();
            // With false, bEnabled short-circuits before IsReadOnly, so no data service is needed
            // at start; the citation commands become Disabled or Unavailable depending on the work
            // item status.
            EnableCommandHandlers(false);
        }

        private void ExtendToolStrip()
        {
            _toolStripButton = new ToolStripButton(Properties.Resources.Sources_ViewToolStripText, GlobalResources.ToolStripSources);
            // The button copies the command's current status once; AddInvoker then ties its Click
            // to Sources_View.
            _toolStripButton.Enabled = WorkItem.Commands[Commands.Sources_View].Status == CommandStatus.Enabled;
            _toolStripButton.ToolTipText = Properties.Resources.Sources_ViewTooltip;
            WorkItem.Commands[Commands.Sources_View].AddInvoker(_toolStripButton, "Click");

            WorkItem.UIExtensionSites[UISites.MainToolbar].Add(_toolStripButton);
        }

        private void ExtendMenu()
        {
            _viewMenuItem = new ToolStripMenuItem(Properties.Resources.Sources_ViewMenuItemText);
            _viewMenuItem.Enabled = WorkItem.Commands[Commands.Sources_View].Status == CommandStatus.Enabled;
            // Ctrl+5 opens this workspace; the display string only sets the text shown beside the
            // item.
            _viewMenuItem.ShortcutKeys = Keys.Control | Keys.D5;
            _viewMenuItem.ShortcutKeyDisplayString = GlobalStrings.CtrlPlus + "5";
            WorkItem.Commands[Commands.Sources_View].AddInvoker(_viewMenuItem, "Click");

            WorkItem.UIExtensionSites[UISites.ViewMenu].Add(_viewMenuItem);

            // Items[0] must be a ToolStripMenuItem whose drop-down holds items with the names used
            // below, or the cast or the indexer lookups fail.
            ToolStripMenuItem _menu = (ToolStripMenuItem)_component.menuMain.Items[0];
            WorkItem.Commands[Commands.Sources_All].AddInvoker(_menu, "Click");
            WorkItem.Commands[Commands.AddMasterSource].AddInvoker(_menu.DropDownItems["menuAddSource"], "Click");
            // This literal key must match the CommandHandler attribute on
            // CommandSources_AddCitation and the status set in EnableCommandHandlers, or the item
            // is bound to a different command.
            WorkItem.Commands["Sourcees_AddCitation"].AddInvoker(_menu.DropDownItems["menuAddCitation"], "Click");
            WorkItem.Commands[Commands.Sources_EditCitation].AddInvoker(_menu.DropDownItems["menuEditCitation"], "Click");
            WorkItem.Commands[Commands.Sources_DeleteCitation].AddInvoker(_menu.DropDownItems["menuDeleteCitation"], "Click");
            WorkItem.Commands[Commands.Sources_ReplaceCitation].AddInvoker(_menu.DropDownItems["menuReplaceCitation"], "Click");
            WorkItem.Commands[Commands.Sources_CopyCitation].AddInvoker(_menu.DropDownItems["menuCopyCitation"], "Click");
            WorkItem.Commands[Commands.Sources_LinkCitation].AddInvoker(_menu.DropDownItems["menuLinkCitation"], "Click");
            WorkItem.UIExtensionSites["EndMenu"].Add(_menu);

            // Labels are refreshed on every opening because the selection can change between
            // openings.
            _menu.DropDownOpening += this.SourceMenu_DropDownOpening;
        }

        void SourceMenu_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;

            if (menu != null)
            {
                // A null collection counts as 0; with 3 citations selected this is true, so the
                // delete item shows the plural text and copy is disabled.
                bool isMultipleSelected = (this.SelectedCitationCollection?.Length ?? 0) > 1;

                menu.DropDownItems["menuDeleteCitation"].Text = isMultipleSelected ? GlobalStrings.Sources_DeleteMultipleSourceCitation : GlobalStrings.Sources_DeleteSourceCitation;
                menu.DropDownItems["menuCopyCitation"].Text = GlobalStrings.Sources_CopySourceCitation;
                menu.DropDownItems["menuCopyCitation"].Enabled = !isMultipleSelected; // Copy operation for multiple elements is out of scope at the moment
            }
        }

        /// <summary>
        /// Unchecks both entries and switches the citation commands to Unavailable or Disabled.
        /// </summary>
        void WorkItem_Deactivated(object sender, EventArgs e)
        {
            _toolStripButton.Checked = false;
            _viewMenuItem.Checked = false;
            EnableCommandHandlers(false);
        }

        void WorkItem_Activated(object sender, EventArgs e)
        {
            // Stores this workspace as the last one used.
            FTM.Shared.Settings.Default.LastUsedWS = (int)FTM.UI.Common.Constants.Menus.Sources;

            _toolStripButton.Checked = true;
            _viewMenuItem.Checked = true;
            EnableCommandHandlers(true);

            WorkItem childItem;
            // The child is found by the name "SourcesControllerWorkItem"; it is created and run
            // only when the lookup returns null, and it is activated on every activation of this
            // work item.
            childItem = WorkItem.WorkItems.Get(typeof(SourcesController).Name + "WorkItem");
            if (null == childItem)
            {
                childItem = (WorkItem)WorkItem.WorkItems.AddNew<ControlledWorkItem<SourcesController>>(typeof(SourcesController).Name + "WorkItem");
                childItem.Run();
            }
            childItem.Activate();
        }

        public ICitation SelectedSource
        {
            // Null when nothing is stored under SelectedCitation or the stored value is not an
            // ICitation.
            get { return WorkItem.RootWorkItem.State["SelectedCitation"] as ICitation; }
        }

        public ICitation[] SelectedCitationCollection
        {
            // Null when the child work item does not exist yet or holds no ICitation array.
            get { return WorkItem.WorkItems.Get(typeof(SourcesController).Name + "WorkItem")?.State["SelectedCitationCollection"] as ICitation[]; }
        }

        public IMasterSource SelectedMasterSource
        {
            get
            {
                // Returns null while _dataManager is unset; it reads the field, not DataManager,
                // so it never triggers the service lookup.
                IMasterSource master = (_dataManager == null) ? null : _dataManager.MasterSources.Get(TaldaTor.Shared.Data.ID.Get((SourceID?)WorkItem.RootWorkItem.State["SelectedMasterSource"]));
                return master;
            }
        }

        public TaldaTor.Shared.Interfaces.IDataService DataManager
        {
            get
            {
                // Lazy loaded so that it doesn't throw an error if the database is not opened when this
                // module is initialized.
                if (_dataManager == null)
                {
                    // Requested with ensureExists true, so the lookup fails if no IDataService is
                    // registered.
                    _dataManager = WorkItem.Services.Get<IDataService>(true);
                }
                return _dataManager;
            }
        }

        [NavigationHandler(Commands.Sources_View, typeof(Properties.Resources))]
        public void ViewSourcesHandler(object sender, EventArgs e)
        {
            // Logs the navigation as a user action before activating the workspace.
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)FTM.Shared.Utils.InstrumentationEventType.UserAction, "Sources.Nav");
            WorkItem.Activate();
        }

        [NavigationHandler(Commands.Sources_View_AllSourceCitations, typeof(Properties.Resources))]
        public void ViewSourcesWithAllSourceCitationsFilterHandler(object sender, EventArgs e)
        {
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)FTM.Shared.Utils.InstrumentationEventType.UserAction, "Sources.Nav");
            // Sets the flag in this work item's State before activation so it is already there
            // when activation runs.
            WorkItem.State["SelectToViewAllCitation"] = true;
            WorkItem.Activate();
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // Recomputes command states, passing true only while this work item is active.
            EnableCommandHandlers(WorkItem.Status == WorkItemStatus.Active);
        }

        internal void EnableCommandHandlers(bool bEnabled)
        {
            // Read-only data forces every citation command off. Example: active and read-only
            // gives bEnabled false and status Disabled, so all six citation commands are Disabled
            // while Sources_All stays Enabled; when inactive they are Unavailable.
            bEnabled = bEnabled && !IsReadOnly();
            CommandStatus status = (WorkItem.Status == WorkItemStatus.Active) ? CommandStatus.Disabled : CommandStatus.Unavailable;

            // Sources_All ignores read-only state and depends only on whether the work item is
            // active.
            WorkItem.Commands[Commands.Sources_All].Status = (WorkItem.Status == WorkItemStatus.Active) ? CommandStatus.Enabled : CommandStatus.Unavailable;

            WorkItem.Commands["Sourcees_AddCitation"].Status = bEnabled ? CommandStatus.Enabled : status;
            WorkItem.Commands[Commands.Sources_EditCitation].Status = bEnabled ? CommandStatus.Enabled : status;
            // Replace also needs more than one citation: with Count 1 it gets the fallback status.
            // _dataManager is loaded here because bEnabled is true only after IsReadOnly has read
            // DataManager.
            WorkItem.Commands[Commands.Sources_ReplaceCitation].Status = (bEnabled && _dataManager.Citations.Count > 1) ? CommandStatus.Enabled : status;
            WorkItem.Commands[Commands.Sources_DeleteCitation].Status = bEnabled ? CommandStatus.Enabled : status;
            WorkItem.Commands[Commands.Sources_LinkCitation].Status = bEnabled ? CommandStatus.Enabled : status;
            WorkItem.Commands[Commands.Sources_CopyCitation].Status = bEnabled ? CommandStatus.Enabled : status;
        }

        internal bool IsReadOnly()
        {
            // Goes through DataManager, so the first call loads the service.
            return DataManager.IsReadOnly;
        }

        [EventSubscription(EventTopicNames.FtmDatabaseClosing, ThreadOption.UserInterface)]
        public void FtmDatabaseClosing(object sender, EventArgs e)
        {
            // Handle DataManager dataset waiting
            _dataManager = null;

            // Close child WorkItem(s)
            WorkItem childItem = WorkItem.WorkItems.Get(typeof(SourcesController).Name + "WorkItem");
            if (childItem != null)
                childItem.Terminate();
        }

        [CommandHandler("SourceDeleteSource")]
        public void CommandDeleteSource(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // Works on a clone so clearing DisableRichText does not change the shared default
                // format.
                RtfFormatInfo si = (RtfFormatInfo)CitationFormatInfo.Default.Clone();
                si.Options = si.Options & ~RtfFormatInfo.FormatOptions.DisableRichText;

                if (SelectedSource != null)
                {
                    string s = SelectedSource.ToString(si);
                    int maxLength = 1000;
                    // Caps the preview: a 1500-character text becomes its first 1000 characters
                    // plus "...", 1003 in all.
                    if (s.Length > maxLength)
                        s = s.Substring(0, maxLength) + "...";

                    if (DialogResult.Yes == MessageBox.Show(
                        string.Format(GlobalStrings.DeleteSourceItemConfirmation, s),
                        GlobalStrings.DeleteSourceItemTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question))
                    {
                        // Selection is read again after the modal dialog rather than reused from
                        // before it.
                        if (SelectedSource != null)
                        {
                            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)FTM.Shared.Utils.InstrumentationEventType.UserAction, "Sources.DeleteCitation");
                            // The delete runs inside a command object built from the citation's ID
                            // and plain text; the using block disposes it after the delete.
                            using (FTM.Data.Commands.CommandCreators.SourceCommandCreator.Create<FTM.Data.Commands.Sources.CommandDeleteCitation>((int)SelectedSource.ID, SelectedSource.ToString()))
                            {
                                CitationData citData = DataManager.Citations.Delete(SelectedSource);
                                if (SourceDeleted != null)
                                {
                                    // Subscribers receive a one-element array.
                                    SourceDeleted(this, new FTM.Shared.EventArgs<CitationData[]>(new CitationData[] { citData }));
                                }
                            }
                        }
                    }
                }
            }
        }

        [CommandHandler("SourceDeleteMultipleSources")]
        public void CommandDeleteMultipleSources(object sender, EventArgs e)
        {
            if (IsReadOnly()) return;

            ICitation[] citations = SelectedCitationCollection;
            int citationsCnt;
            // The count is assigned inside the condition; a null or empty selection returns before
            // any dialog.
            if (citations == null || (citationsCnt = citations.Length) == 0) return;

            if (AskDeleteMultipleCitations(citationsCnt))
            {
                List<CitationData> deletedCitations = new List<CitationData>(citationsCnt);
                FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)FTM.Shared.Utils.InstrumentationEventType.UserAction, "Sources.DeleteCitation");
                // One command object, built from the count, wraps the whole batch.
                using (SourceCommandCreator.Create<CommandDeleteMultipleCitation>(citationsCnt))
                {
                    foreach (ICitation citation in citations)
                    {
                        CitationData citData = DataManager.Citations.Delete(citation);
                        deletedCitations.Add(citData);
                    }
                }
                // Raised after the using block ends, with the deleted data in selection order.
                SourceDeleted?.Invoke(this, new FTM.Shared.EventArgs<CitationData[]>(deletedCitations.ToArray()));
            }
        }

        /// <summary>
        /// OK is first in the button list and Cancel is the default button. Only a result of 0
        /// counts as confirmation; a null result is treated as 1, so closing the dialog without a
        /// choice declines the delete.
        /// </summary>
        private bool AskDeleteMultipleCitations(int citationsCnt)
        {
            MessageBoxService.ButtonInfo cancelBtn = MessageBoxPredefinedButtonInfoFactory.CreateCancel(
                horizontalAlignment: MessageBoxService.ButtonInfo.HorizontalAlignment.Right);
            List<MessageBoxService.ButtonInfo> predefinedButtonInfoCollection = new List<MessageBoxService.ButtonInfo>()
            {
                MessageBoxPredefinedButtonInfoFactory.CreateOk(),
                cancelBtn
            };
            int? resultV = CustomMessageBoxHelper.CreateMessageBoxBoldHeader(
                dialogService: WorkItem.Services.Get<IFTMMessageBoxService>(false),
                caption: GlobalStrings.WindowTitleBlank,
                boldHeaderText: GlobalStrings.DeleteSourceCitationsQuestionTitle,
                bodyText: string.Format(GlobalStrings.DeleteSourceCitationsQuestionFormat, citationsCnt),
                image: MessageBoxService.Image.Question,
                buttonInfoCollection: predefinedButtonInfoCollection,
                defaultButton: cancelBtn,
                dataContext: null).ShowDialog();
            return (resultV != null ? resultV.GetValueOrDefault() : 1) == 0;
        }

        [CommandHandler("Sourcees_AddCitation")]
        public void CommandSources_AddCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // After AddSourceCitation runs, the citation selected in the active work item
                // decides the root SelectedMasterSource: its master's ID, or SourceID.None when it
                // has no master.
                WorkItem.Commands[Commands.AddSourceCitation].Execute();

                ICitation c = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>(true)).ActiveWorkItem.State["SelectedCitation"] as ICitation;
                if (c != null)
                {
                    WorkItem.RootWorkItem.State["SelectedMasterSource"] = c.Master == null ? SourceID.None : c.Master.ID;
                }
 
            }
        }

        [CommandHandler(Commands.Sources_EditCitation)]
        public void CommandSources_EditCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                WorkItem.Commands[Commands.EditSourceCitation].Execute();
            }
        }

        [CommandHandler(Commands.Sources_DeleteCitation)]
        public void CommandSources_DeleteCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // Two or more selected citations go to the multiple delete; zero or one go to the
                // single delete, which does nothing when SelectedSource is null.
                if ((this.SelectedCitationCollection?.Length ?? 0) > 1)
                {
                    WorkItem.Commands["SourceDeleteMultipleSources"].Execute();
                }
                else
                {
                    WorkItem.Commands["SourceDeleteSource"].Execute();
                }
            }
        }

        [CommandHandler(Commands.Sources_LinkCitation)]
        public void CommandSources_LinkCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // Same routing as delete: more than one selected goes to the multiple link dialog,
                // otherwise the single selected citation is linked if present.
                if (SelectedCitationCollection != null && SelectedCitationCollection.Length > 1)
                {
                    CommandSources_LinkMultipleCitations(sender, e);
                }
                else if (SelectedSource != null)
                {
                    // The dialog work item is added under the currently active work item, not
                    // under this one, and is initialised before Run.
                    ControlledWorkItem<SourceLinkToPersonPlaceDialogController> dlgWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>(true) as WorkItemActivationService).ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<SourceLinkToPersonPlaceDialogController>>();
                    dlgWorkItem.Controller.InitDialog(new ICitation[] { SelectedSource});
                    dlgWorkItem.Run();
                }
            }
        }

        [CommandHandler(Commands.Sources_LinkMultipleCitations)]
        public void CommandSources_LinkMultipleCitations(object sender, EventArgs e)
        {
            if (!IsReadOnly() && SelectedCitationCollection != null)
            {
                ControlledWorkItem<SourceLinkToPersonPlaceDialogController> dlgWorkItem = (WorkItem.Services.Get<IWorkItemActivationService>(true) as WorkItemActivationService).ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<SourceLinkToPersonPlaceDialogController>>();
                // The whole selected array is passed to the dialog, including a single-element
                // one.
                dlgWorkItem.Controller.InitDialog(SelectedCitationCollection);
                dlgWorkItem.Run();
            }
        }

        [CommandHandler(Commands.Sources_ReplaceCitation)]
        public void CommandSources_ReplaceCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // Delegates to ReplaceCitation, whose handler is not in this class.
                WorkItem.Commands[Commands.ReplaceCitation].Execute();
            }
        }

        [CommandHandler(Commands.Sources_CopyCitation)]
        public void CommandSources_CopyCitation(object sender, EventArgs e)
        {
            if (!IsReadOnly())
            {
                // store the source id for the currently selected source
                if (SelectedSource != null)
                {
                    FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)FTM.Shared.Utils.InstrumentationEventType.UserAction, "Sources.CopyCitation");
                    // The ID is kept in root State under CopiedSourceID and also published through
                    // SourceIDCopied.
                    WorkItem.RootWorkItem.State["CopiedSourceID"] = SelectedSource.ID;
                    if (SourceIDCopied != null)
                    {
                        SourceIDCopied(this, new FTM.Shared.EventArgs<SourceID>(SelectedSource.ID));
                    }
                }
            }
        }
    }
}
