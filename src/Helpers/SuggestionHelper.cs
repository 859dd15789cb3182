using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.RalveZaConfiguration;
using RalveZa.Contract.Settings;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Strings.Suggestions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides methods to manage suggestions in the application,
    /// including checking if suggestions are enabled, getting and setting
    /// suggestion status, listing the suggestions of the dashboard, and scheduling suggestion timers.
    /// </summary>
    public static class SuggestionHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SuggestionHelper));

        /// <summary>
        /// Root key: its own value is the master switch, and each suggestion keeps its values under
        /// "{root}.{SuggestionId name}.{Field}", with fields Status, Text, Context, Priority,
        /// OneTimeDisplay and Duration.
        /// </summary>
        private const string _SettingPrefix = "IRalveZaConfiguration.Suggestions";

        /// <summary>
        /// The statuses of a suggestion that can be shown on the dashboard.
        /// </summary>
        private static readonly DisplayableElementStatus[] _ActiveStatuses =
        {
            DisplayableElementStatus.Enabled,
            DisplayableElementStatus.NotDisplayed,
            DisplayableElementStatus.Displayed
        };

        /// <summary>
        /// Gets a value indicating whether suggestions are enabled.
        /// </summary>
        public static bool IsSuggestionsEnabled => (bool?)GetSetting(_SettingPrefix) ?? false;

        /// <summary>
        /// Retrieves the setting value for the specified setting name.
        /// </summary>
        /// <param name="name">The name of the setting to retrieve.</param>
        /// <returns>The setting value, or null if the setting cannot be retrieved.</returns>
        private static object GetSetting(string name)
        {
            // Any exception while reading is logged as a warning and becomes null, so callers fall
            // back to their default instead of throwing.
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
                // Only a SuccessChangeResult counts as success; any other result, or an exception,
                // gives false.
                return BaseCoreService.TheDoSettings.SetValue((SettingsName)name, value) is SuccessChangeResult;
            }
            catch (Exception ex)
            {
                _Logger.Warn($"Failed to set {name}", ex);
            }

            return false;
        }

        /// <summary>
        /// Gets the status of a suggestion.
        /// </summary>
        /// <param name="id">The ID of the suggestion.</param>
        /// <returns>The status of the suggestion.</returns>
        public static DisplayableElementStatus GetStatus(SuggestionId id)
        {
            // The master switch overrides every stored status. When it is off or unreadable, each
            // suggestion reports Disabled.
            if (!IsSuggestionsEnabled)
            {
                _Logger.Info($"{_SettingPrefix} is disabled. Not showing any suggestion.");
                return DisplayableElementStatus.Disabled;
            }

            // A missing or unreadable status also reads as Disabled.
            return (DisplayableElementStatus?)GetSetting($"{_SettingPrefix}.{Enum.GetName(typeof(SuggestionId), id)}.Status") ??
                   DisplayableElementStatus.Disabled;
        }

        /// <summary>
        /// Set the status of a suggestion.
        /// </summary>
        /// <param name="id">The ID of the suggestion.</param>
        /// <param name="value">The status value to set.</param>
        /// <returns>True if the setting was set successfully; otherwise, false.</returns>
        public static bool SetStatus(SuggestionId id, DisplayableElementStatus value)
        {
            return SetSetting($"{_SettingPrefix}.{Enum.GetName(typeof(SuggestionId), id)}.Status", value);
        }

        /// <summary>
        /// Gets the suggestions to show on the dashboard: those with a text whose status is active,
        /// by priority, at most <see cref="Constants.MaxNoOfSuggestionsOnDashboard"/>.
        /// </summary>
        /// <returns>The suggestions of the dashboard.</returns>
        public static ObservableCollection<DashboardSuggestionModel> GetActiveSuggestionsForDashboard()
        {
            var suggestions = new List<DashboardSuggestionModel>();
            // When suggestions are off, the result is an empty collection, never null.
            if (!IsSuggestionsEnabled)
            {
                return new ObservableCollection<DashboardSuggestionModel>(suggestions);
            }

            // One item per suggestion that has a Text entry. The wildcard stands for the
            // suggestion name.
            foreach (var item in BaseCoreService.TheDoSettings.GetItemList($"{_SettingPrefix}.*.Text"))
            {
                // Index 2 is the name segment that follows the two segments of the root key.
                var key = item.Name.Invariant[2];
                // Names that are not SuggestionId members are skipped, and so are suggestions
                // whose status is not active, such as Disabled.
                if (!Enum.TryParse(key, out SuggestionId id) || !_ActiveStatuses.Contains(GetStatus(id)))
                {
                    continue;
                }

                // Context holds a type name in RalveZa.UI.ViewModels. An unresolvable or missing
                // name makes Type.GetType return null, and the suggestion is skipped.
                var context = Type.GetType($"RalveZa.UI.ViewModels.{GetSetting($"{_SettingPrefix}.{key}.Context")}");
                if (context == null)
                {
                    _Logger.Error($"Suggestions.{key} has no valid context");
                    continue;
                }

                // The text is a resource key. When SuggestionResources has no entry for it, the
                // raw text is shown.
                var text = item.Value.Invariant.ToString();
                suggestions.Add(new DashboardSuggestionModel
                {
                    SuggestionId = id,
                    SuggestionText = SuggestionResources.ResourceManager.GetString(text, SuggestionResources.Culture) ?? text,
                    SuggestionContext = context,
                    Priority = Convert.ToInt32(GetSetting($"{_SettingPrefix}.{key}.Priority") ?? 0),
                    IsOnetimeDisplay = (bool?)GetSetting($"{_SettingPrefix}.{key}.OneTimeDisplay") ?? false
                });
            }

            // Sorting happens before Take, so the cap keeps the lowest Priority values. A missing
            // Priority counts as 0, and OrderBy is stable, so ties keep the order of the setting
            // list.
            return new ObservableCollection<DashboardSuggestionModel>(
                suggestions.OrderBy(s => s.Priority).Take(Constants.MaxNoOfSuggestionsOnDashboard));
        }

        /// <summary>
        /// Schedules a timer for a suggestion.
        /// </summary>
        /// <param name="id">The ID of the suggestion.</param>
        /// <param name="overwrite">If set to true, the existing timer will be stopped before starting a new one.</param>
        public static void Schedule(SuggestionId id, bool overwrite = false)
        {
            string key = Enum.GetName(typeof(SuggestionId), id);
            // Enum.GetName gives null for a value with no named member, so such an id schedules
            // nothing.
            if (string.IsNullOrEmpty(key))
            {
                _Logger.Error($"Invalid {nameof(SuggestionId)} : {id}");
                return;
            }

            var duration = GetSetting($"{_SettingPrefix}.{key}.Duration");
            // Without a Duration setting no timer is started.
            if (duration == null)
            {
                _Logger.Error($"Failed to start timer for Suggestions.{id} since duration is not provided");
                return;
            }

            RalveZaConfigurationService.StartSSBTimer("Suggestions", key, Convert.ToInt32(duration), overwrite);
        }
    }
}
