using RalveZa.UI.Models;

namespace RalveZa.UI.DynamicIndicators
{
    /// <summary>
    /// A dynamic navigation indicator of a plugin.
    /// </summary>
    public class DynamicIndicator : IDynamicIndicator
    {
        /// <summary>
        /// Indicates whether the dynamic indicator can be used.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Gets or sets the dynamic indicator type.
        /// </summary>
        public DynamicIndicatorTypes IndicatorType { get; set; }

        /// <summary>
        /// Gets or sets the dynamic indicator data model.
        /// </summary>
        public object DataModel { get; set; }
    }
}
