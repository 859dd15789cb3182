/*
 * Wraps an inner chart named Pie, forwarding the data collection and the sizes to it and deciding
 * when Pie shows center text. Data and CenterText each exist as a dependency property and as a CLR
 * property with a backing field. The dependency property callbacks copy new values into the CLR
 * setters, so binding or SetValue ends up in the same setter code. The Data setter moves
 * PropertyChanged subscriptions from the old segments to the new ones and invalidates the visual.
 * OnRender then hands the stored center text to Pie only while the collection holds at least one
 * segment.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalveZa.UI.UserControls
{
    /// <summary>
    /// Interaction logic for DonutChart.xaml
    /// </summary>
    public partial class DonutChart : UserControl
    {
        private ObservableCollection<DataSegment> values;

        public ObservableCollection<DataSegment> Data
        {
            get { return values; }
            set
            {
                // Unhook the old segments first, so a replaced collection no longer triggers
                // redraws of this control.
                if (values != null)
                {
                    foreach (DataSegment segment in values)
                    {
                        segment.PropertyChanged -= PieSegment_PropertyChanged;
                    }
                }

                values = value;
                Pie.Data = value;
                if (values != null)
                {
                    foreach (DataSegment segment in values)
                    {
                        segment.PropertyChanged += PieSegment_PropertyChanged;
                    }
                }

                // The invalidation is sent through the Dispatcher so a change raised on another
                // thread still reaches the UI thread; the render pass that follows refreshes Pie's
                // center text.
                Dispatcher.Invoke(new Action(() => InvalidateVisual()));
            }
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data",
            typeof(ObservableCollection<DataSegment>),
            typeof(DonutChart),
            new PropertyMetadata(null, new PropertyChangedCallback(DataPropertyChangedCallback)));

        private static void DataPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((DonutChart)dependencyObject).Data = (ObservableCollection<DataSegment>)args.NewValue;
        }

        private TextBlock _CenterText = null;
        /// <summary>
        /// The text to display in the middle of the chart.
        /// </summary>
        public TextBlock CenterText
        {
            get { return _CenterText; }
            set
            {
                // Only stores the text; it reaches Pie on the next OnRender, not immediately.
                _CenterText = value;
            }
        }

        public static readonly DependencyProperty CenterTextProperty = DependencyProperty.Register(
            "CenterText",
            typeof(TextBlock),
            typeof(DonutChart),
            new PropertyMetadata(null, new PropertyChangedCallback(CenterTextPropertyChangedCallback)));

        private static void CenterTextPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((DonutChart)dependencyObject).CenterText = (TextBlock)args.NewValue;
        }

        private void PieSegment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => InvalidateVisual()));
        }

        public DonutChart()
        {
            this.InitializeComponent();
            
        }

        public double PieWidth
        {
            get { return this.Pie.Width; }
            set { Pie.Width = value; }
        }

        public double PieHeight
        {
            get { return this.Pie.Height; }
            set { Pie.Height = value; }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // A null or empty collection clears Pie's center text, so no label sits inside an
            // empty chart.
            if (values == null || values.Count == 0)
            {
                Pie.CenterText = null;
            }
            else
            {
                Pie.CenterText = this._CenterText;
            }
        }
    }
}
