using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>Image drawing helpers.</summary>
    public static class ImageUtils
    {
        /// <summary>
        /// Paints the shape of <paramref name="image"/> (its opaque pixels) in <paramref name="maskColor"/>
        /// over <paramref name="bounds"/>, at <paramref name="opacity"/> (0..1): tints an image drawn there.
        /// </summary>
        public static void DrawMaskedImage(Graphics graphics, Image image, Rectangle bounds, Color maskColor, float opacity)
        {
            if (graphics == null || image == null) return;
            opacity = Math.Max(0f, Math.Min(1f, opacity));
            var matrix = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, opacity * maskColor.A / 255f, 0 },
                new float[] { maskColor.R / 255f, maskColor.G / 255f, maskColor.B / 255f, 0, 1 },
            });
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
