using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views
{
    /// <summary>Buttons a media tab's tool strip offers (kept for the program's media workspace).</summary>
    [Flags]
    public enum ToolstripOptions
    {
        None = 0,
        New = 1,
        AddExisting = 2,
        Change = 4,
        Fields = 8,
        MediaAssociations = 16,
        ClearSearchCriteria = 32,
    }

    /// <summary>Commands a media tab's context menu offers; this tab carries out <see cref="OpenMedia"/>.</summary>
    [Flags]
    public enum MenuOptions
    {
        None = 0,
        OpenMedia = 1,
        SetAsPrimary = 2,
        ViewFieldAssociations = 4,
        Unlink = 8,
        Delete = 16,
        Display = 32,
        Edit = 64,
        LaunchMM = 128,
    }

    /// <summary>
    /// Lists the media of a media container (caption and file); shows <see cref="NoMediaTitle"/> and
    /// <see cref="NoMediaText"/> when there are none. Double-click (or Open) opens a file with the system's opener.
    /// </summary>
    public class MediaTabView : UserControl
    {
        private readonly ListView _list;
        private readonly Panel _emptyPanel;
        private readonly Label _emptyTitle;
        private readonly Label _emptyText;
        private readonly ContextMenuStrip _menu;
        private IMediaContainer _owner;
        private MenuOptions _contextMenuOptions;

        /// <summary>Creates the tab.</summary>
        public MediaTabView()
        {
            _list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                BorderStyle = BorderStyle.None,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
            };
            _list.Columns.Add("Caption", 200);
            _list.Columns.Add("File", 400);
            _list.DoubleClick += (s, e) => OpenSelected();
            _list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) OpenSelected(); };

            var open = new ToolStripMenuItem("Open", null, (s, e) => OpenSelected());
            _menu = new ContextMenuStrip();
            _menu.Items.Add(open);
            _menu.Opening += (s, e) => e.Cancel = SelectedMedia == null;

            _emptyTitle = new Label { Dock = DockStyle.Top, Height = 26, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.BottomLeft };
            _emptyText = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.TopLeft };
            _emptyPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12, 6, 12, 6), Visible = false };
            _emptyPanel.Controls.Add(_emptyText);
            _emptyPanel.Controls.Add(_emptyTitle);

            Controls.Add(_list);
            Controls.Add(_emptyPanel);
            _emptyPanel.BringToFront();
            ShowEmpty(true);
        }

        /// <summary>Title shown when the container has no media.</summary>
        public string NoMediaTitle
        {
            get => _emptyTitle.Text;
            set => _emptyTitle.Text = value;
        }

        /// <summary>Directions shown when the container has no media.</summary>
        public string NoMediaText
        {
            get => _emptyText.Text;
            set => _emptyText.Text = value;
        }

        /// <summary>Tool strip buttons the program's media workspace offers for this tab.</summary>
        public ToolstripOptions ToolstripMenuOptions { get; set; }

        /// <summary>Context menu commands; with <see cref="MenuOptions.OpenMedia"/> the list has an Open menu.</summary>
        public MenuOptions ContextMenuOptions
        {
            get => _contextMenuOptions;
            set
            {
                _contextMenuOptions = value;
                _list.ContextMenuStrip = (value & MenuOptions.OpenMedia) != 0 ? _menu : null;
            }
        }

        /// <summary>The media item of the selected row, or null.</summary>
        public IMedia SelectedMedia => _list.SelectedItems.Count == 1 ? _list.SelectedItems[0].Tag as IMedia : null;

        /// <summary>
        /// Lists the media of <paramref name="owner"/> (null: none). <paramref name="forceRefresh"/>: rebuild
        /// even when this owner is already listed; <paramref name="selectFirst"/>: select the first item;
        /// <paramref name="showFileNames"/>: show the file column.
        /// </summary>
        public void DisplayMedia(IMediaContainer owner, bool forceRefresh, bool selectFirst, bool showFileNames)
        {
            int count = owner?.Media?.Count ?? 0;
            if (!forceRefresh && ReferenceEquals(owner, _owner) && count == _list.Items.Count) return;
            _owner = owner;
            _list.BeginUpdate();
            _list.Items.Clear();
            if (owner?.Media != null)
            {
                foreach (IMedia media in owner.Media)
                {
                    var item = new ListViewItem(string.IsNullOrEmpty(media.Caption) ? Path.GetFileName(media.File ?? string.Empty) : media.Caption) { Tag = media, ToolTipText = media.File };
                    item.SubItems.Add(media.File ?? string.Empty);
                    _list.Items.Add(item);
                }
            }
            _list.Columns[1].Width = showFileNames ? 400 : 0;
            if (selectFirst && _list.Items.Count > 0)
            {
                _list.Items[0].Selected = true;
                _list.Items[0].Focused = true;
            }
            _list.EndUpdate();
            ShowEmpty(_list.Items.Count == 0);
        }

        private void ShowEmpty(bool empty)
        {
            _emptyPanel.Visible = empty;
            _list.Visible = !empty;
        }

        private void OpenSelected()
        {
            IMedia media = SelectedMedia;
            if (media == null || string.IsNullOrEmpty(media.File)) return;
            string path = Path.GetFullPath(media.File);
            if (!File.Exists(path))
            {
                MessageBox.Show(FindForm(), "The media file cannot be found:\r\n" + path, "Open Media", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Utils.ShellOpen(path);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _menu.Dispose();
                _emptyTitle.Font.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
