namespace RalveZa.UI.Models
{
    /// <summary>
    /// Enum for Adaptive Battery option.
    /// </summary>
    public enum AdaptiveBatteryStatus
    {
        /// <summary>
        /// Represent normal state.
        /// </summary>
        Normal,

        /// <summary>
        /// Represent soft dependency failure.
        /// </summary>
        SoftDependencyFailure
    }
}
