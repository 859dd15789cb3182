namespace RalveZa.UI.Models
{
    /// <summary>
    ///  This represents PerformanceFeedStatus.
    /// </summary>
    public enum PerformanceFeedStatus
    {
        /// <summary>
        /// Performance feed status is okay.
        /// </summary>
        OK = 0,

        /// <summary>
        /// Performance feed status is info.
        /// </summary>
        Info = 1,

        /// <summary>
        /// Performance feed status is warning.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// Performance feed status is critical.
        /// </summary>
        Critical = 3
    }
}
