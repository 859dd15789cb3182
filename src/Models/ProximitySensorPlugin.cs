namespace RalveZa.UI.Models
{
    using System;
    using System.Collections.Generic;

    using RalveZa.UI.DynamicIndicators;
    using RalveZa.UI.Services;

    using Resources = RalveZa.UI.Strings.Resources;
    using RalveZa.UI.Helpers;
    using RalveZa.Contract.RalveZaConfiguration;
    using RalveZa.UI.Strings.StickyBanners;

    /// <summary>
    /// Provides proximity sensor feature state and related methods
    /// </summary>
    public class ProximitySensorPlugin : Plugin
    {
        #region Private fields

        private readonly ProximitySensorService _proximitySensorService;
        string _actionableInsightsTooltipText = "Actionable Insights Available. Go to plugin settings to know more.";
        #endregion

        /// <summary>
        /// The constructor to create an instance of ProximitySensorPlugin
        /// </summary>
        public ProximitySensorPlugin()
        {
            _corePluginService = _proximitySensorService = new ProximitySensorService();

            bool pluginIsEnabled = _corePluginService.IsAvailable && _corePluginService.IsEnabled;

            if (pluginIsEnabled && _proximitySensorService.WalkAwayLock && !_proximitySensorService.WalkAwayLockLocked && !_proximitySensorService.LockTimerLockedFromSettings)
            {
                SuggestionHelper.SetStatus(SuggestionId.WalkAwayLockOSTilt, DisplayableElementStatus.Enabled);
            }
            else
            {
                SuggestionHelper.SetStatus(SuggestionId.WalkAwayLockOSTilt, DisplayableElementStatus.Disabled);
            }

            if (pluginIsEnabled && IsCVFPlatform && !_proximitySensorService.EnableWithCameraBasedDetection &&
                !_proximitySensorService.EnableWithCameraBasedDetectionLocked)
            {
                SuggestionHelper.SetStatus(SuggestionId.CameraBasedDetection, DisplayableElementStatus.Enabled);
                StickyBannerHelper.SetStatus(StickyBannerId.UseCameraBasedDetection, DisplayableElementStatus.Enabled);
                _actionableInsightsTooltipText = StickyBannerResources.PresenceDetectionAccuracy;
            }
            else if (pluginIsEnabled && !IsCVFPlatform && !_proximitySensorService.EnableWithCameraBasedDetection && !_proximitySensorService.EnableWithCameraBasedDetectionLocked)
            {
                if(StickyBannerHelper.GetStatus(StickyBannerId.PDLockedIndication) != DisplayableElementStatus.Hidden)
                {
                    StickyBannerHelper.SetStatus(StickyBannerId.PDLockedIndication, DisplayableElementStatus.Enabled);
                    _actionableInsightsTooltipText = StickyBannerResources.PresenceDetectionLockIndication;
                }
                
            }
            else
            {
                SuggestionHelper.SetStatus(SuggestionId.CameraBasedDetection, DisplayableElementStatus.Disabled);
                StickyBannerHelper.SetStatus(StickyBannerId.UseCameraBasedDetection, DisplayableElementStatus.Disabled);
                StickyBannerHelper.SetStatus(StickyBannerId.PDLockedIndication, DisplayableElementStatus.Disabled);
            }
        }

        /// <summary>
        /// Gets display snooze button states
        /// </summary>
        public override bool DisplaySnoozeButton => IsEnabled && WalkAwayLock && SnoozeTimer == 0;

        /// <summary>
        /// Gets show informational button state
        /// </summary>
        public override bool IsActionableInsightsAvailable
        {
            get
            {
                return StickyBannerHelper.IsStickyBannersEnabled && (StickyBannerHelper.GetStatus(StickyBannerId.PDLockedIndication) == DisplayableElementStatus.Enabled || StickyBannerHelper.GetStatus(StickyBannerId.UseCameraBasedDetection) == DisplayableElementStatus.Enabled);
            }
        }

        /// <summary>
        /// Gets the Informational Text 
        /// </summary>
        public override string ActionableInsightsTooltipText => _actionableInsightsTooltipText;

        /// <summary>
        /// Gets the value which specifies if Auto Lock Settings disabled or not.
        /// </summary>
        public bool ProximityPluginFailed
        {
            get {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                return _proximitySensorService.ProximityPluginFailed;
            }
            
        }

        /// <summary>
        /// Gets display snooze button states
        /// </summary>
        public override bool DisplayStopSnoozeButton => IsEnabled && !WalkAwayLock && SnoozeTimer > 0;

        /// <summary>
        /// Property to fetch if WalkAwayLock is enabled or not.
        /// </summary>
        public bool WalkAwayLock
        {
            get
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                return _proximitySensorService.WalkAwayLock;
            }
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.WalkAwayLock = value;
            }
        }

        public bool WalkAwayLockLocked => _proximitySensorService?.WalkAwayLockLocked ?? false;

        /// <summary>
        /// Get or sets value which indicates SnoozeTimer value
        /// </summary>
        public int SnoozeTimer
        {
            get => _proximitySensorService?.SnoozeTimer ?? 0;
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.SnoozeTimer = value;
            }
        }


        /// <summary>
        /// Get or sets value which indicates LockTimer value
        /// </summary>
        public int LockTimer
        {
            get => _proximitySensorService?.LockTimer ?? 1;
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.LockTimer = value;
            }
        }

        /// <summary>
        /// Gets the value which specifies if LockTimer is locked by RalveZa Policy
        /// </summary>
        public bool LockTimerLocked => (_proximitySensorService?.LockTimerLocked ?? false) || WalkAwayLockLocked;

        /// <summary>
        /// Get or sets value which indicates WakeOnApproach value
        /// </summary>
        public bool WakeOnApproach
        {
            get
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                return _proximitySensorService.WakeOnApproach;
            }
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.WakeOnApproach = value;
            }
        }

        /// <summary>
        /// Gets the value which specifies if WakeOnApproach is locked by RalveZa Policy
        /// </summary>
        public bool WakeOnApproachLocked => _proximitySensorService?.WakeOnApproachLocked ?? false;

        /// <summary>
        /// Property to fetch if Power EnableWithExternalMonitor is enabled or not.
        /// </summary>
        public bool EnableWithExternalMonitor
        {
            get
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                return _proximitySensorService.EnableWithExternalMonitor;
            }
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.EnableWithExternalMonitor = value;
            }
        }

        /// <summary>
        /// Property to fetch if Power EnableWithExternalMonitor is locked by Torritix  PowerMarketplace
        /// </summary>
        public bool EnableWithExternalMonitorLocked => _proximitySensorService?.EnableWithExternalMonitorLocked ?? false;

        /// <summary>
        /// Property to ensure system is in cvf power mode. If so, show relevant UX
        /// </summary>
        public bool IsCVFPlatform => _proximitySensorService?.IsCVFPlatform() ?? false;

        /// <summary>
        /// Property to fetch if Power EnableWithCameraBasedDetection is enabled or not.
        /// </summary>
        public bool EnableWithCameraBasedDetection
        {
            get
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                return _proximitySensorService.EnableWithCameraBasedDetection;
            }
            set
            {
                if (_proximitySensorService == null)
                {
                    throw new NullReferenceException("Proximity Sensor Plug-in service is not created.");
                }
                _proximitySensorService.EnableWithCameraBasedDetection = value;
            }
        }

        /// <summary>
        /// Property to fetch if Power EnableWithCameraBasedDetection is locked by Torritix  PowerMarketplace
        /// </summary>
        public bool EnableWithCameraBasedDetectionLocked => _proximitySensorService?.EnableWithCameraBasedDetectionLocked ?? false;

        /// <summary>
        /// Gets the summary for tool tip help text in UX 
        /// </summary>
        public override string TooltipHelpText => Resources.Tooltip_Dashboard_ProximitySensor;

        public override List<IDynamicIndicator> DynamicIndicators
        {
            get
            {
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
