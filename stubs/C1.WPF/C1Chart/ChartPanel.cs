// Stand-in for ComponentOne's C1.WPF.C1Chart chart panel (not available), written from RalveZa.UI's callers
// (AnalyticsWorkloadReportViewModel and its view). A panel laid over the plot area that places its objects at their
// data points and turns mouse positions into data coordinates.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// A panel over the plot area of a chart; each <see cref="ChartPanelObject"/> child is centred on its DataPoint
    /// (a NaN coordinate stretches it over the whole height or width), other children fill the panel.
    /// </summary>
    public class ChartPanel : Panel
    {
        public ChartPanel()
        {
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// Gets the chart this panel is in.
        /// </summary>
        public C1Chart Chart
        {
            get
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (parent != null && !(parent is C1Chart))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                return (C1Chart)parent;
            }
        }

        /// <summary>
        /// Gets the data coordinates of the mouse position.
        /// </summary>
        public Point GetDataCoordinates(MouseEventArgs e)
        {
            var view = Chart.View;
            return view.DataFromPoint(e.GetPosition(view));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var chart = Chart;
            foreach (UIElement child in InternalChildren)
            {
                if (child is ChartPanelObject panelObject && chart != null)
                {
                    Point  point  = chart.View.PointFromData(panelObject.DataPoint);
                    double width  = double.IsNaN(point.X) ? finalSize.Width : child.DesiredSize.Width;
                    double height = double.IsNaN(point.Y) ? finalSize.Height : child.DesiredSize.Height;
                    double left   = double.IsNaN(point.X) ? 0.0 : point.X - width / 2;
                    double top    = double.IsNaN(point.Y) ? 0.0 : point.Y - height / 2;
                    child.Arrange(new Rect(left, top, width, height));
                }
                else
                {
                    child.Arrange(new Rect(finalSize));
                }
            }
            return finalSize;
        }
    }

    /// <summary>
    /// An element placed on a <see cref="ChartPanel"/> at a data point; DataPointChanged is raised when it moves.
    /// </summary>
    public class ChartPanelObject : ContentControl
    {
        public static readonly DependencyProperty DataPointProperty = DependencyProperty.Register(
            "DataPoint", typeof(Point), typeof(ChartPanelObject),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange, OnDataPointChanged));

        public event EventHandler DataPointChanged;

        public Point DataPoint
        {
            get { return (Point)GetValue(DataPointProperty); }
            set { SetValue(DataPointProperty, value); }
        }

        private static void OnDataPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panelObject = (ChartPanelObject)d;
            panelObject.DataPointChanged?.Invoke(panelObject, EventArgs.Empty);
        }
    }
}
