using System.Collections.Generic;
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>
    /// The program's images. The artwork is not part of this code: every image is a blank (transparent)
    /// placeholder of the size the real one has, created once and cached.
    /// </summary>
    public static class GlobalResources
    {
        private static readonly Dictionary<string, Bitmap> _cache = new Dictionary<string, Bitmap>();

        private static Bitmap Blank(string name, int width, int height)
        {
            lock (_cache)
            {
                if (!_cache.TryGetValue(name, out Bitmap image))
                {
                    image = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    _cache.Add(name, image);
                }
                return image;
            }
        }

        private static Bitmap Icon(string name) => Blank(name, 16, 16);

        #region Toolbar and button icons (16x16)
        public static Bitmap ToolStripSources => Blank(nameof(ToolStripSources), 24, 24);
        public static Bitmap NavStackBackButton => Icon(nameof(NavStackBackButton));
        public static Bitmap NavStackForwardButton => Icon(nameof(NavStackForwardButton));
        public static Bitmap EditFactPencilIcon => Icon(nameof(EditFactPencilIcon));
        public static Bitmap RateArtifactStandardized => Icon(nameof(RateArtifactStandardized));
        public static Bitmap notes_italic_enabled => Icon(nameof(notes_italic_enabled));
        public static Bitmap notes_underline_enabled => Icon(nameof(notes_underline_enabled));
        public static Bitmap tb_add => Icon(nameof(tb_add));
        public static Bitmap rpane_links => Icon(nameof(rpane_links));
        public static Bitmap rpane_weblinks => Icon(nameof(rpane_weblinks));
        public static Bitmap unlink => Icon(nameof(unlink));
        public static Bitmap link_chain => Icon(nameof(link_chain));
        public static Bitmap circle_up_btn => Icon(nameof(circle_up_btn));
        public static Bitmap circle_down_btn => Icon(nameof(circle_down_btn));
        public static Bitmap point_to_add_arrow => Blank(nameof(point_to_add_arrow), 32, 32);
        public static Bitmap loading_spinner => Icon(nameof(loading_spinner));
        #endregion

        #region List icons (16x16)
        public static Bitmap person_male_small => Icon(nameof(person_male_small));
        public static Bitmap person_female_small => Icon(nameof(person_female_small));
        public static Bitmap person_fact_male_small => Icon(nameof(person_fact_male_small));
        public static Bitmap person_fact_female_small => Icon(nameof(person_fact_female_small));
        public static Bitmap place_small => Icon(nameof(place_small));
        public static Bitmap source_small => Icon(nameof(source_small));
        public static Bitmap source_wTemplate => Icon(nameof(source_wTemplate));
        public static Bitmap source_noCitation_wTemplate => Icon(nameof(source_noCitation_wTemplate));
        public static Bitmap star_empty_small => Blank(nameof(star_empty_small), 12, 12);
        public static Bitmap star_gold_small => Blank(nameof(star_gold_small), 12, 12);
        public static Bitmap star_blue_small => Blank(nameof(star_blue_small), 12, 12);
        #endregion

        #region Splitter tabs and grips
        /// <summary>Tab at the top of a vertical splitter (panel open).</summary>
        public static Bitmap vertical_splitter_hide => Blank(nameof(vertical_splitter_hide), 9, 40);
        /// <summary>Tab at the top of a vertical splitter (panel closed).</summary>
        public static Bitmap vertical_splitter_show => Blank(nameof(vertical_splitter_show), 9, 40);
        /// <summary>Tab at the left of a horizontal splitter (panel open).</summary>
        public static Bitmap horizontal_splitter_hide => Blank(nameof(horizontal_splitter_hide), 40, 9);
        /// <summary>Tab at the left of a horizontal splitter (panel closed).</summary>
        public static Bitmap horizontal_splitter_show => Blank(nameof(horizontal_splitter_show), 40, 9);
        /// <summary>Grip in the middle of a vertical splitter.</summary>
        public static Bitmap vertical_split_grip => Blank(nameof(vertical_split_grip), 7, 28);
        /// <summary>Grip in the middle of a horizontal splitter.</summary>
        public static Bitmap split_grip => Blank(nameof(split_grip), 28, 7);
        #endregion
    }
}
