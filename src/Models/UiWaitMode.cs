namespace RalveZa.UI.Models
{
    /// <summary>
    /// Enum of all possible states of the Wait control.
    /// </summary>
    public enum UiWaitMode
    {
        /// <summary>
        /// MfuLoading.
        /// </summary>
        MfuLoading = 0,
        
        /// <summary>
        /// PerfAppsLoading.
        /// </summary>
        PerfAppsLoading = 1,

        /// <summary>
        /// GenericWait.
        /// </summary>
        GenericWait = 2
    }
}
