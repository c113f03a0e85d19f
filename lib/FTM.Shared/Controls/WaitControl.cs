/*
 * Shows a fixed-size bordered box with a centred "Please wait..." label above a marquee progress
 * bar, which animates without tracking any value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>A small "Please wait..." box with a running progress bar, shown over a list while it loads.</summary>
    public class WaitControl : UserControl
    {
        private readonly Label _label;
        private readonly ProgressBar _progress;

        /// <summary>Creates the control.</summary>
        public WaitControl()
        {
            _label = new Label
            {
                Text = "Please wait...",
                Dock = DockStyle.Top,
                Height = 22,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            _progress = new ProgressBar
            {
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 40,
                Dock = DockStyle.Top,
                Height = 14,
            };
            Padding = new Padding(10, 6, 10, 6);
            BorderStyle = BorderStyle.FixedSingle;
            // Vertically the content needs 6 + 22 + 14 + 6 = 48 of the 56 pixels, which leaves
            // room for the single-line border.
            Size = new Size(180, 56);
            Controls.Add(_progress);
            // The control added last docks first, so the label takes the top edge and the progress
            // bar sits below it.
            Controls.Add(_label);
        }
    }
}
