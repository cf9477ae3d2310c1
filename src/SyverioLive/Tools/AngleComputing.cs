namespace CYTATOR.SyverioLive.Tools
{
    /// <summary>
    /// Used to provide constants to serialize into the Syverio setting file.
    /// </summary>
    public enum AngleComputing
    {
        /// <summary>
        /// Saved settings refer to these members; renaming or reordering them can break existing
        /// files.
        /// </summary>
        VectorProduct,
        VectorProjection,
        LocalRotation
    }
}
