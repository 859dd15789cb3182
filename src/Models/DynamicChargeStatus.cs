namespace RalveZa.UI.Models
{
    /// <summary>
    /// Enum for Dynamic Charge option.
    /// </summary>
    public enum DynamicChargeStatus
    {
        /// <summary>
        /// Represent normal state.
        /// </summary>
        Normal,

        /// <summary>
        /// Represent dependency failure.
        /// </summary>
        DependencyFailure,

        /// <summary>
        /// Represent custom battery mode.
        /// </summary>
        CustomChargeMode,

        /// <summary>
        /// Represent advanced battery mode.
        /// </summary>
        AdvancedChargeMode,

        /// <summary>
        /// Represent lcl battery mode.
        /// </summary>
        LclBattery
    }
}
