namespace RalveZa.UI.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Caliburn.Micro;

    /// <summary>
    /// A class that represents a series of workload or performance data
    /// used for the analytics view's graph
    /// </summary>
    public class AnalyticsWorkloadSeries : PropertyChangedBase
    {
        /// <summary>
        /// Event raised when the viewable status of the object has changed
        /// </summary>
        public event EventHandler ViewableChanged;

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label text for this series.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets the x y points - dictionary of X to Y relationships
        /// which represent workloads
        /// </summary>
        public IDictionary<double, double> XYPoints { get; set; }

        /// <summary>
        /// Gets or sets the x y processes - dictionary of X to processes which are 
        /// present
        /// </summary>
        public IDictionary<double, IEnumerable<string>> XYProcesses { get; set; }

        /// <summary>
        /// Field holding the value for whether or not this graph element can be toggled by the user
        /// </summary>
        private bool _canToggle = true;

        /// <summary>
        /// Gets or sets whether or not user can toggle visible state of this graphical element
        /// </summary>
        public bool CanToggle
        {
            get { return _canToggle; }
            // SetProperty is used instead of assigning the field, so bound views are told when the
            // toggle state changes.
            set { this.SetProperty(ref _canToggle, value); }
        }

        /// <summary>
        /// Field holding the value for whether or not this graph element can be viewable
        /// </summary>
        private bool _canView = true;

        /// <summary>
        /// Gets or sets whether or not this graphical element can be viewable
        /// </summary>
        public bool CanView
        {
            get
            {
                return _canView;
            }

            set
            {
                this.SetProperty(ref _canView, value);
                // ViewableChanged fires on every assignment, even when the value is unchanged. It
                // is raised after the property change notification.
                ViewableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the maximum x value represented in the datapoints
        /// in this series.
        /// </summary>
        public double MaxX
        {
            get
            {
                // calc the ceiling of the max x value
                return Math.Ceiling(this.XYPoints?.Keys.DefaultIfEmpty().Max() ?? 0);
            }
        }

        /// <summary>
        /// Gets the maximum y value represented in the datapoints
        /// in this series.
        /// </summary>
        public double MaxY
        {
            get
            {
                // calc the ceiling of the max y value and then increase by 20% for some padding
                return Math.Ceiling((this.XYPoints?.Values.DefaultIfEmpty().Max() ?? 0) * 1.2);
            }
        }

        /// <summary>
        /// Gets or sets whether or not this series was charted
        /// </summary>
        public bool IsCharted { get; set; }

        /// <summary>
        /// Gets or sets the color that is used to fill in
        /// this series' data points
        /// </summary>
        public string FillColor { get; set; } = "#FFFFFF";

        /// <summary>
        /// Gets or sets the color that is used to form
        /// this series' outline
        /// </summary>
        public string StrokeColor { get; set; } = "Transparent";

        /// <summary>
        /// Gets or sets the thickness of the outline
        /// for all of the data points in this series
        /// </summary>
        public double StrokeThickness { get; set; } = 1;
    }
}
