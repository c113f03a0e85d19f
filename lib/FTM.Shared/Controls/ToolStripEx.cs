using System;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>A tool strip that can take a click while its window is inactive and can skip hover highlighting.</summary>
    public class ToolStripEx : ToolStrip
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        /// <summary>True: the click that activates the window also clicks the item under the mouse.</summary>
        public bool ClickThrough { get; set; }

        /// <summary>True: items are not highlighted under the mouse while the window is not active.</summary>
        public bool SuppressHighlighting { get; set; }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (ClickThrough && m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT) m.Result = (IntPtr)MA_ACTIVATE;
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            Form form = FindForm();
            if (SuppressHighlighting && form != null && form != Form.ActiveForm) return;
            base.OnMouseMove(mea);
        }
    }
}
