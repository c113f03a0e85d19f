using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>A panel that can look raised: a vertical gradient background and a 3D border.</summary>
    public class Panel3D : Panel
    {
        private bool _draw3D = true;
        private Color _gradientBegin = SystemColors.ControlLightLight;
        private Color _gradientEnd = SystemColors.Control;

        /// <summary>Creates the panel.</summary>
        public Panel3D()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>True: gradient background and 3D border; false: a plain panel in <see cref="Control.BackColor"/>.</summary>
        [DefaultValue(true)]
        public bool Draw3D
        {
            get => _draw3D;
            set { _draw3D = value; Invalidate(); }
        }

        /// <summary>Top colour of the gradient.</summary>
        public Color GradientBegin
        {
            get => _gradientBegin;
            set { _gradientBegin = value; Invalidate(); }
        }

        /// <summary>Bottom colour of the gradient.</summary>
        public Color GradientEnd
        {
            get => _gradientEnd;
            set { _gradientEnd = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!_draw3D || ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (var brush = new LinearGradientBrush(ClientRectangle, _gradientBegin, _gradientEnd, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.RaisedInner);
        }
    }
}
