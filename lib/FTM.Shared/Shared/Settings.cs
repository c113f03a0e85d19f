/*
 * Holds user-scoped program settings, stored through the .NET settings system. Each property reads
 * and writes the base indexer under its own name via nameof and casts the stored object to the
 * property type. When no saved value exists, the DefaultSettingValue string is converted to that
 * type. One instance, made synchronized for thread-safe access, is shared through Default.
 * Renaming a property changes its key, so a value saved under the old name is no longer read.
 */
using System.Configuration;
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>The program's user settings (colours, display choices, remembered sizes).</summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the settings object as thread-safe; the static field creates it once,
        /// when the class is first used.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        /// <summary>The one settings instance of the program.</summary>
        public static Settings Default => _default;

        #region Colours
        /// <summary>
        /// This is a named colour default: "White" converts to Color.White, while the numeric
        /// defaults below give red, green and blue channels.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("White")]
        public Color ControlLightLightColor { get => (Color)this[nameof(ControlLightLightColor)]; set => this[nameof(ControlLightLightColor)] = value; }

        /// <summary>
        /// The default string is parsed as red, green, blue: "242, 245, 249" gives
        /// Color.FromArgb(242, 245, 249).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("242, 245, 249")]
        public Color ControlLightColor { get => (Color)this[nameof(ControlLightColor)]; set => this[nameof(ControlLightColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("224, 232, 242")]
        public Color ControlColor { get => (Color)this[nameof(ControlColor)]; set => this[nameof(ControlColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("158, 178, 201")]
        public Color ControlDarkColor { get => (Color)this[nameof(ControlDarkColor)]; set => this[nameof(ControlDarkColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("96, 116, 160")]
        public Color ControlDarkDarkColor { get => (Color)this[nameof(ControlDarkDarkColor)]; set => this[nameof(ControlDarkDarkColor)] = value; }

        /// <summary>
        /// This has the same default as ControlDarkColor, "158, 178, 201". The two are stored under
        /// separate keys, so changing one leaves the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("158, 178, 201")]
        public Color GrayTextColor { get => (Color)this[nameof(GrayTextColor)]; set => this[nameof(GrayTextColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("32, 64, 96")]
        public Color GrayTextColorDark { get => (Color)this[nameof(GrayTextColorDark)]; set => this[nameof(GrayTextColorDark)] = value; }

        [UserScopedSetting, DefaultSettingValue("White")]
        public Color HighlightTextColor { get => (Color)this[nameof(HighlightTextColor)]; set => this[nameof(HighlightTextColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color ControlTextColor { get => (Color)this[nameof(ControlTextColor)]; set => this[nameof(ControlTextColor)] = value; }

        /// <summary>
        /// Unlike its neighbours, this name has no Color suffix; its stored key is still exactly
        /// its property name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("127, 157, 185")]
        public Color TextControlBorder { get => (Color)this[nameof(TextControlBorder)]; set => this[nameof(TextControlBorder)] = value; }

        /// <summary>0: the standard colour scheme; other values: alternative schemes.</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ColorScheme { get => (int)this[nameof(ColorScheme)]; set => this[nameof(ColorScheme)] = value; }
        #endregion

        #region Display
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LargeFonts { get => (bool)this[nameof(LargeFonts)]; set => this[nameof(LargeFonts)] = value; }

        /// <summary>Whether the people lists show the colour-coding column.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PeopleIndexColorCoding { get => (bool)this[nameof(PeopleIndexColorCoding)]; set => this[nameof(PeopleIndexColorCoding)] = value; }

        /// <summary>How dates are written ("Mmmm" stands for the full month name).</summary>
        [UserScopedSetting, DefaultSettingValue("d Mmm yyyy")]
        public string DateOutputFormatString { get => (string)this[nameof(DateOutputFormatString)]; set => this[nameof(DateOutputFormatString)] = value; }
        #endregion

        #region Remembered state
        /// <summary>The workspace used last (a FTM.UI.Common.Constants.Menus value).</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastUsedWS { get => (int)this[nameof(LastUsedWS)]; set => this[nameof(LastUsedWS)] = value; }

        /// <summary>
        /// The default "700, 520" converts to a Size of width 700 and height 520.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("700, 520")]
        public Size SourceLinkToPersonPlaceDialogSize { get => (Size)this[nameof(SourceLinkToPersonPlaceDialogSize)]; set => this[nameof(SourceLinkToPersonPlaceDialogSize)] = value; }
        #endregion
    }
}
