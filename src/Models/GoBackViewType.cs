namespace RalveZa.UI.Models
{
    /// <summary>
    /// Provides view types.
    /// </summary>
    public enum GoBackViewType
    {
        /// <summary>
        /// Clear go back button on navigation.
        /// </summary>
        None,

        /// <summary>
        /// Displays go back button for AppPerf.
        /// </summary>
        AppPerformance,

        /// <summary>
        /// Displays go back button for ProxSensor.
        /// </summary>
        ProximitySensor,

        /// <summary>
        /// Displays go back button for Audio.
        /// </summary>
        AudioPlugin,

        /// <summary>
        /// Displays go back button for SmartPower.
        /// </summary>
        SmartPower,

        /// <summary>
        /// Displays go back button for perfFeed.
        /// </summary>
        PerformanceFeed,

        /// <summary>
        /// Displays go back button for Preferences.
        /// </summary>
        Preferences,

        /// <summary>
        /// Displays go back button for analytics.
        /// </summary>
        Analytics
    }
}
