// Stand-in for ComponentOne's C1.WPF.C1Chart axis (not available), written from RalveZa.UI's callers
// (AnalyticsWorkloadReportViewModel). An axis from 0 to Max with an annotation every MajorUnit: each annotation is a
// canvas holding its major grid line and its label, announced through AnnoCreated so the caller can restyle it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    public delegate void AnnoCreatedEventHandler(object sender, AnnoCreatedEventArgs e);

    /// <summary>
    /// Tells about an annotation (label) an axis has just created.
    /// </summary>
    public class AnnoCreatedEventArgs : EventArgs
    {
        public AnnoCreatedEventArgs(object label, int index, double value, Canvas canvas)
        {
            Label  = label;
            Index  = index;
            Value  = value;
            Canvas = canvas;
        }

        /// <summary>
        /// Gets the label element (a TextBlock).
        /// </summary>
        public object Label { get; }

        /// <summary>
        /// Gets the index of the annotation, 0 at the axis origin.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Gets the axis value of the annotation.
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// Gets the canvas holding the annotation's major grid line (first child) and label.
        /// </summary>
        public Canvas Canvas { get; }
    }

    /// <summary>
    /// An axis of a <see cref="ChartView"/>, laid over the plot area.
    /// </summary>
    public class Axis : Panel
    {
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(double), typeof(Axis), new PropertyMetadata(1.0, OnScaleChanged));

        public static readonly DependencyProperty MajorUnitProperty = DependencyProperty.Register(
            "MajorUnit", typeof(double), typeof(Axis), new PropertyMetadata(1.0, OnScaleChanged));

        public static readonly DependencyProperty MajorGridStrokeThicknessProperty = DependencyProperty.Register(
            "MajorGridStrokeThickness", typeof(double), typeof(Axis), new PropertyMetadata(1.0, OnScaleChanged));

        private readonly ChartView    _view;
        private readonly bool         _isVertical;
        private readonly List<double> _values = new List<double>();
        private bool                  _annosValid;

        internal Axis(ChartView view, bool isVertical)
        {
            _view       = view;
            _isVertical = isVertical;
        }

        public event AnnoCreatedEventHandler AnnoCreated;

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public double MajorUnit
        {
            get { return (double)GetValue(MajorUnitProperty); }
            set { SetValue(MajorUnitProperty, value); }
        }

        public double MajorGridStrokeThickness
        {
            get { return (double)GetValue(MajorGridStrokeThicknessProperty); }
            set { SetValue(MajorGridStrokeThicknessProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (!_annosValid)
            {
                CreateAnnos();
            }
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < InternalChildren.Count && i < _values.Count; i++)
            {
                var canvas = (Canvas)InternalChildren[i];
                var line   = (Line)canvas.Children[0];
                double offset = _values[i] / Max;
                if (_isVertical)
                {
                    line.X2 = finalSize.Width;
                    canvas.Arrange(new Rect(0, finalSize.Height - offset * finalSize.Height, 0, 0));
                }
                else
                {
                    line.Y2 = -finalSize.Height;
                    canvas.Arrange(new Rect(offset * finalSize.Width, finalSize.Height, 0, 0));
                }
            }
            return finalSize;
        }

        private void CreateAnnos()
        {
            InternalChildren.Clear();
            _values.Clear();
            _annosValid = true;
            int count = (MajorUnit > 0 && Max > 0) ? (int)Math.Min(Math.Floor(Max / MajorUnit + 1e-9), 1000) : 0;
            for (int index = 0; index <= count; index++)
            {
                double value  = index * MajorUnit;
                var    line   = new Line { Stroke = Brushes.LightGray, StrokeThickness = MajorGridStrokeThickness };
                var    label  = new TextBlock { Text = value.ToString("0.##", CultureInfo.CurrentCulture) };
                var    canvas = new Canvas();
                Canvas.SetLeft(label, 0.0);
                Canvas.SetTop(label, 0.0);
                canvas.Children.Add(line);
                canvas.Children.Add(label);
                InternalChildren.Add(canvas);
                _values.Add(value);
                AnnoCreated?.Invoke(this, new AnnoCreatedEventArgs(label, index, value, canvas));
            }
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (Axis)d;
            axis._annosValid = false;
            axis.InvalidateMeasure();
            axis._view.OnScaleChanged();
        }
    }
}
