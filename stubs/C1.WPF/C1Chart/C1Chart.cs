// Stand-in for ComponentOne's C1.WPF.C1Chart chart (not available), written from RalveZa.UI's callers
// (AnalyticsWorkloadReportViewModel and its view). Plain WPF elements that hold the chart's data, axes and panels
// and raise the events the code subscribes to; an XYDataSeries draws its points as a line with the area under it
// filled with its Background (no other chart types, styles or plot elements).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// A chart: its data (series) and its view (axes and panels laid over the plot area).
    /// </summary>
    public class C1Chart : Grid
    {
        private ChartData _data;
        private ChartView _view;

        public C1Chart()
        {
            Data = new ChartData();
            View = new ChartView();
        }

        /// <summary>
        /// Gets or sets the series of the chart.
        /// </summary>
        public ChartData Data
        {
            get
            {
                return _data;
            }
            set
            {
                Replace(_data, value);
                _data = value;
            }
        }

        /// <summary>
        /// Gets or sets the plot area: axes and panels.
        /// </summary>
        public ChartView View
        {
            get
            {
                return _view;
            }
            set
            {
                Replace(_view, value);
                _view = value;
            }
        }

        private void Replace(UIElement oldElement, UIElement newElement)
        {
            if (oldElement != null)
            {
                Children.Remove(oldElement);
            }
            if (newElement != null)
            {
                Children.Add(newElement);
            }
        }
    }

    /// <summary>
    /// The plot area of a chart: the X and Y axes (from 0 to their Max) and the panels placed in it.
    /// </summary>
    public class ChartView : Grid
    {
        public ChartView()
        {
            AxisX = new Axis(this, false);
            AxisY = new Axis(this, true);
            Children.Add(AxisX);
            Children.Add(AxisY);
        }

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        /// <summary>
        /// Converts a point in data coordinates to a point in the plot area.
        /// </summary>
        public Point PointFromData(Point dataPoint)
        {
            return PointFromData(dataPoint, RenderSize);
        }

        /// <summary>
        /// Converts a point in data coordinates to a point in a plot area of the given size.
        /// </summary>
        internal Point PointFromData(Point dataPoint, Size size)
        {
            return new Point(
                dataPoint.X / AxisX.Max * size.Width,
                size.Height - dataPoint.Y / AxisY.Max * size.Height);
        }

        internal Point DataFromPoint(Point point)
        {
            return new Point(
                point.X / ActualWidth * AxisX.Max,
                (ActualHeight - point.Y) / ActualHeight * AxisY.Max);
        }

        internal void OnScaleChanged()
        {
            foreach (var panel in Children.OfType<ChartPanel>())
            {
                panel.InvalidateArrange();
            }
            var chart = Parent as C1Chart;
            if (chart?.Data != null)
            {
                foreach (var series in chart.Data.Children)
                {
                    series.InvalidateVisual();
                }
            }
        }
    }

    /// <summary>
    /// The series of a chart: declared as children, or made one per item of <see cref="ItemsSource"/>
    /// from <see cref="SeriesItemTemplate"/> (each with the item as its DataContext).
    /// </summary>
    [ContentProperty("Children")]
    public class ChartData : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ChartData), new PropertyMetadata(null, OnSeriesSourceChanged));

        public static readonly DependencyProperty SeriesItemTemplateProperty = DependencyProperty.Register(
            "SeriesItemTemplate", typeof(DataTemplate), typeof(ChartData), new PropertyMetadata(null, OnSeriesSourceChanged));

        public ChartData()
        {
            Children = new DataSeriesCollection(this);
        }

        public DataSeriesCollection Children { get; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate SeriesItemTemplate
        {
            get { return (DataTemplate)GetValue(SeriesItemTemplateProperty); }
            set { SetValue(SeriesItemTemplateProperty, value); }
        }

        protected override int VisualChildrenCount => Children.Count;

        protected override Visual GetVisualChild(int index)
        {
            return Children[index];
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var series in Children)
            {
                series.Measure(availableSize);
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var series in Children)
            {
                series.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }

        internal void Attach(DataSeries series)
        {
            AddVisualChild(series);
            InvalidateMeasure();
        }

        internal void Detach(DataSeries series)
        {
            RemoveVisualChild(series);
            InvalidateMeasure();
        }

        private static void OnSeriesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var data = (ChartData)d;
            data.Children.Clear();
            if (data.ItemsSource != null && data.SeriesItemTemplate != null)
            {
                foreach (object item in data.ItemsSource)
                {
                    var series = (DataSeries)data.SeriesItemTemplate.LoadContent();
                    series.DataContext = item;
                    data.Children.Add(series);
                }
            }
        }
    }

    /// <summary>
    /// The series of a <see cref="ChartData"/>.
    /// </summary>
    public class DataSeriesCollection : Collection<DataSeries>
    {
        private readonly ChartData _owner;

        internal DataSeriesCollection(ChartData owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, DataSeries item)
        {
            base.InsertItem(index, item);
            _owner.Attach(item);
        }

        protected override void SetItem(int index, DataSeries item)
        {
            _owner.Detach(this[index]);
            base.SetItem(index, item);
            _owner.Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            _owner.Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                _owner.Detach(item);
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// A series of a chart; its children are the <see cref="PlotElement"/>s drawn for it (none in this stand-in: an
    /// <see cref="XYDataSeries"/> draws itself).
    /// </summary>
    public class DataSeries : Panel
    {
    }

    /// <summary>
    /// A series of X/Y values, drawn through the chart's axes as a line with the area under it (down to Y = 0)
    /// filled with the series' Background.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        public static readonly DependencyProperty XValuesSourceProperty = DependencyProperty.Register(
            "XValuesSource", typeof(IEnumerable), typeof(XYDataSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ValuesSourceProperty = DependencyProperty.Register(
            "ValuesSource", typeof(IEnumerable), typeof(XYDataSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(XYDataSeries));

        public IEnumerable XValuesSource
        {
            get { return (IEnumerable)GetValue(XValuesSourceProperty); }
            set { SetValue(XValuesSourceProperty, value); }
        }

        public IEnumerable ValuesSource
        {
            get { return (IEnumerable)GetValue(ValuesSourceProperty); }
            set { SetValue(ValuesSourceProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Draws the line and the area under it instead of the panel's background block.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var view = ((VisualTreeHelper.GetParent(this) as ChartData)?.Parent as C1Chart)?.View;
            if (view == null || XValuesSource == null || ValuesSource == null)
            {
                return;
            }
            Point[] points = XValuesSource.Cast<object>()
                .Zip(ValuesSource.Cast<object>(), (x, y) => new Point(Convert.ToDouble(x), Convert.ToDouble(y)))
                .Select(point => view.PointFromData(point, RenderSize))
                .ToArray();
            if (points.Length < 2)
            {
                return;
            }

            double baseline = view.PointFromData(new Point(), RenderSize).Y;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(points[0].X, baseline), true, false);
                context.LineTo(points[0], false, false);
                context.PolyLineTo(points.Skip(1).ToList(), true, false);
                context.LineTo(new Point(points[points.Length - 1].X, baseline), false, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(Background, new Pen(Background, 1.0), geometry);
        }
    }

    /// <summary>
    /// An element drawn for a series.
    /// </summary>
    public class PlotElement : FrameworkElement
    {
    }
}
