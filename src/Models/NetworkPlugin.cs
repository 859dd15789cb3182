namespace RalveZa.UI.Models
{
    using System.Collections.Generic;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Services;
    using RalveZa.UI.Strings;
    using DynamicIndicators;
    using RalveZa.Contract.RalveZaConfiguration;

    /// <summary>
    /// The network plugin model.
    /// </summary>
    /// <seealso cref="Plugin" />
    public class NetworkPlugin : Plugin
    {
        /// <summary>
        /// A typed reference to the same service is kept so that network-only settings can be
        /// reached without casting the base field.
        /// </summary>
        private readonly NetworkService _networkService;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkPlugin"/> class.
        /// </summary>
        public NetworkPlugin()
        {
            // The chained assignment makes both fields refer to one NetworkService instance.
            _corePluginService = _networkService = new NetworkService();

            if (_corePluginService.IsAvailable)
            {
                if (_corePluginService.IsEnabled)
                {
                    // The auto-switching suggestion is disabled only when auto-switching is
                    // already on; otherwise its status is left unchanged.
                    if (AutoSwitchEnable)
                    {
                        SuggestionHelper.SetStatus(SuggestionId.AutomaticNetworkSwitching, DisplayableElementStatus.Disabled);
                    }

                    // Whenever the service is enabled, the traffic suggestion is hidden.
                    SuggestionHelper.SetStatus(SuggestionId.OptimizeNetworkTraffic, DisplayableElementStatus.Hidden);
                }
                else
                {
                    // When the service is available but not enabled, the OptimizeNetworkTraffic
                    // status is left as it was.
                    SuggestionHelper.SetStatus(SuggestionId.AutomaticNetworkSwitching, DisplayableElementStatus.Hidden);
                }
            }
            else
            {
                // When the service is unavailable, both network suggestions are hidden.
                SuggestionHelper.SetStatus(SuggestionId.AutomaticNetworkSwitching, DisplayableElementStatus.Hidden);
                SuggestionHelper.SetStatus(SuggestionId.OptimizeNetworkTraffic, DisplayableElementStatus.Hidden);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto switch enable].
        /// </summary>
        /// <value><c>true</c> if [auto switch enable]; otherwise, <c>false</c>.</value>
        public bool AutoSwitchEnable
        {
            // This passes straight through to the service with no caching, so every read and write
            // reaches NetworkService.
            get { return _networkService.AutoSwitchEnable; }
            set { _networkService.AutoSwitchEnable = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [Automatic Network Switching Locked].
        /// </summary>
        /// <value><c>true</c> if [Automatic Network Switching Locked]; otherwise, <c>false</c>.</value>
        public bool AutomaticNetworkSwitchingLocked
        {
            get { return _networkService.AutomaticNetworkSwitchingLocked; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [optimize traffic enable].
        /// </summary>
        /// <value><c>true</c> if [optimize traffic enable]; otherwise, <c>false</c>.</value>
        public bool OptimizeTrafficEnable
        {
            get { return _networkService.OptimizeTrafficEnable; }
            set { _networkService.OptimizeTrafficEnable = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [Optimize Network Traffic Locked].
        /// </summary>
        /// <value><c>true</c> if [Optimize Network Traffic Locked]; otherwise, <c>false</c>.</value>
        public bool OptimizeNetworkTrafficLocked
        {
            get { return _networkService.OptimizeNetworkTrafficLocked; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [conference bandwidth performance enable].
        /// </summary>
        /// <value><c>true</c> if [conference bandwidth performance enable]; otherwise, <c>false</c>.</value>
        public bool ConferenceBandwidthPerformanceEnable
        {
            get { return _networkService.ConferenceBandwidthPerformanceEnable; }
            set { _networkService.ConferenceBandwidthPerformanceEnable = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [conference bandwidth locked].
        /// </summary>
        /// <value><c>true</c> if [conference bandwidth locked]; otherwise, <c>false</c>.</value>
        public bool ConferenceBandwidthLocked
        {
            get { return _networkService.ConferenceBandwidthLocked; }
        }

        /// <summary>
        /// Gets the tooltip help text.
        /// </summary>
        /// <value>
        /// The tooltip help text.
        /// </value>
        public override string TooltipHelpText
        {
            get
            {
                return Resources.Tooltip_Dashboard_Network;
            }
        }

        /// <summary>
        /// Gets the dynamic indicators.
        /// </summary>
        /// <value>
        /// The dynamic indicators.
        /// </value>
        public override List<IDynamicIndicator> DynamicIndicators
        {
            get
            {
                // The new-feature indicator is added before the actionable-insight indicator.
                var dynamicIndicatorList = new List<IDynamicIndicator>();

                // New Feature Indicator
                if (DisplayNewFeatureIndicator())
                {
                    dynamicIndicatorList.Add(new DynamicIndicator
                    {
                        IndicatorType = DynamicIndicatorTypes.NewFeatureIndicator,
                        IsAvailable = this.IsEnabled
                    });
                }

                // Actionable Insights Indicator
                if (IsActionableInsightsAvailable)
                {
                    dynamicIndicatorList.Add(new DynamicIndicator
                    {
                        IndicatorType = DynamicIndicatorTypes.ActionableInsightFeature,
                        IsAvailable = this.IsEnabled
                    });
                }

                return dynamicIndicatorList;
            }
        }

        /// <summary>
        /// Displays the new feature indicator.
        /// </summary>
        /// <returns>Flag determining if the new feature indicator should be shown.</returns>
        private bool DisplayNewFeatureIndicator()
        {
            // The indicator shows once. The first call made while the plugin is enabled stores a
            // value, and any non-empty stored value suppresses the indicator afterwards. A stored
            // value that is not a string becomes null here and counts as never shown.
            if (string.IsNullOrEmpty(PluginLocalAppSettingsHelper.GetLocalAppSetting("DisplayNewFeatureIndicator") as string))
            {
                if (IsEnabled)
                {
                    // Reading DynamicIndicators therefore writes a local setting as a side effect.
                    PluginLocalAppSettingsHelper.SetLocalAppSetting("DisplayNewFeatureIndicator", "true");
                    return true;
                }
                else
                {
                    // Nothing is stored while the plugin is disabled, so the indicator can still
                    // appear once it is enabled.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
