/*
 * Supplies tool strip and button colours from the user's colour settings. Settings.Default is read
 * on every property get, so each request gets the current value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>Tool strip colours of the bottom panels, taken from the user's colour settings.</summary>
    public class BottomViewProfessionalColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Begin and middle share the light colour, so the bar stays flat before shading to the
        /// control colour at its end.
        /// </summary>
        public override Color ToolStripGradientBegin => Settings.Default.ControlLightColor;
        public override Color ToolStripGradientMiddle => Settings.Default.ControlLightColor;
        public override Color ToolStripGradientEnd => Settings.Default.ControlColor;
        public override Color ToolStripBorder => Settings.Default.GrayTextColor;
        public override Color ButtonSelectedHighlight => Settings.Default.ControlColor;
        public override Color ButtonSelectedGradientBegin => Settings.Default.ControlLightLightColor;
        public override Color ButtonSelectedGradientMiddle => Settings.Default.ControlColor;
        public override Color ButtonSelectedGradientEnd => Settings.Default.ControlColor;
        public override Color ButtonSelectedBorder => Settings.Default.ControlDarkColor;
        /// <summary>
        /// Pressed buttons start dark, the reverse of selected buttons, which start from the
        /// lightest colour.
        /// </summary>
        public override Color ButtonPressedGradientBegin => Settings.Default.ControlDarkColor;
        public override Color ButtonPressedGradientMiddle => Settings.Default.ControlColor;
        public override Color ButtonPressedGradientEnd => Settings.Default.ControlColor;
    }
}
