/*
 * Exposes the application performance feature to the UI through an AppPerformanceService. The
 * constructor decides which suggestions are offered from the feature state and the number of
 * applications already chosen. The properties recompute button, banner and indicator state on
 * every read from the service's current app count and scored application list, so they stay
 * current without change notifications.
 */
namespace RalveZa.UI.Models
{
    using Caliburn.Micro;
    using RalveZa.UI.DynamicIndicators;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Services;
    using System.Collections.Generic;
    using System.Linq;
    using RalveZa.UI.Strings.StickyBanners;
    using RalveZa.UI.Strings;
    using RalveZa.Contract.RalveZaConfiguration;

    /// <summary>
    /// Provides Application warmup time feature state and related methods
    /// </summary>
    public class AppPerformancePlugin : Plugin
    {
        /// <summary>
        /// The constructor to create an instance of AppPerformancePlugin
        /// </summary>
        public AppPerformancePlugin()
        {
            // Stored in the base field so the inherited Name, IsAvailable, IsEnabled and
            // IsStateLocked read from this service.
            _corePluginService = new AppPerformanceService();

            // Both flags must hold; this is read only at construction, so later toggles of the
            // feature do not update the suggestion statuses set below.
            var enabled = _corePluginService.IsAvailable && _corePluginService.IsEnabled;
            var count = AppPerformanceService.CurrentAppCount;

            if (enabled)
            {
                // No applications chosen yet: the general suggestion is offered and the select
                // suggestion is hidden.
                if (count == 0)
                {
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformance, DisplayableElementStatus.Enabled);
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformanceSelect, DisplayableElementStatus.Disabled);
                }
                else if (count < AppPerformanceService.MaxNumberOfApps)
                {
                    // Some but fewer than the maximum chosen, for example 2 when the maximum is
                    // larger, so the select suggestion is offered to add more.
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformance, DisplayableElementStatus.Disabled);
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformanceSelect, DisplayableElementStatus.Enabled);
                }
                else
                {
                    // The maximum or more is already chosen, so neither suggestion applies.
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformance, DisplayableElementStatus.Disabled);
                    SuggestionHelper.SetStatus(SuggestionId.AppPerformanceSelect, DisplayableElementStatus.Disabled);
                }
            }
            else
            {
                // Only this branch also sets the warmup suggestion; the enabled branches leave its
                // status as it was.
                SuggestionHelper.SetStatus(SuggestionId.AppPerformance, DisplayableElementStatus.Disabled);
                SuggestionHelper.SetStatus(SuggestionId.AppPerformanceSelect, DisplayableElementStatus.Disabled);
                SuggestionHelper.SetStatus(SuggestionId.AppPerformanceWarmup, DisplayableElementStatus.Disabled);
            }
        }

        /// <summary>
        /// Gets display choose button states
        /// </summary>
        public override bool DisplaySelectButton => IsEnabled && AppPerformanceService.CurrentAppCount == 0;

        /// <summary>
        /// Gets informational tooltip text
        /// </summary>
        public override string ActionableInsightsTooltipText =>
            StickyBannerResources.AppPerformanceApplicationsSelection;

        /// <summary>
        /// Gets show informational button state
        /// </summary>
        public override bool IsActionableInsightsAvailable
        {
            get
            {
                // All four conditions must hold: banners on, this banner not hidden, feature
                // enabled and zero applications chosen.
                if (StickyBannerHelper.IsStickyBannersEnabled &&
                    StickyBannerHelper.GetStatus(StickyBannerId.AppPerformanceApplicationsSelection) !=
                    DisplayableElementStatus.Hidden && IsEnabled && AppPerformanceService.CurrentAppCount == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Writes are ignored; the value is always derived in the getter.
            set { }
        }

        /// <summary>
        /// Gets the summary for tool tip help text in UX 
        /// </summary>
        public override string TooltipHelpText => Resources.Tooltip_Dashboard_Applications;

        /// <summary>
        /// Get the application model which has the highest score
        /// </summary>
        public ApplicationModel DashboardDynamicIndicatorModel => AppPerformanceService.GetListOfApplicationsWithScore().OrderByDescending(p => p.CpuPercentScore).FirstOrDefault();

        /// <summary>
        /// Shows or hides the dashboard performance indicator
        /// </summary>
        public bool DisplayPerformanceDynamicIndicator => DashboardDynamicIndicatorModel != null;

        /// <summary>
        /// Gets the dynamic indicators of the plugin
        /// </summary>
        public override List<IDynamicIndicator> DynamicIndicators
        {
            get
            {
                var value = new List<IDynamicIndicator> { };

                // Each read of this property fetches and sorts the scored application list again,
                // so this check and the assignment below each run that query.
                if (DashboardDynamicIndicatorModel != null)
                {
                    var indicator = new DynamicIndicator();
                    // Availability follows the feature switch, not whether the list has scores.
                    indicator.IsAvailable = IsEnabled;
                    indicator.DataModel = DashboardDynamicIndicatorModel;
                    indicator.IndicatorType = DynamicIndicatorTypes.AppPerformanceScoreIndicator;
                    value.Add(indicator);
                }

                // The score indicator, when present, always comes before the actionable insight
                // indicator.
                if (IsActionableInsightsAvailable)
                {
                    value.Add(new DynamicIndicator
                    {
                        IndicatorType = DynamicIndicatorTypes.ActionableInsightFeature,
                        IsAvailable = IsEnabled
                    });
                }

                // Can be empty but never null.
                return value;
            }
        }
    }
}
