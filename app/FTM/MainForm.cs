using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Sources;
using FTM.UI.Citations;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.WinForms;
using TaldaTor.Shared.Interfaces;

namespace FTM
{
    /// <summary>
    /// The main window: the shell that holds the workspaces, creates the root work item with the
    /// services the modules ask for, and loads the Sources module.
    /// </summary>
    public class MainForm : Form
    {
        private readonly MenuStrip _menuStrip = new MenuStrip();
        private readonly ToolStripMenuItem _viewMenu = new ToolStripMenuItem("&View");
        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly DeckWorkspace _mainWorkspace = new DeckWorkspace { Dock = DockStyle.Fill };
        private readonly MyModule[] _modules;

        /// <summary>
        /// Builds the shell on an opened tree.
        /// </summary>
        public MainForm(IDataService data)
        {
            Text = "Family Tree - Sources";
            Size = new System.Drawing.Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;
            _menuStrip.Items.Add(_viewMenu);
            Controls.Add(_mainWorkspace);
            Controls.Add(_toolStrip);
            Controls.Add(_menuStrip);
            MainMenuStrip = _menuStrip;

            RootWorkItem = new WorkItem();
            RootWorkItem.Services.Add<IDataService>(data);
            RootWorkItem.Services.Add<IHistoryListService>(new HistoryListService());
            RootWorkItem.Services.Add<IFTMMessageBoxService>(new MessageBoxService());
            RootWorkItem.Workspaces.Add(_mainWorkspace, "MainWorkspace");
            RootWorkItem.Workspaces.Add(new WindowWorkspace(this), "ModalWindows");
            RootWorkItem.UIExtensionSites.RegisterSite(UISites.MainToolbar, _toolStrip);
            RootWorkItem.UIExtensionSites.RegisterSite(UISites.ViewMenu, _viewMenu);
            RootWorkItem.UIExtensionSites.RegisterSite(UISites.EndMenu, _menuStrip);
            RootWorkItem.Items.AddNew<CitationCommandHandlers>();
            RootWorkItem.Items.AddNew<SourceCommandHandlers>();
            RootWorkItem.Activate();

            var sources = RootWorkItem.Items.AddNew<FTM.UI.SourceModule.Module>();
            sources.Load();
            _modules = new MyModule[] { sources };
        }

        /// <summary>The root work item of the program.</summary>
        public WorkItem RootWorkItem { get; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            RootWorkItem.EventTopics[EventTopicNames.FtmDatabaseClosing].Fire(this, EventArgs.Empty, RootWorkItem, PublicationScope.Global);
            foreach (ApplicationSettingsBase settings in _modules.SelectMany(m => m.Settings).Concat(new[] { FTM.Shared.Settings.Default }))
            {
                // Mono writes every setting, and writes one that was not assigned as empty: assign each its own value.
                foreach (SettingsProperty property in settings.Properties)
                {
                    settings[property.Name] = settings[property.Name];
                }
                settings.Save();
            }
        }
    }
}
