namespace RalveZa.UI.Models
{
    /// <summary>
    /// Represents dynamic indicator types.
    /// </summary>
    public enum DynamicIndicatorTypes
    {
        /// <summary>
        /// Represents new feature types
        /// </summary>
        NewFeatureIndicator,

        /// <summary>
        /// Represents actionable insights
        /// </summary>
        ActionableInsightFeature,

        /// <summary>
        /// Represents app performance score
        /// </summary>
        AppPerformanceScoreIndicator
    }
}
