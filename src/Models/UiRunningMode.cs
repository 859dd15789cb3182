namespace RalveZa.UI.Models
{
    /// <summary>
    /// Enum of all possible states of the Overlay control.
    /// </summary>
    public enum UiRunningMode
    {
        /// <summary>
        /// Default.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Headless user mode.
        /// </summary>
        HeadlessMode = 1,

        /// <summary>
        /// Service Loading.
        /// </summary>
        ServiceLoading = 2,

        /// <summary>
        /// Service not running.
        /// </summary>
        ServiceNotRunning = 3,

        /// <summary>
        /// Service missing.
        /// </summary>
        ServiceMissing = 4,

        /// <summary>
        /// UII unknown state.
        /// </summary>
        UnrecoverableUiIssue = 5,
        
        /// <summary>
        /// Processing in progress.
        /// </summary>
        ProcesingInProgress = 6,

        /// <summary>
        /// AppPerformance LearnOptimize Info.
        /// </summary>
        AppPerf_LearnOptimize_Info = 7,

        /// <summary>
        /// Iuas service missing.
        /// </summary>
        IuasServiceMissing = 8,

        /// <summary>
        /// Generic Error.
        /// </summary>
        GenericError = 9,

        /// <summary>
        /// Missing dependent software.
        /// </summary>
        MissingDependentSoftware = 10,

        /// <summary>
        /// The instance is currently loading.
        /// </summary>
        WaitDDVInitializing = 11,

        /// <summary>
        /// The instance is currently onboarding.
        /// </summary>
        Onboarding = 12,

        /// <summary>
        /// The instance is currently giving feedback.
        /// </summary>
        Feedback = 13,

        /// <summary>
        /// The instance is currently getting tutorial details.
        /// </summary>
        Tutorial = 14
    }
}
