namespace RalveZa.UI.Models
{
    using System.Collections.Generic;
    using RalveZa.UI.DynamicIndicators;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Services;
    using RalveZa.Contract.RalveZaConfiguration;
    using RalveZa.UI.Strings;
    using RalveZa.UI.Strings.StickyBanners;

    /// <summary>
    /// Provides audio feature state and related methods
    /// </summary>
    public class AudioPlugin : Plugin
    {
        private readonly AudioService _audioService;

        /// <summary>
        /// The constructor to create an instance of AudioPlugin
        /// </summary>
        public AudioPlugin()
        {
            // One instance fills both fields. The base class reads shared state through
            // _corePluginService, and this class keeps the AudioService-typed reference for
            // audio-only members.
            _corePluginService = _audioService = new AudioService();
            // The suggestion is enabled only when the service is both available and enabled. The
            // status is set once here, and nothing in this class updates it when IsEnabled changes
            // later.
            if (_corePluginService.IsAvailable && _corePluginService.IsEnabled)
            {
                SuggestionHelper.SetStatus(SuggestionId.Audio, DisplayableElementStatus.Enabled);
            }
            else
            {
                SuggestionHelper.SetStatus(SuggestionId.Audio, DisplayableElementStatus.Disabled);
            }
        }
        #region Props

        /// <summary>
        /// Gets or sets the value which specifies if Audio 3D feature should be used or not.
        /// </summary>
        public bool Audio3D
        {
            get => _audioService.Audio3D;
            // These setters write straight through to the service without raising PropertyChanged,
            // unlike the base IsEnabled setter.
            set => _audioService.Audio3D = value;
        }

        /// <summary>
        /// Gets the value which specifies if Audio 3D feature in locked by RalveZa Policy
        /// </summary>
        public bool Audio3DLocked => _audioService.Audio3DLocked;

        /// <summary>
        /// Gets value indicating whether headphone hardware is equipped with jack detect or not for Automute support
        /// </summary>
        public bool IsSupportAutoMuteFeature => _audioService.IsSupportAutoMuteFeature;

        /// <summary>
        /// Get or sets value which indicates Automute feature status.
        /// </summary>
        public bool AutoMuteEnabled
        {
            get { return _audioService.AutoMuteEnabled; }
            set { _audioService.AutoMuteEnabled = value; }
        }

        /// <summary>
        /// Gets the value which indicates whether Automute feature is locked by ralveza policy, 
        /// `true` if locked otherwise `false`
        /// </summary>
        public bool AutoMuteLocked => _audioService.AutoMuteLocked;

        /// <summary>
        /// Gets or sets the value which specifies Audio environment which user has selected.
        /// </summary>
        public AudioEnvironment Environment
        {
            get => _audioService.AudioEnvironment;
            set => _audioService.AudioEnvironment = value;
        }

        /// <summary>
        /// Gets the value which specifies if Audio environment feature in locked by RalveZa Policy
        /// </summary>
        public bool AudioEnvironmentLocked => _audioService.AudioEnvironmentLocked;

        /// <summary>
        /// Gets the value if device supports Nexidia audio.
        /// </summary>
        public bool IsNxosEnabled => _audioService.IsNxosEnabled;


        /// <summary>
        /// Property toggle the headphone<->speaker jack if device supports 2 jacks headphone and speaker
        /// </summary>
	    public bool JackNotification
        {
            get => _audioService.JackNotification;
            set => _audioService.JackNotification = value;
        }

        /// <summary>
        /// Property to fetch if jacknotification policy is locked by Torritix  PowerMarketplace
        /// </summary>
	    public bool JackNotificationLocked => _audioService.JackNotificationLocked;

        #endregion

        /// <summary>
        /// This replaces the base default of DisplayName.
        /// </summary>
        public override string TooltipHelpText => Resources.Tooltip_Dashboard_Audio;

        /// <summary>
        /// Gets informational tooltip text
        /// </summary>
        public override string ActionableInsightsTooltipText =>
            StickyBannerResources.AudioStickyBannerText;
            
        /// <summary>
        /// Gets show informational button state
        /// </summary>
        public override bool IsActionableInsightsAvailable
        {
            get
            {
                // Both the global sticky-banner switch and a missing driver are required. With
                // banners off, a missing driver shows no insight.
                return StickyBannerHelper.IsStickyBannersEnabled && IsDriverNotFound;
            }
        }

        /// <summary>
        /// Gets the value which indicates Audio driver not found
        /// </summary>
        public bool IsDriverNotFound => _audioService.IsDriverNotFound;

        /// <summary>
        /// A new list is built on every read. It is empty unless the actionable insight is
        /// available.
        /// </summary>
        public override List<IDynamicIndicator> DynamicIndicators
        {
            get
            {
                var value = new List<IDynamicIndicator> {};
                if (IsActionableInsightsAvailable)
                {
                    // The check above already required IsDriverNotFound, so this normally adds an
                    // indicator marked available.
                    value.Add(new DynamicIndicator
                    {
                        IndicatorType = DynamicIndicatorTypes.ActionableInsightFeature,
                        IsAvailable = IsDriverNotFound
                    });
                }
                return value;
            }
        }
    }
}
