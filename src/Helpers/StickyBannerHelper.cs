using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.UI.Services;
using System;
using System.Collections.Generic;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides methods to manage sticky banners in the application, 
    /// including checking if sticky banners are enabled, getting and setting 
    /// banner status, retrieving banner URLs, and scheduling banner timers.
    /// </summary>
    public static class StickyBannerHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(StickyBannerHelper));

        /// <summary>
        /// Setting names are split into segments. segments[2] is the banner name matched by the *
        /// in the query pattern.
        /// </summary>
        static StickyBannerHelper()
        {
            _UrlMap = new Dictionary<string, string>();
            _DurationMap = new Dictionary<string, int>();
            var statusItem = BaseCoreService.TheDoSettings.GetItemList("IRalveZaConfiguration.StickyBanners.*.Status");
            for (int i = 0; i < statusItem.Count; i++)
            {
                var name = statusItem[i].Name;
                var segments = name.Invariant;
                var prefix = segments[2];
            }

            foreach (var url in BaseCoreService.TheDoSettings.GetItemList("IRalveZaConfiguration.StickyBanners.*.URL"))
            {
                var name = url.Name;
                var segments = name.Invariant;
                var prefix = segments[2];
                if (!string.IsNullOrEmpty(prefix))
                {
                    // A later entry with the same banner name replaces the earlier one.
                    _UrlMap[prefix] = url.Value.Invariant.ToString();
                }
            }

            foreach (var item in BaseCoreService.TheDoSettings.GetItemList("IRalveZaConfiguration.StickyBanners.*.Duration"))
            {
                var name = item.Name;
                var segments = name.Invariant;
                var prefix = segments[2];
                if (!string.IsNullOrEmpty(prefix))
                {

                    // int.Parse throws on a non-numeric duration. In a static constructor that
                    // makes every later use of this class throw TypeInitializationException.
                    _DurationMap[prefix] = int.Parse(item.Value.Invariant.ToString());
                }
            }
        }

        /// <summary>
        /// Filled once by the static constructor. Changes to the URL or Duration settings after
        /// that are not seen.
        /// </summary>
        private static readonly Dictionary<string, string> _UrlMap;
        private static readonly Dictionary<string, int> _DurationMap;

        /// <summary>
        /// Gets a value indicating whether sticky banners are enabled.
        /// </summary>
        public static bool IsStickyBannersEnabled => (bool?)GetSetting<bool>("IRalveZaConfiguration.StickyBanners") ?? false;

        /// <summary>
        /// Retrieves the setting value for the specified setting name and type.
        /// </summary>
        /// <typeparam name="T">The type of the setting value.</typeparam>
        /// <param name="name">The name of the setting to retrieve.</param>
        /// <returns>The setting value, or null if the setting cannot be retrieved.</returns>
        private static object GetSetting<T>(string name)
        {
            try
            {
                return BaseCoreService.TheDoSettings.GetValue((SettingsName)name);
            }
            catch (Exception ex)
            {
                _Logger.Warn($"Failed to get {name} from setting", ex);
            }

            return null;
        }

        /// <summary>
        /// Sets the setting value for the specified setting name.
        /// </summary>
        /// <param name="name">The name of the setting to set.</param>
        /// <param name="value">The value to set for the setting.</param>
        /// <returns>True if the setting was set successfully; otherwise, false.</returns>
        private static bool SetSetting(string name, object value)
        {
            try
            {
                // Only a SuccessChangeResult counts as success. Any other result returns false
                // without logging.
                return BaseCoreService.TheDoSettings.SetValue((SettingsName)name, value) is SuccessChangeResult;
            }
            catch (Exception ex)
            {
                _Logger.Warn($"Failed to set {name}", ex);
            }

            return false;
        }

        /// <summary>
        /// Gets the status of a sticky banner.
        /// </summary>
        /// <param name="id">The ID of the sticky banner.</param>
        /// <returns>The status of the sticky banner.</returns>
        public static DisplayableElementStatus GetStatus(StickyBannerId id)
        {
            // The global switch overrides each banner's own Status.
            if (!IsStickyBannersEnabled)
            {
                _Logger.Info("IRalveZaConfiguration.StickyBanners is disabled. Not showing any sticky banner.");
                return DisplayableElementStatus.Disabled;
            }

            // A missing or unreadable per-banner status reads as Disabled.
            return (DisplayableElementStatus?)GetSetting<DisplayableElementStatus>($"IRalveZaConfiguration.StickyBanners.{Enum.GetName(typeof(StickyBannerId), id)}.Status") ??
                   DisplayableElementStatus.Disabled;
        }

        /// <summary>
        /// Set the status of a sticky banner.
        /// </summary>
        /// <param name="id">The ID of the sticky banner.</param>
        /// <param name="value">The status value to set.</param>
        /// <returns>True if the setting was set successfully; otherwise, false.</returns>
        public static bool SetStatus(StickyBannerId id, DisplayableElementStatus value)
        {
            return SetSetting($"IRalveZaConfiguration.StickyBanners.{Enum.GetName(typeof(StickyBannerId), id)}.Status", value);
        }

        /// <summary>
        /// Gets the URL for a sticky banner.
        /// </summary>
        /// <param name="id">The ID of the sticky banner.</param>
        /// <returns>The URL for the sticky banner, or null if the URL cannot be retrieved.</returns>
        public static string GetUrl(StickyBannerId id)
        {
            string key = Enum.GetName(typeof(StickyBannerId), id);
            // Enum.GetName returns null for a value that is not a defined member.
            if (key is null || !_UrlMap.ContainsKey(key))
            {
                return null;
            }

            return _UrlMap[key];
        }

        /// <summary>
        /// Schedules a timer for a sticky banner.
        /// </summary>
        /// <param name="id">The ID of the sticky banner.</param>
        /// <param name="overwrite">If set to true, the existing timer will be stopped before starting a new one.</param>
        public static void Schedule(StickyBannerId id, bool overwrite)
        {
            string key = Enum.GetName(typeof(StickyBannerId), id);
            if (string.IsNullOrEmpty(key))
            {
                _Logger.Error($"Invalid {nameof(StickyBannerId)} : {id}");
                return;
            }
            // Banners without a Duration setting get no timer; this is logged as an error.
            if (!_DurationMap.ContainsKey(key))
            {
                _Logger.Error($"Failed to start timer for StickyBanners.{id} since duration is not provided");
                return;
            }

            RalveZaConfigurationService.StartSSBTimer("StickyBanners", key, _DurationMap[key], overwrite);
        }
    }
}
