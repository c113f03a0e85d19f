using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.UI.Common.CustomMessageBoxes;

namespace FTM.UI.Common.Services
{
    /// <summary>Shows the program's custom message boxes (a service, so that it can be replaced).</summary>
    public interface IFTMMessageBoxService
    {
        /// <summary>Shows <paramref name="box"/> modally; returns the index of the button pressed, null when closed otherwise.</summary>
        int? ShowDialog(CustomMessageBox box);
    }

    /// <summary>Shows custom message boxes as small modal dialogs.</summary>
    public class MessageBoxService : IFTMMessageBoxService
    {
        /// <summary>The icon of a message box.</summary>
        public enum Image
        {
            None,
            Information,
            Question,
            Warning,
            Error,
        }

        /// <summary>One button of a message box.</summary>
        public class ButtonInfo
        {
            /// <summary>The side of the dialog the button sits on.</summary>
            public enum HorizontalAlignment
            {
                Left,
                Right,
            }

            /// <summary>Creates a button.</summary>
            public ButtonInfo(string text, HorizontalAlignment alignment = HorizontalAlignment.Right, bool isCancel = false)
            {
                Text = text; Alignment = alignment; IsCancel = isCancel;
            }

            /// <summary>The button's text.</summary>
            public string Text { get; }
            /// <summary>Where the button sits.</summary>
            public HorizontalAlignment Alignment { get; }
            /// <summary>Whether Esc presses this button.</summary>
            public bool IsCancel { get; }
        }

        /// <summary>The window the dialogs belong to (null: the active window).</summary>
        public IWin32Window Owner { get; set; }

        /// <inheritdoc/>
        public int? ShowDialog(CustomMessageBox box)
        {
            using (var form = new CustomMessageBoxForm(box ?? throw new ArgumentNullException(nameof(box))))
            {
                form.ShowDialog(Owner);
                return form.PressedIndex;
            }
        }

        /// <summary>The dialog: icon, bold header, body text and a row of buttons.</summary>
        private sealed class CustomMessageBoxForm : Form
        {
            private const int Margin16 = 16;
            private const int DialogWidth = 440;

            public CustomMessageBoxForm(CustomMessageBox box)
            {
                Text = box.Caption ?? string.Empty;
                Tag = box.DataContext;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
                AutoScaleMode = AutoScaleMode.Font;

                int x = Margin16;
                int bottom = Margin16;
                Icon icon = SystemIconFor(box.Image);
                if (icon != null)
                {
                    Bitmap bitmap = icon.ToBitmap();
                    var picture = new PictureBox { Image = bitmap, Location = new Point(Margin16, Margin16), Size = new Size(32, 32) };
                    Controls.Add(picture);
                    Disposed += (s, e) => bitmap.Dispose();
                    x = Margin16 * 2 + 32;
                    bottom = picture.Bottom;
                }
                int textWidth = DialogWidth - x - Margin16;
                int y = Margin16;
                if (!string.IsNullOrEmpty(box.BoldHeaderText))
                {
                    var bold = new Font(Font, FontStyle.Bold);
                    y = AddLabel(box.BoldHeaderText, bold, x, y, textWidth).Bottom + 8;
                    Disposed += (s, e) => bold.Dispose();
                }
                if (!string.IsNullOrEmpty(box.BodyText)) y = AddLabel(box.BodyText, Font, x, y, textWidth).Bottom;
                int buttonTop = Math.Max(bottom, y) + 20;

                int left = Margin16, right = DialogWidth - Margin16;
                var buttons = new List<Button>();
                for (int i = 0; i < box.Buttons.Count; i++)
                {
                    MessageBoxService.ButtonInfo info = box.Buttons[i];
                    int index = i;
                    var button = new Button { Text = info.Text, AutoSize = true, MinimumSize = new Size(80, 26), Top = buttonTop, Tag = index };
                    button.Click += (s, e) => { PressedIndex = index; DialogResult = DialogResult.OK; };
                    Controls.Add(button);
                    buttons.Add(button);
                    if (info.IsCancel) CancelButton = button;
                    if (info == box.DefaultButton) { AcceptButton = button; ActiveControl = button; }
                }
                foreach (Button button in buttons.Where(b => box.Buttons[(int)b.Tag].Alignment == ButtonInfo.HorizontalAlignment.Left))
                {
                    button.Left = left;
                    left = button.Right + 8;
                }
                for (int i = buttons.Count - 1; i >= 0; i--)
                {
                    if (box.Buttons[i].Alignment == ButtonInfo.HorizontalAlignment.Right)
                    {
                        buttons[i].Left = right - buttons[i].Width;
                        right = buttons[i].Left - 8;
                    }
                }
                ClientSize = new Size(DialogWidth, buttonTop + 26 + Margin16);
            }

            /// <summary>Index of the button pressed; null when the dialog was closed otherwise.</summary>
            public int? PressedIndex { get; private set; }

            private Label AddLabel(string text, Font font, int x, int y, int width)
            {
                var label = new Label { Text = text, Font = font, AutoSize = false, Location = new Point(x, y), UseMnemonic = false };
                Size size = label.GetPreferredSize(new Size(width, 0));
                label.Size = new Size(width, Math.Max(size.Height, font.Height));
                Controls.Add(label);
                return label;
            }

            private static Icon SystemIconFor(Image image)
            {
                switch (image)
                {
                    case Image.Information: return SystemIcons.Information;
                    case Image.Question: return SystemIcons.Question;
                    case Image.Warning: return SystemIcons.Warning;
                    case Image.Error: return SystemIcons.Error;
                    default: return null;
                }
            }
        }
    }
}

namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.UI.Common.Services;

    /// <summary>The usual buttons of the custom message boxes.</summary>
    public static class MessageBoxPredefinedButtonInfoFactory
    {
        /// <summary>An "OK" button.</summary>
        public static MessageBoxService.ButtonInfo CreateOk(
            MessageBoxService.ButtonInfo.HorizontalAlignment horizontalAlignment = MessageBoxService.ButtonInfo.HorizontalAlignment.Right)
        {
            return new MessageBoxService.ButtonInfo("OK", horizontalAlignment);
        }

        /// <summary>A "Cancel" button (Esc presses it).</summary>
        public static MessageBoxService.ButtonInfo CreateCancel(
            MessageBoxService.ButtonInfo.HorizontalAlignment horizontalAlignment = MessageBoxService.ButtonInfo.HorizontalAlignment.Right)
        {
            return new MessageBoxService.ButtonInfo("Cancel", horizontalAlignment, isCancel: true);
        }
    }

    /// <summary>A custom message box, ready to be shown.</summary>
    public class CustomMessageBox
    {
        private readonly IFTMMessageBoxService _service;

        internal CustomMessageBox(IFTMMessageBoxService service, string caption, string boldHeaderText, string bodyText,
            MessageBoxService.Image image, IList<MessageBoxService.ButtonInfo> buttons, MessageBoxService.ButtonInfo defaultButton, object dataContext)
        {
            _service = service ?? new MessageBoxService();
            Caption = caption; BoldHeaderText = boldHeaderText; BodyText = bodyText; Image = image;
            Buttons = new List<MessageBoxService.ButtonInfo>(buttons ?? new MessageBoxService.ButtonInfo[0]).AsReadOnly();
            DefaultButton = defaultButton; DataContext = dataContext;
        }

        /// <summary>The window title.</summary>
        public string Caption { get; }
        /// <summary>The bold first line.</summary>
        public string BoldHeaderText { get; }
        /// <summary>The text below the header.</summary>
        public string BodyText { get; }
        /// <summary>The icon.</summary>
        public MessageBoxService.Image Image { get; }
        /// <summary>The buttons, in order (their index is the dialog's result).</summary>
        public IList<MessageBoxService.ButtonInfo> Buttons { get; }
        /// <summary>The button Enter presses and that has the focus first.</summary>
        public MessageBoxService.ButtonInfo DefaultButton { get; }
        /// <summary>Caller's data kept with the box.</summary>
        public object DataContext { get; }
        /// <summary>Shows the box; returns the index of the button pressed, or null when it was closed otherwise.</summary>
        public int? ShowDialog() => _service.ShowDialog(this);
    }

    /// <summary>Makes custom message boxes.</summary>
    public static class CustomMessageBoxHelper
    {
        /// <summary>
        /// A message box with a bold header above the body text, shown by <paramref name="dialogService"/>
        /// (null: a plain <see cref="MessageBoxService"/>).
        /// </summary>
        public static CustomMessageBox CreateMessageBoxBoldHeader(IFTMMessageBoxService dialogService, string caption, string boldHeaderText,
            string bodyText, MessageBoxService.Image image, IList<MessageBoxService.ButtonInfo> buttonInfoCollection,
            MessageBoxService.ButtonInfo defaultButton, object dataContext)
        {
            return new CustomMessageBox(dialogService, caption, boldHeaderText, bodyText, image, buttonInfoCollection, defaultButton, dataContext);
        }
    }
}
