/*
 * Plain data holders for a CPU analytics report: overall thread-count statistics, a list of
 * per-logical-processor usage entries, and four keyed series of readings. Only LogicalProcessors
 * goes through SetProperty; the other members are auto-properties.
 */
using Caliburn.Micro;
using RalveZa.Contract;
using RalveZa.Contract.Analytics;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using RalveZa.UI.UserControls;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RalveZa.UI.Models
{
    public class AnalyticsCpuReport : PropertyChangedBase
    {
        public string Description { get; set; }
        public int MinimumThreadCount { get; set; }
        public int MaximumThreadCount { get; set; }
        public double AverageThreadCount { get; set; }
        private List<AnalyticsLogicalProcessorReport> _logicalProcessors;
        public List<AnalyticsLogicalProcessorReport> LogicalProcessors
        {
            get
            {
                return _logicalProcessors;
            }
            set
            {
                 this.SetProperty(ref _logicalProcessors, value);
            }
        }

        /// <summary>
        /// These four dictionaries start empty rather than null, so readers can enumerate them
        /// before any data is filled in. Each maps a string key to a string and double pair.
        /// </summary>
        public Dictionary<string, Tuple<string, double>> CpuConsumption { get; set; } = new Dictionary<string, Tuple<string, double>>();
        public Dictionary<string, Tuple<string, double>> ProcessorQueueLength { get; set; } = new Dictionary<string, Tuple<string, double>>();
        public Dictionary<string, Tuple<string, double>> CpuDynamicFrequencyScaling { get; set; } = new Dictionary<string, Tuple<string, double>>();
        public Dictionary<string, Tuple<string, double>> CpuScale { get; set; } = new Dictionary<string, Tuple<string, double>>();
    }

    public class AnalyticsLogicalProcessorReport : PropertyChangedBase
    {
        public int Index { get; set; }
        public double UsedPercentage { get; set; }
        public double AverageUtilizationPercentage { get; set; }
    }
}
