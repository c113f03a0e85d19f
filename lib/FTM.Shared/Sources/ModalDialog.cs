using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.Sources
{
    /// <summary>
    /// Base of the small modal dialogs of the Sources domain: labelled fields above OK and Cancel, shown
    /// in the "ModalWindows" workspace. OK closes the dialog only when <see cref="ValidateInput"/> agrees.
    /// </summary>
    public abstract class ModalDialog : UserControl, ISmartPartInfoProvider
    {
        #region Fields

        /// <summary>Name of the workspace the dialogs are shown in.</summary>
        public const string WorkspaceName = "ModalWindows";

        private readonly TableLayoutPanel _fields;
        private readonly string _caption;
        private readonly int _width, _height;
        private readonly Label _message;
        private IWorkspace _workspace;

        #endregion

        /// <summary>Creates the dialog with its window caption and window size.</summary>
        protected ModalDialog(string caption, int width, int height)
        {
            _caption = caption;
            _width = width;
            _height = height;

            _fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8, 10, 8, 0), TabIndex = 0 };
            _fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            ButtonOK = new Button { Name = "buttonOK", Text = "OK", Size = new Size(80, 26), TabIndex = 0 };
            ButtonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Size = new Size(80, 26), TabIndex = 1 };
            ButtonOK.Click += (sender, e) => { if (ValidateInput()) Close(true); };
            ButtonCancel.Click += (sender, e) => Close(false);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(8), TabIndex = 1 };
            buttons.Controls.Add(ButtonCancel);
            buttons.Controls.Add(ButtonOK);
            _message = new Label { Name = "labelMessage", AutoSize = true, ForeColor = Color.Firebrick, Margin = new Padding(3, 9, 3, 3) };
            buttons.Controls.Add(_message);

            Controls.Add(_fields);
            Controls.Add(buttons);
            Size = new Size(width - 16, height - 39);
        }

        #region Properties

        /// <summary>The OK button (the window's accept button).</summary>
        protected Button ButtonOK { get; }

        /// <summary>The Cancel button (the window's cancel button).</summary>
        protected Button ButtonCancel { get; }

        /// <summary>True once the dialog has been closed with OK.</summary>
        public bool Accepted { get; private set; }

        #endregion

        #region Showing

        /// <summary>Shows the dialog modally in the work item's "ModalWindows" workspace; true when closed with OK.</summary>
        public bool ShowModal(WorkItem workItem)
        {
            if (workItem == null) throw new ArgumentNullException(nameof(workItem));
            Accepted = false;
            _workspace = workItem.Workspaces[WorkspaceName];
            try
            {
                _workspace.Show(this);
            }
            finally
            {
                _workspace = null;
            }
            return Accepted;
        }

        /// <summary>A modal, fixed-size window with OK/Cancel as its accept/cancel buttons.</summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            var info = new WindowSmartPartInfo
            {
                Title = _caption, Modal = true, Width = _width, Height = _height,
                ControlBox = true, MinimizeBox = false, MaximizeBox = false
            };
            info.Keys.Add("AcceptButton", ButtonOK);
            info.Keys.Add("CancelButton", ButtonCancel);
            info.Keys.Add("FormBorderStyle", FormBorderStyle.FixedDialog);
            info.Keys.Add("FormStartPosition", FormStartPosition.CenterParent);
            info.Keys.Add("ShowInTaskbar", false);
            return info;
        }

        #endregion

        #region For derived dialogs

        /// <summary>Adds a row: a label and its field; a <paramref name="fill"/> row takes the spare height.</summary>
        protected void AddField(string label, Control field, bool fill = false)
        {
            int row = _fields.RowCount++;
            _fields.RowStyles.Add(fill ? new RowStyle(SizeType.Percent, 100F) : new RowStyle(SizeType.AutoSize));
            var caption = new Label { Text = label, AutoSize = true, TabIndex = row * 2, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 3) };
            field.Dock = DockStyle.Fill;
            field.TabIndex = row * 2 + 1;
            _fields.Controls.Add(caption, 0, row);
            _fields.Controls.Add(field, 1, row);
        }

        /// <summary>Checks the input when OK is pressed; false keeps the dialog open.</summary>
        protected virtual bool ValidateInput() => true;

        /// <summary>Tells the user what is wrong (next to the buttons), focuses <paramref name="field"/> and returns false.</summary>
        protected bool Refuse(Control field, string message)
        {
            _message.Text = message;
            field.Focus();
            return false;
        }

        #endregion

        private void Close(bool accepted)
        {
            Accepted = accepted;
            _workspace?.Close(this);
        }
    }
}
