namespace CYTATOR.SyverioLive.UI
{
    /// <summary>
    /// Used to provide constants to serialize into the Syverio setting file.
    /// </summary>
    public enum MainView
    {
        /// <summary>
        /// Saved settings refer to these members; renaming or reordering them can break existing
        /// files.
        /// </summary>
        Project,
        Live,
        Dashboard,
        Statistics
    }
}
