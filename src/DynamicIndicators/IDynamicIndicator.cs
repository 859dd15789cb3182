using RalveZa.UI.Models;

namespace RalveZa.UI.DynamicIndicators
{
    /// <summary>
    /// This interface represent dynamic navigation indicator.
    /// </summary>
    public interface IDynamicIndicator
    {
        /// <summary>
        /// Indicates whether the dynamic indicator can be used.
        /// </summary>
        bool IsAvailable { get; set; }

        /// <summary>
        /// Gets the dynamic indicator type.
        /// </summary>
        DynamicIndicatorTypes IndicatorType { get; set; }

        /// <summary>
        /// Gets or sets the dynamic indicator data model.
        /// </summary>
        object DataModel { get; set; }
    }
}
