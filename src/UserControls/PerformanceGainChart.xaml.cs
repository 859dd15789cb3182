/*
 * Draws two vertical bars, CPU and memory, whose heights are scaled against each other. Each
 * percentage is a dependency property whose change callback calls UpdateScoreBar. UpdateScoreBar
 * gives the larger percentage the full control Height and sizes the other in proportion, then
 * replaces each bar's gradient brush with a copy whose axis matches the new height. Bar widths and
 * the memory bar's offset come from BarWidth when the control loads.
 */
namespace RalveZa.UI.UserControls
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Xml;

    /// <summary>
    /// Interaction logic for PerformanceGainChart.xaml
    /// </summary>
    public partial class PerformanceGainChart : UserControl
    {
        /// <summary>
        /// Written by UpdateScoreBar; assigning these directly does not change the bars.
        /// </summary>
        public double CpuHeight { get; set; }

        public double MemoryHeight { get; set; }

        /// <summary>
        /// Read only in the Loaded handler and in UpdateScoreBar, so it must be set before the
        /// control loads for the widths to apply.
        /// </summary>
        public double BarWidth { get; set; }

        public double CpuPercentage
        {
            get { return (double)GetValue(CpuPercentageProperty); }
            set { SetValue(CpuPercentageProperty, value); }
        }

        public static readonly DependencyProperty CpuPercentageProperty = DependencyProperty.Register(
            "CpuPercentage",
            typeof(double),
            typeof(PerformanceGainChart),
            new PropertyMetadata(0.0, (sender, eventArgs) =>
            {
                PerformanceGainChart perfChart = ((PerformanceGainChart)sender);
                perfChart.UpdateScoreBar();
            }));

        public double MemoryPercentage
        {
            get { return (double)GetValue(MemoryPercentageProperty); }
            set { SetValue(MemoryPercentageProperty, value); }
        }

        public static readonly DependencyProperty MemoryPercentageProperty = DependencyProperty.Register(
            "MemoryPercentage",
            typeof(double),
            typeof(PerformanceGainChart),
            new PropertyMetadata(0.0, (sender, eventArgs) =>
            {
                PerformanceGainChart perfChart = ((PerformanceGainChart)sender);
                perfChart.UpdateScoreBar();
            }));

        public PerformanceGainChart()
        {
            this.Loaded += (object sender, RoutedEventArgs eventArgs) =>
            {
                CpuScoreBar.Width = BarWidth;
                MemoryScoreBar.Width = BarWidth;
                // The memory bar gets a left margin of half a bar width.
                MemoryScoreBar.Margin = new Thickness(BarWidth / 2, 0, 0, 0);
            };

            this.InitializeComponent();
        }

        public void UpdateScoreBar()
        {
            double maxValue = Math.Max(CpuPercentage, MemoryPercentage);
            // When both are zero the bars stay as they are, which also avoids dividing by zero.
            if (maxValue == 0)
            {
                return;
            }

            // Example: Height 100, CPU 40 and memory 20 give CpuHeight 100 and MemoryHeight 50.
            CpuHeight = this.Height * CpuPercentage / maxValue;
            Point cpuStartPoint = new Point((BarWidth) / 2, 0);
            Point cpuEndPoint = new Point((BarWidth) / 2, CpuHeight);

            // The current Fill is copied before its points change, so the brush object already
            // assigned is not modified; the cast requires the bar's Fill to be a
            // LinearGradientBrush.
            LinearGradientBrush cpuBrush = (LinearGradientBrush)CloneBrush(CpuScoreBar.Fill);
            cpuBrush.StartPoint = cpuStartPoint;
            cpuBrush.EndPoint = cpuEndPoint;
            CpuScoreBar.Fill = cpuBrush;
            CpuScoreBar.Height = CpuHeight;

            MemoryHeight = this.Height * MemoryPercentage / maxValue;
            Point memoryEndPoint = new Point((BarWidth) / 2, MemoryHeight);

            LinearGradientBrush memoryBrush = (LinearGradientBrush)CloneBrush(MemoryScoreBar.Fill);
            // Both gradients start at the same top-center point; only their end points differ with
            // bar height.
            memoryBrush.StartPoint = cpuStartPoint;
            memoryBrush.EndPoint = memoryEndPoint;
            MemoryScoreBar.Fill = memoryBrush;
            MemoryScoreBar.Height = MemoryHeight;
        }

        private Brush CloneBrush(Brush brush)
        {
            // Copies the brush by writing it to XAML text and parsing it back, which yields a
            // separate brush object that can be changed on its own.
            string brushXaml = XamlWriter.Save(brush);
            using (StringReader stringReader = new StringReader(brushXaml))
            using (XmlReader xmlReader = XmlReader.Create(stringReader))
            {
                return (Brush)XamlReader.Load(xmlReader);
            }
        }
    }
}
