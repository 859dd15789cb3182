namespace RalveZa.UI.Models
{
    /// <summary>
    /// Represents the base state of the plugin.
    /// </summary>
    public enum ApplicationStatus
    {
        /// <summary>
        /// Learning Optimization.
        /// </summary>
        Learning = 0,

        /// <summary>
        /// Paused.
        /// </summary>
        Paused = 1,

        /// <summary>
        /// Optimized.
        /// </summary>
        Optimized = 2,

        /// <summary>
        /// Imported.
        /// </summary>
        Imported = 3,

        /// <summary>
        /// Restart PC.
        /// </summary>
        RestartPC = 4,

        /// <summary>
        /// None
        /// </summary>
        None = 5
    }
}
