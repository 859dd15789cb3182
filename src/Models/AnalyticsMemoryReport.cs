/*
 * Carries the memory figures of an analytics report: installed RAM in gigabytes, the average
 * paging rate, and a keyed series of available-memory readings.
 */
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Strings;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RalveZa.UI.Models
{
    /// <summary>
    /// AnalysisMemoryReportModel
    /// </summary>
    public class AnalyticsMemoryReport : PropertyChangedBase
    {
        public string Description { get; set; }

        public double SystemRamGB { get; set; }
        public double AveragePagingPerSecond { get; set; }

        /// <summary>
        /// Starts empty, so it is not null by default.
        /// </summary>
        public Dictionary<string, Tuple<string, double>> MemAvailable { get; set; } = new Dictionary<string, Tuple<string, double>>();
    }
}
