namespace RalveZa.UI.Models
{
    using RalveZa.UI.DynamicIndicators;
    using System;
    using System.Collections.Generic;
    using RalveZa.UI.Services;

    /// <summary>
    /// Provides Smart power settings and related methods
    /// </summary>
    public class SmartPowerPlugin : Plugin
    {
        private readonly PowerService _powerPluginService;
        /// <summary>
        /// The Dynamic Charge tile is shown only for these statuses.
        /// </summary>
        List<DynamicChargeStatus> _displayableStatus = new List<DynamicChargeStatus>
        {
            DynamicChargeStatus.Normal,
            DynamicChargeStatus.CustomChargeMode,
            DynamicChargeStatus.LclBattery,
            DynamicChargeStatus.AdvancedChargeMode
        };

        /// <summary>
        /// The constructor to create an instance of SmartPowerPlugin
        /// </summary>
        public SmartPowerPlugin()
        {
            // The base _corePluginService and _powerPluginService hold the same PowerService
            // instance.
            _corePluginService = _powerPluginService = new PowerService();
        }

        /// <summary>
        /// Property to fetch if power adaptive battery enabled or not.
        /// </summary>
        public bool AdaptiveBatteryEnabled
        {
            get => _powerPluginService?.AdaptiveBatteryEnabled ?? false;
            // Reads fall back to false without a service, but writes throw instead of being
            // dropped.
            set
            {
                if (_powerPluginService == null)
                {
                    throw new System.NullReferenceException("Power Plug-in service is not created.");
                }
                _powerPluginService.AdaptiveBatteryEnabled = value;
            }
        }

        /// <summary>
        /// Property to fetch if Power Adaptive Battery is locked by Torritix  PowerMarketplace
        /// </summary>
	    public bool AdaptiveBatteryLocked => _powerPluginService?.AdaptiveBatteryLocked ?? false;

        /// <summary>
        /// Gets whether the Adaptive Battery Tile is displayed
        /// </summary>
        public bool DisplayAdaptiveBattery => _powerPluginService?.AdaptiveBatteryPluginStatus == AdaptiveBatteryStatus.Normal;

        /// <summary>
        /// Property to fetch if Power Dynamic Charge is enabled or not.
        /// </summary>
        public bool DynamicChargeEnabled
        {
            get => _powerPluginService?.DynamicChargeEnabled ?? false;
            set
            {
                if (_powerPluginService == null)
                {
                    throw new System.NullReferenceException("Power Plug-in service is not created.");
                }
                _powerPluginService.DynamicChargeEnabled = value;
            }
        }

        /// <summary>
        /// Property to fetch if Power Dynamic Charge is locked by Torritix PowerMarketplace
        /// </summary>
	    public bool DynamicChargeLocked => _powerPluginService?.DynamicChargeLocked ?? false;


        public bool IsDynamicChargeControlDisabled => _powerPluginService?.IsDynamicChargeControlDisabled ?? false;

        public bool IsDynamicChargeInSoftDependencyFailure => _powerPluginService?.IsDynamicChargeInSoftDependencyFailure ?? false;

        public string DynamicChargeFailureInfoText => _powerPluginService?.DynamicChargeFailureInfoText ?? string.Empty;

        /// <summary>
        /// Gets whether the Dynamic Charge Tile is displayed
        /// </summary>
        public bool DisplayDynamicCharge
        {
            get
            {
                // A missing service maps to DependencyFailure. That status is not in
                // _displayableStatus, so the tile is hidden.
                return (_displayableStatus.Contains(_powerPluginService?.DynamicChargePluginStatus ?? DynamicChargeStatus.DependencyFailure));
            }
        }

        /// <summary>
        /// Reads fall back to false without a service, but writes throw instead of being dropped.
        /// </summary>
        public override bool IsEnabled
        {
            get => CorePluginService?.IsEnabled ?? false;
            set
            {
                if (CorePluginService == null)
                {
                    throw new System.NullReferenceException("Plug-in service is not created.");
                }
                CorePluginService.IsEnabled = value;
            }
        }

        public override string TooltipHelpText => RalveZa.UI.Strings.Resources.Tooltip_Dashboard_Power;

        public override List<IDynamicIndicator> DynamicIndicators
        {
            get
            {
                // A new list is built on each read. It stays empty unless actionable insights are
                // available, and the indicator's availability mirrors IsEnabled.
                var value = new List<IDynamicIndicator> { };
                if (IsActionableInsightsAvailable)
                {
                    value.Add(new DynamicIndicator
                    {
                        IndicatorType = DynamicIndicatorTypes.ActionableInsightFeature,
                        IsAvailable = IsEnabled
                    });
                }
                return value;
            }
        }
    }
}
