using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared.Controls.ImageProcessing;

namespace FTM.Shared.Controls
{
    /// <summary>Data of <see cref="ColorCodingListView.DrawListSubItem"/>: where and in which colours to draw a cell.</summary>
    public class DrawThemedListViewSubItemEventArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public DrawThemedListViewSubItemEventArgs(Graphics graphics, Rectangle bounds, ListViewItem item, int columnIndex, Color backColor, Color foreColor)
        {
            Graphics = graphics; Bounds = bounds; Item = item; ColumnIndex = columnIndex; BackColor = backColor; ForeColor = foreColor;
        }

        /// <summary>Where to draw.</summary>
        public Graphics Graphics { get; }
        /// <summary>The cell.</summary>
        public Rectangle Bounds { get; }
        /// <summary>The row.</summary>
        public ListViewItem Item { get; }
        /// <summary>The column of the cell.</summary>
        public int ColumnIndex { get; }
        /// <summary>The row's background colour (selected or not).</summary>
        public Color BackColor { get; }
        /// <summary>The row's text colour (selected or not).</summary>
        public Color ForeColor { get; }
    }

    /// <summary>
    /// An owner-drawn details list in the program's colours with an optional colour column (column 1)
    /// that shows the colour codes of a person (<see cref="PersonColorSubItem"/>). Cells other than the
    /// colour column are drawn by <see cref="DrawListSubItem"/> handlers, or as plain text.
    /// </summary>
    public class ColorCodingListView : ListView
    {
        private const int ColorColumnIndex = 1;
        private const int ColorColumnWidth = 60;
        private const int SwatchGap = 2;

        /// <summary>Creates the list.</summary>
        public ColorCodingListView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>Draws one cell (except colour swatches); the background is already filled.</summary>
        public event EventHandler<DrawThemedListViewSubItemEventArgs> DrawListSubItem;

        /// <summary>True: rows use the program's colour settings; false: the system colours.</summary>
        public bool UseThemedColor { get; set; }

        /// <summary>Index of the column holding the names.</summary>
        public int NameColumnIndex => 0;

        #region Colour column

        /// <summary>Shows the colour column with the given header text.</summary>
        public void UpdateColorColumnHeader(string text)
        {
            if (Columns.Count <= ColorColumnIndex)
            {
                Columns.Add(text, ColorColumnWidth);
                return;
            }
            Columns[ColorColumnIndex].Text = text;
            if (Columns[ColorColumnIndex].Width == 0) Columns[ColorColumnIndex].Width = ColorColumnWidth;
        }

        /// <summary>Hides the colour column (width 0).</summary>
        public void HideColorColumn()
        {
            if (Columns.Count > ColorColumnIndex)
            {
                Columns[ColorColumnIndex].Text = string.Empty;
                Columns[ColorColumnIndex].Width = 0;
            }
        }

        #endregion

        #region Drawing helpers

        /// <summary>Draws an image; a selected row's image is tinted with the row's background.</summary>
        public void DrawImage(Graphics graphics, Rectangle bounds, Color backColor, Image image, bool selected)
        {
            if (image == null) return;
            graphics.DrawImage(image, bounds);
            if (selected) ImageUtils.DrawMaskedImage(graphics, image, bounds, backColor, 0.75f);
        }

        /// <summary>Fills a rectangle with a colour.</summary>
        public void FillRectangle(Graphics graphics, Rectangle bounds, Color color)
        {
            using (var brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }

        /// <summary>Draws one line of text, vertically centred, cut with "..." when too long.</summary>
        public void DrawText(Graphics graphics, Rectangle bounds, Color color, string text)
        {
            TextRenderer.DrawText(graphics, text ?? string.Empty, Font, bounds, color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        }

        #endregion

        #region Owner drawing

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
            if (e.Item == null) return;
            bool selected = e.Item.Selected;
            Color back, fore;
            if (UseThemedColor)
            {
                back = selected ? Settings.Default.ControlDarkDarkColor : Settings.Default.ControlLightLightColor;
                fore = selected ? Settings.Default.HighlightTextColor : Settings.Default.ControlTextColor;
            }
            else
            {
                back = selected ? SystemColors.Highlight : BackColor;
                fore = selected ? SystemColors.HighlightText : ForeColor;
            }
            FillRectangle(e.Graphics, e.Bounds, back);

            if (e.ColumnIndex == ColorColumnIndex && e.SubItem is PersonColorSubItem colors)
            {
                DrawSwatches(e.Graphics, e.Bounds, colors.PersonColors);
            }
            else if (DrawListSubItem != null)
            {
                DrawListSubItem(this, new DrawThemedListViewSubItemEventArgs(e.Graphics, e.Bounds, e.Item, e.ColumnIndex, back, fore));
            }
            else
            {
                DrawText(e.Graphics, Rectangle.Inflate(e.Bounds, -2, 0), fore, e.SubItem?.Text);
            }
        }

        private static void DrawSwatches(Graphics graphics, Rectangle bounds, List<Color> colors)
        {
            if (colors == null || bounds.Width <= 0) return;
            int size = Math.Max(4, bounds.Height - 6);
            var swatch = new Rectangle(bounds.X + 3, bounds.Y + (bounds.Height - size) / 2, size, size);
            foreach (Color color in colors)
            {
                if (swatch.Right > bounds.Right) break;
                using (var brush = new SolidBrush(color)) graphics.FillRectangle(brush, swatch);
                graphics.DrawRectangle(Pens.Gray, swatch);
                swatch.X += size + SwatchGap;
            }
        }

        #endregion
    }
}
