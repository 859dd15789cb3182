/*
 * Registers the analytics feature as a dashboard plugin, wiring in an AnalyticsService and
 * supplying its tooltip and status indicators.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using RalveZa.Contract.Analytics;
using RalveZa.Contract.RalveZaConfiguration;

using RalveZa.UI.DynamicIndicators;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using RalveZa.UI.Helpers;

namespace RalveZa.UI.Models
{
    public class AnalyticsPlugin : Plugin
    {
        public AnalyticsPlugin() : base()
        {
            _corePluginService = new AnalyticsService();

            // GetDdvStatus is only queried when the service is available; if either check fails,
            // the Ddv suggestion is hidden instead of scheduled.
            if (_corePluginService.IsAvailable && AnalyticsService.GetDdvStatus() == DdvStatus.Disabled)
            {
                SuggestionHelper.Schedule(SuggestionId.Ddv, false);
            }
            else
            {
                SuggestionHelper.SetStatus(SuggestionId.Ddv, DisplayableElementStatus.Hidden);
            }
        }

        override public string TooltipHelpText => Resources.Tooltip_Dashboard_Analytics;

        override public List<IDynamicIndicator> DynamicIndicators {
            get
            {
                // A new list is built on every read. It is empty unless actionable insights are
                // available, and then holds one indicator whose IsAvailable copies IsEnabled at
                // that moment.
                var dynamicIndicators = new List<IDynamicIndicator>();
                if (IsActionableInsightsAvailable)
                {
                    dynamicIndicators.Add(new DynamicIndicator() {
                        IndicatorType = DynamicIndicatorTypes.ActionableInsightFeature,
                        IsAvailable = IsEnabled,
                    });
                }
                return dynamicIndicators;
            }
        }
    }
}
