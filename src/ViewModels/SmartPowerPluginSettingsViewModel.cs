/*
 * Binds the smart-power settings page to a SmartPowerPlugin and exposes two features, adaptive
 * battery and dynamic charge, each with visibility, lock and enabled state taken from the plugin.
 * Turning one feature off while the other is already off also switches the plugin off through
 * IsEnabled. IsEnabled caches the plugin's state on first read and refreshes the view whenever
 * that state changes. Getters fall back to defaults when there is no plugin, while setters throw.
 */
using System;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Models;
using RalveZa.UI.Services;

namespace RalveZa.UI.ViewModels
{
    public class SmartPowerPluginSettingsViewModel : PluginViewModel<SmartPowerPlugin>
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SmartPowerPluginSettingsViewModel));

        public SmartPowerPluginSettingsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info($"Created");
            Plugin?.CorePluginService.InitValues();
        }

        /// <summary>
        /// With no plugin the section is shown by default.
        /// </summary>
        public bool AdaptiveBatteryVisibility => Plugin?.DisplayAdaptiveBattery ?? true;

        public bool AdaptiveBatteryEnabled
        {
            get => Plugin?.AdaptiveBatteryEnabled ?? false;
            set
            {
                if (Plugin == null)
                {
                    throw new Exception($"Plug-in is not created.");
                }

                Plugin.AdaptiveBatteryEnabled = value;

                // With both features on, turning adaptive battery off leaves the plugin enabled.
                // Turning dynamic charge off afterwards disables the plugin through the setter
                // below.
                if (!value && !DynamicChargeEnabled)
                {
                    IsEnabled = false;
                }

                NotifyOfPropertyChange(() => AdaptiveBatteryEnabled);
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        public override bool IsStateLocked => Plugin?.CorePluginService.StateLocked ?? false;

        public bool AdaptiveBatteryLocked => Plugin?.AdaptiveBatteryLocked ?? false;

        public double EnabledOpacity => IsEnabled ? 1.0 : 0.4;

        public bool DynamicChargeEnabled
        {
            get => Plugin?.DynamicChargeEnabled ?? false;
            set
            {
                if (Plugin == null)
                {
                    throw new Exception($"Plug-in is not created.");
                }

                Plugin.DynamicChargeEnabled = value;

                if (!value && !AdaptiveBatteryEnabled)
                {
                    IsEnabled = false;
                }

                NotifyOfPropertyChange(() => DynamicChargeEnabled);
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        public bool DynamicChargeLocked => Plugin?.DynamicChargeLocked ?? false;

        public bool IsDynamicChargeControlDisabled => Plugin?.IsDynamicChargeControlDisabled ?? false;

        public bool IsDynamicChargeInSoftDependencyFailure => Plugin?.IsDynamicChargeInSoftDependencyFailure ?? false;

        public bool DynamicChargeVisibility => Plugin?.DisplayDynamicCharge ?? true;

        public string DynamicChargeFailureInfoText => Plugin?.DynamicChargeFailureInfoText ?? string.Empty;

        public override bool IsEnabled
        {
            get
            {
                // On the first read the state is copied from the plugin and the view is refreshed
                // once, so the first binding read also sets up the view.
                if (_isEnabled == null)
                {
                    _isEnabled = Plugin?.IsEnabled ?? false;
                    EnableDisablePluginView();
                }

                return _isEnabled ?? false;
            }
            set
            {
                if (Plugin == null)
                {
                    throw new Exception($"Plug-in is not created.");
                }

                // The plugin is written before the cache, and then every property that depends on
                // the state is re-notified, including the two feature toggles and the opacity.
                Plugin.IsEnabled = value;
                _isEnabled = value;
                EnableDisablePluginView();
                NotifyOfPropertyChange(() => IsEnabled);
                NotifyOfPropertyChange(() => AdaptiveBatteryEnabled);
                NotifyOfPropertyChange(() => DynamicChargeEnabled);
                NotifyOfPropertyChange(() => EnabledOpacity);
            }
        }

        public override bool IsToggleButtonEnabled
        {
            get
            {
                if (Plugin != null)
                {
                    // The master toggle is locked while any feature is both locked and on.
                    // Adaptive battery locked and on gives false. Adaptive battery locked but off,
                    // with dynamic charge unlocked, gives true.
                    if ((Plugin.AdaptiveBatteryLocked && Plugin.AdaptiveBatteryEnabled) || (Plugin.DynamicChargeLocked && Plugin.DynamicChargeEnabled))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
                return false;
            }
        }

        public void ToggleAdaptiveBattery(object sender, EventArgs e)
        {
            // Toggles through the property so the rule that disables the plugin when both features
            // are off still applies.
            AdaptiveBatteryEnabled = !AdaptiveBatteryEnabled;
            _Logger.Info($"Adaptive Battery Enabled : {AdaptiveBatteryEnabled}");
        }

        public void ToggleDynamicCharge(object sender, EventArgs e)
        {
            DynamicChargeEnabled = !DynamicChargeEnabled;
            _Logger.Info($"Dynamic Charge Enabled : {DynamicChargeEnabled}");
        }
    }
}
