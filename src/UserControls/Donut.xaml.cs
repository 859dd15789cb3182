using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RalveZa.UI.UserControls
{
    /// <summary>
    /// Interaction logic for Donut.xaml
    /// </summary>
    public partial class Donut : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Donut()
        {
            InitializeComponent();
        }

        private ObservableCollection<DataSegment> values;
        /// <summary>
        /// The data to display.
        /// </summary>
        public ObservableCollection<DataSegment> Data
        {
            get { return values; }
            set
            {
                // The old collection and its segments are detached first, so they no longer
                // trigger redraws of this control.
                if (values != null)
                {
                    values.CollectionChanged -= values_CollectionChanged;
                    foreach (DataSegment segment in values)
                    {
                        segment.PropertyChanged -= pieSegment_PropertyChanged;
                    }
                }

                values = value;
                if (values != null)
                {
                    values.CollectionChanged += values_CollectionChanged;
                    foreach (DataSegment segment in values)
                    {
                        segment.PropertyChanged += pieSegment_PropertyChanged;
                    }
                }

                // Redraws on every assignment. A null collection leaves the canvas empty.
                ResetPie();
             }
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
                // The old text is removed only when it is replaced by a different element.
                // DrawText adds the new one during the redraw.
                if (_CenterText != null && _CenterText != value)
                {
                    mainGrid.Children.Remove(_CenterText);
                }

                _CenterText = value;
                ResetPie();
            }
        }

        /// <summary>
        /// The ring band is InnerWidth / 2 thick: slices run from radius (Width - InnerWidth) / 2
        /// out to Width / 2. With Width 100, that is 44 to 50.
        /// </summary>
        private double InnerWidth = 12;
        /// <summary>
        /// Creates a pie path and a list of geometry objects.
        /// </summary>
        private void CreatePiePathAndGeometries()
        {
            //clear canvas
            drawingCanvas.Children.Clear();

            // if there is no data, then return
            if (Data == null)
            {
                return;
            }

            // A zero or negative sum, including an empty collection, draws the gray ring.
            double dblTotal = this.GetTotal();
            // If there is no data, then we should draw all of the GRAY
            if (dblTotal <= 0)
            {
                CreateEmptyPie();
                return;
            }
            // Uses Width and Height, not the actual size, so both must be set explicitly. Unset
            // (NaN) sizes produce NaN geometry.
            double width = this.Width;
            double height = this.Height;
            // Minus pi/2 is the top of the circle because screen y grows downward. Slices are laid
            // out clockwise from there.
            double startAngle = -Math.PI / 2; // Starting angle of the first pie

            //Check to see what the data array is
            if (Data != null)
            {
                // Loop through each data value
                foreach (DataSegment value in Data)
                {
                    Geometry geometry;
                    var path = new Path();
                    // if the value is equal to the total, then we need to draw a circle
                    if (value.Value == dblTotal)
                    {
                        // A 360-degree arc has the same start and end point and draws nothing. So
                        // a slice holding the whole total is drawn as a stroked ellipse instead.
                        // Radius (Width - 6) / 2 with stroke 6 covers the same band as the slices.
                        geometry = new EllipseGeometry(new Point(width / 2, height / 2), (width - InnerWidth * .5) / 2 , (height - InnerWidth * .5) / 2);
                        path.Stroke = new SolidColorBrush(value.Color);
                        path.StrokeThickness = InnerWidth / 2;
                    }
                    else
                    {
                        geometry = new PathGeometry();
                        //calc start point for arc segment
                        double x = Math.Cos(startAngle) * width / 2 + width / 2;
                        double y = Math.Sin(startAngle) * height / 2 + height / 2;
                        Point startPoint = new Point(x, y);
                        x = Math.Cos(startAngle) * (width - InnerWidth) / 2 + width / 2;
                        y = Math.Sin(startAngle) * (height - InnerWidth) / 2 + height / 2;
                        Point startPointInner = new Point(x, y);

                        // get angle and subtract it from our starting angle to get our end angle
                        double pieAngle = value.Value / dblTotal * 360;
                        //Calc radians for the degrees in this pie
                        startAngle += DegreeToRadian(pieAngle);

                        //Calc end point from our starting angle and our pie slice angle
                        x = Math.Cos(startAngle) * width / 2 + width / 2;
                        y = Math.Sin(startAngle) * height / 2 + height / 2;
                        Point endPoint = new Point(x, y);

                        x = Math.Cos(startAngle) * (width - InnerWidth) / 2 + width / 2;
                        y = Math.Sin(startAngle) * (height - InnerWidth) / 2 + height / 2;
                        Point endPointInner = new Point(x, y);

                        //add our lineto command for our outside arc
                        ArcSegment outerArcSegment = new ArcSegment(
                            endPoint,
                            new Size(width / 2 , height / 2),
                            pieAngle,
                            pieAngle > 180,
                            SweepDirection.Clockwise,
                            false);

                        //add our lineto command for our center
                        LineSegment centerArcSegment = new LineSegment(endPointInner, true);

                        // Runs back counterclockwise along the inner edge. This, together with the
                        // two lines, closes the band-shaped slice.
                        ArcSegment innerArcSegment = new ArcSegment(
                            startPointInner,
                            new Size((width - InnerWidth) / 2 , (height - InnerWidth) / 2),
                            pieAngle,
                            pieAngle > 180,
                            SweepDirection.Counterclockwise,
                            false);

                        //add our lineto command for back to the original point
                        LineSegment outerArcLineSegment = new LineSegment(startPoint, true);

                        // now assign our geometry objects with our path figure items
                        PathFigure figure = new PathFigure(
                            startPoint, new PathSegment[]
                         { outerArcSegment, centerArcSegment,innerArcSegment,
                            outerArcLineSegment  }, false);

                        (geometry as PathGeometry).Figures.Add(figure);
                        path.Fill = new SolidColorBrush(value.Color);
                        path.StrokeThickness = InnerWidth;
                    }



                    path.Data = geometry;
                    drawingCanvas.Children.Add(path);
                }
                DrawText();
            }

        }

        /// <summary>
        /// Draw an empty (all gray) pie
        /// </summary>
        private void CreateEmptyPie()
        {
            var path = new Path();
            Geometry geometry;
            double width = this.Width;
            double height = this.Height;
            // no data in the pie, just a gray circle
            geometry = new EllipseGeometry(new Point(width / 2, height / 2), (width - InnerWidth * .5) / 2, (height - InnerWidth * .5) / 2);
            path.Stroke = new SolidColorBrush(Colors.LightGray);
            path.StrokeThickness = InnerWidth / 2;
            path.Data = geometry;
            drawingCanvas.Children.Add(path);
            DrawText();
        }

        /// <summary>
        /// Draws text on the ui
        /// </summary>
        private void DrawText()
        {
            if (_CenterText == null)
            {
                return;
            }

            _CenterText.TextAlignment = TextAlignment.Center;
            _CenterText.VerticalAlignment = VerticalAlignment.Center;
            // Adding an element that already has a parent panel throws, so the text is added only
            // once.
            if (!mainGrid.Children.Contains(_CenterText))
            {
                mainGrid.Children.Add(_CenterText);
            }
        }

        /// <summary>
        /// Resets the pie, called when data changed.
        /// </summary>
        private void ResetPie()
        {
            // Invoke runs the redraw on the UI thread and blocks the caller until it is done. This
            // lets changes raised on other threads still draw.
            this.Dispatcher.Invoke(new Action(this.CreatePiePathAndGeometries));
        }

        /// <summary>
        /// On property changed, handles updates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pieSegment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetPie();
        }

        /// <summary>
        /// Data changed, handles updates to pie chart.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void values_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ResetPie();
        }

        /// <summary>
        /// Radian to degree
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Degree to radian
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        /// <summary>
        /// Gets the total value for the pie chart data set
        /// </summary>
        /// <returns></returns>
        private double GetTotal()
        {
            // An empty collection sums to 0.
            return Data.Sum(a => a.Value);
        }
    }
}
