/*
 * Holds one workload chart's data: its series, summary numbers and a fixed-size list of top
 * process names that follows a time position on the chart. MaxTime and MaxSeries are computed from
 * the series on every read, counting only those with CanView set. UpdateTopProcesses takes the
 * process list recorded at or before a time key in the first viewable series that has one and
 * writes it into the slots in rank order; with no DataSeries or a negative key, it empties the
 * slots.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace RalveZa.UI.Models
{
    public class AnalyticsWorkloadModel : PropertyChangedBase
    {
        private readonly ObservableCollection<string> _topProcesses;

        private Point _chartingDataPoint = new Point(-1, -1);

        public string ChartColor { get; set; } = "#FFFFFF";

        public AnalyticsWorkloadModel(int topN)
        {
            // Pre-fills topN null slots so UpdateTopProcesses can overwrite by rank without
            // resizing.
            this._topProcesses = new ObservableCollection<string>(new string[topN]);
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public double MaxUtilization { get; set; }

        public double AvgUtilization { get; set; }

        public IEnumerable<AnalyticsWorkloadSeries> DataSeries { get; set; }

        public IEnumerable<string> TopProcesses => this._topProcesses;

        public bool HasTopProcesses => this._topProcesses.Any(s => !string.IsNullOrEmpty(s));

        public Point ChartingDataPoint
        {
            get => this._chartingDataPoint;
            set
            {
                this.SetProperty(ref this._chartingDataPoint, value);
            }
        }

        public double MaxTime =>
            this.DataSeries?
            .Where(ds => ds.CanView)
            .Max(ds => ds.MaxX) ?? 0d;

        public double MaxSeries =>
            this.DataSeries?
            .Where(ds => ds.CanView)
            .Max(ds => ds.MaxY) ?? 0d;

        public void UpdateTopProcesses(double timeKey)
        {
            var newProcesses = new string[this._topProcesses.Count];
            if (0 <= timeKey)
            {
                var processesKvp =
                    this.DataSeries?
                    .Where(ds =>
                        ds.CanView &&
                        (0 < ds.XYProcesses?.Count))
                    .FirstOrDefault()?
                    .XYProcesses;
                // Takes the last key in enumeration order that is not after timeKey: with keys 0,
                // 5 and 10 in that order, a timeKey of 7 picks 5.
                double? key = processesKvp?.Keys
                    .LastOrDefault(k => (k <= timeKey));

                if ((key != null) && processesKvp.TryGetValue(key.Value, out var processes))
                {
                    var numCopy = Math.Min(processes.Count(), this._topProcesses.Count);
                    Array.Copy(processes.Take(numCopy).ToArray(), newProcesses, numCopy);
                }
            }

            // Slots are overwritten in place and names past the copied count stay null;
            // HasTopProcesses is computed, so its change is raised by hand.
            var rank = 0;
            Array.ForEach(newProcesses, name => this._topProcesses[rank++] = name);
            this.NotifyOfPropertyChange(() => this.HasTopProcesses);
        }
    }
}
