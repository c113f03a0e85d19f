namespace FTM.Shared
{
    /// <summary>
    /// Process-wide switch: a background job that walks the tree turns off the sweeping of dead weak event
    /// subscribers while it runs; code that sweeps them checks <see cref="IsCleanupDisable"/> first.
    /// </summary>
    public static class WeakEventManagerHelper
    {
        private static volatile bool _cleanupDisabled;

        /// <summary>Whether the cleanup of dead weak subscribers is switched off.</summary>
        public static bool IsCleanupDisable => _cleanupDisabled;

        /// <summary>Switches the cleanup off (true) or back on (false).</summary>
        public static void DisableCleanup(bool disable)
        {
            _cleanupDisabled = disable;
        }
    }
}
