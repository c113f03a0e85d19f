using System.Configuration;

namespace FTM.UI.SourceModule.Properties
{
    /// <summary>
    /// The Sources workspace's user settings: which panels are open and their sizes.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default => _default;

        /// <summary>Whether the left (groups) panel is open.</summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsSourceIndexOpen
        {
            get => (bool)this[nameof(IsSourceIndexOpen)];
            set => this[nameof(IsSourceIndexOpen)] = value;
        }

        /// <summary>Width of the left panel; -1 for the default.</summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public int SourceIndexSplitDistance
        {
            get => (int)this[nameof(SourceIndexSplitDistance)];
            set => this[nameof(SourceIndexSplitDistance)] = value;
        }

        /// <summary>Whether the bottom (tabs) panel is open.</summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsSourceBottomPanelOpen
        {
            get => (bool)this[nameof(IsSourceBottomPanelOpen)];
            set => this[nameof(IsSourceBottomPanelOpen)] = value;
        }

        /// <summary>Height of the bottom panel; -1 for the default.</summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public int SourceBottomPanelSize
        {
            get => (int)this[nameof(SourceBottomPanelSize)];
            set => this[nameof(SourceBottomPanelSize)] = value;
        }

        /// <summary>Width of the right (edit) panel; -1 for the default.</summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public int SourceCollectionVerticalPanelSize
        {
            get => (int)this[nameof(SourceCollectionVerticalPanelSize)];
            set => this[nameof(SourceCollectionVerticalPanelSize)] = value;
        }
    }
}
