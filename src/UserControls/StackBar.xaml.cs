/*
 * Draws a single horizontal bar split into colored segments whose widths are proportional to each
 * entry's value. Data maps a label key to a pair of tooltip name and value. Brushes and
 * TextBrushes give segment and label colors by position, falling back to built-in arrays when null
 * or empty. Each render pass clears the canvas and rebuilds all rectangles and labels from the
 * current Data, ActualWidth and ActualHeight. The three properties are registered to affect
 * measure, arrange and render, so assigning a new value triggers that rebuild. Missing data or a
 * non-positive total draws one translucent gray rectangle instead.
 */
namespace RalveZa.UI.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for StackBar.xaml
    /// </summary>
    public partial class StackBar : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StackBar()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// This is the dependency propery for data, of type Dictionary(string, Tuple(string, double))
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(Dictionary<string, Tuple<string, double>>), typeof(StackBar),
            new FrameworkPropertyMetadata()
            {
                AffectsMeasure = true,
                AffectsArrange = true,
                AffectsRender = true
            });
        /// <summary>
        /// Expose our dependency property for Data.
        /// </summary>
        public Dictionary<string, Tuple<string, double>> Data
        {
            // Assigning a new dictionary triggers a redraw; changing entries inside the same
            // dictionary does not notify the property system.
            get { return (Dictionary<string, Tuple<string, double>>)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// This is the dependency property for the brushes, of type Brush[]
        /// </summary>
        public static readonly DependencyProperty BrushesProperty =
            DependencyProperty.Register("Brushes", typeof(Brush[]), typeof(StackBar),
            new FrameworkPropertyMetadata()
            {
                AffectsMeasure = true,
                AffectsArrange = true,
                AffectsRender = true
            });

        /// <summary>
        /// Expose our dependency property for Brushes.
        /// </summary>
        public Brush[] Brushes
        {
            get { return (Brush[])GetValue(BrushesProperty); }
            set { SetValue(BrushesProperty, value); }
        }

        /// <summary>
        /// Default segment colors, picked by entry position; entries past the end reuse the last
        /// color. The array is static and shared by all instances.
        /// </summary>
        private static readonly Brush[] myBrushes = { new SolidColorBrush(Colors.DeepSkyBlue),
                                             new SolidColorBrush(Colors.SteelBlue),
                                             new SolidColorBrush(Colors.SlateBlue),
                                             new SolidColorBrush(Colors.RoyalBlue),
                                             new SolidColorBrush(Colors.MediumBlue),
                                             new SolidColorBrush(Colors.Navy),
                                             new SolidColorBrush(Colors.Yellow),
                                             new SolidColorBrush(Colors.YellowGreen),
                                             new SolidColorBrush(Colors.Blue),
                                             };


        /// <summary>
        /// This is the dependency property for the text brushes, of type Brush[]
        /// </summary>
        public static readonly DependencyProperty TextBrushesProperty =
    DependencyProperty.Register("TextBrushes", typeof(Brush[]), typeof(StackBar),
    new FrameworkPropertyMetadata()
    {
        AffectsMeasure = true,
        AffectsArrange = true,
        AffectsRender = true
    });

        /// <summary>
        /// Expose our dependency property for text brushes.
        /// </summary>
        public Brush[] TextBrushes
        {
            get { return (Brush[])GetValue(TextBrushesProperty); }
            set { SetValue(TextBrushesProperty, value); }
        }
        /// <summary>
        /// Default label colors, all white, indexed the same way as the segment brushes.
        /// </summary>
        private static readonly Brush[] myTextBrushes = { new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                             new SolidColorBrush(Colors.White),
                                         };

        /// <summary>
        /// On render, handles our rendering of our rectangles.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The canvas is rebuilt from scratch on every render pass, so it never keeps shapes
            // from an earlier pass.
            this.CreateRectangles();
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Creates a single gray rectangle.  Used when no data is present.
        /// </summary>
        private void CreateEmptyRectangle()
        {
            var rectangle = new Rectangle();
            // Alpha 0x4D makes the gray partly transparent.
            rectangle.Stroke = new SolidColorBrush(Color.FromArgb(0x4D, 0x80, 0x80, 0x80));
            rectangle.Fill = new SolidColorBrush(Color.FromArgb(0x4D, 0x80, 0x80, 0x80));

            // Covers the whole control using the sizes from the last layout pass.
            rectangle.Width = ActualWidth;
            rectangle.Height = ActualHeight;
            Canvas.SetLeft(rectangle, 0);
            Canvas.SetTop(rectangle, 0);

            this.drawingCanvas.Children.Add(rectangle);
        }

        /// <summary>
        /// Creates rectangles for stackbar.
        /// </summary>
        private void CreateRectangles()
        {
            // Clear existing canvas visuals
            this.drawingCanvas.Children.Clear();
            if (Data == null || Data.Count == 0)
            {
                // handle gray when no data
                this.CreateEmptyRectangle();
                return;
            }

            // Sums every value, including zero or negative ones, to get the width scale.
            double total = Data.Sum(kv => kv.Value.Item2);
            if (total <= 0)
            {
                this.CreateEmptyRectangle();
                return;
            }

            var brushes = ((Brushes == null) || (Brushes.Length == 0)) ? myBrushes : Brushes;
            var textbrushes = ((TextBrushes == null) || (TextBrushes.Length == 0)) ? myTextBrushes : TextBrushes;

            // brushIndex follows the entry's position in the enumeration, not the count of drawn
            // segments, so each color stays tied to its entry.
            int brushIndex = 0;
            double left = 0;
            foreach (KeyValuePair<string, Tuple<string, double>> kv in Data)
            {
                // Entries with zero or negative values draw nothing but still use up a brush slot.
                // Example: values 5, 0, 5 give the first and third entries brushes 0 and 2.
                if (kv.Value.Item2 <= 0)
                {
                    brushIndex++;
                    continue;
                }
                // Example: ActualWidth 200 and values 30 and 10 (total 40) give widths 150 and 50,
                // placed at left 0 and 150.
                var width = this.ActualWidth * kv.Value.Item2 / total;
                var rectBrushIndex = brushIndex;
                // Clamp to the last brush when there are more entries than brushes.
                if (rectBrushIndex >= brushes.Length)
                {
                    rectBrushIndex = brushes.Length - 1;
                }

                var rect = new Rectangle();
                rect.Stroke = brushes[rectBrushIndex];
                rect.Fill = brushes[rectBrushIndex];
                rect.Width = width;
                rect.Height = this.ActualHeight;
                // The tooltip reads "name : percentage", with two decimals formatted by the
                // current UI culture; a value of 30 out of 40 gives 75.00 percent in that
                // culture's form.
                String tooltip = kv.Value.Item1 + " : " + (kv.Value.Item2 / total).ToString("P2", CultureInfo.CurrentUICulture);
                ToolTip myToolTip = new ToolTip();
                myToolTip.Content = tooltip;
                rect.ToolTip = myToolTip;




                Canvas.SetLeft(rect, left);
                Canvas.SetTop(rect, 0);
                this.drawingCanvas.Children.Add(rect);

                // Text brushes are indexed the same way but clamped separately, since the two
                // arrays may differ in length.
                var textRectBrushIndex = brushIndex;
                if (textRectBrushIndex >= textbrushes.Length)
                {
                    textRectBrushIndex = textbrushes.Length - 1;
                }

                // The key becomes the visible label, and the tooltip string becomes its accessible
                // name and its tooltip.
                DrawLabel(kv.Key, tooltip, left, width, this.ActualHeight, textbrushes[textRectBrushIndex]);

                // Move the next segment's left edge by this segment's width so segments sit edge
                // to edge.
                left += width;
                brushIndex++;
            }
        }

        /// <summary>
        /// Draw a label on a StackBar. Label will only be visible if it fits on the StackBar.
        /// </summary>
        /// <param name="text">The text to display.</param>
        /// <param name="left">The left position on the StackBar.</param>
        /// <param name="width">The width of the StackBar block.</param>
        /// <param name="height">The height of the StackBar block.</param>
        /// <param name="textBrush">The brush color of the text.</param>
        private void DrawLabel(string text, string tip, double left, double width, double height, Brush textBrush)
        {
            TextBlock textBlock = new TextBlock();
            Run run = new Run(text);
            textBlock.Inlines.Add(run);
            AutomationProperties.SetName(textBlock, tip);
            // Measuring with unbounded size and arranging at the desired size gives the text's
            // natural ActualWidth and ActualHeight before it is added to the canvas.
            textBlock.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            textBlock.Arrange(new Rect(textBlock.DesiredSize));

            // A label as wide as or wider than its segment is dropped rather than clipped.
            if (textBlock.ActualWidth >= width)
            {
                return;
            }

            // Centers the label within its segment: a segment 100 wide and text 40 wide give a
            // left margin of 30.
            double leftMargin = (width - textBlock.ActualWidth) / 2;
            double topMargin = (height - textBlock.ActualHeight) / 2;

            textBlock.Foreground = textBrush;
            textBlock.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(textBlock, left + leftMargin);
            Canvas.SetTop(textBlock, topMargin);
            ToolTip myToolTip = new ToolTip();
            myToolTip.Content = tip;
            textBlock.ToolTip = myToolTip;

            this.drawingCanvas.Children.Add(textBlock);
        }
    }
}
