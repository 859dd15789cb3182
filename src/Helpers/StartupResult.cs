namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Enum for start up results.
    /// </summary>
    public enum StartupResult
    {
        /// <summary>
        /// Continue startup flow.
        /// </summary>
        ContinueStartup = 0,

        /// <summary>
        /// Break startup flow.
        /// </summary>
        BreakStartup = 1,

        /// <summary>
        /// First instance was found and activated.
        /// </summary>
        FirstInstanceActivated = 2,

        /// <summary>
        /// Cannot find and activate first instance.
        /// </summary>
        FailedActivateFirstInstance = 3
    }
}
