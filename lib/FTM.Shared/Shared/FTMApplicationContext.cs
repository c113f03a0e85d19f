namespace FTM.Shared
{
    /// <summary>How the program shows its parts.</summary>
    public static class FTMApplicationContext
    {
        /// <summary>
        /// True: each workspace is shown in the shell's "MainWorkspace" when its work item is activated
        /// (rather than staying in place and being hidden and shown).
        /// </summary>
        public static bool IsUsingWorkspaceEnabled => true;
    }
}
