/*
 * Builds a WPF report screen that charts recorded CPU, disk, memory and GPU workloads over time.
 * When the screen is activated, it loads system information and a serialized workload analysis on
 * a background task. It turns each workload into a chart model with a fixed set of series and
 * publishes the report's begin and end times. The view's event handlers style each chart's axes as
 * it loads and animate series as they appear. They also move one vertical marker across all loaded
 * charts with the mouse and keep the top panel inside the chart. The shared _charts list holds
 * every loaded chart: charts join it on Loaded and leave it on Unloaded, and the mouse handlers
 * iterate it. Saving renders the visual tree to PDF and stores the chosen directory in local
 * settings.
 */
using Caliburn.Micro;
using C1.WPF.C1Chart;
using Torritix.Asimov.Logger;
using RalveZa.Contract.Analytics;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using MelnoVio.ViewModels.Help;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace RalveZa.UI.ViewModels
{
    public class AnalyticsWorkloadReportViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsWorkloadReportViewModel));

        /// <summary>
        /// Filled by LoadReport on the background task. CreateWorkloadModel reads it for each
        /// chart's description, and SaveAsPDF reads it for the system name and tag, so both depend
        /// on LoadReport having run first.
        /// </summary>
        private SystemInformation _sysInfo;
        private string            _reportFile;
        private DateTime?         _reportBeginTime;
        private DateTime?         _reportEndTime;
        private IEnumerable<AnalyticsWorkloadModel> _workloads;

        /// <summary>
        /// Every chart currently loaded in the view, added in C1Chart_Loaded and removed in
        /// C1Chart_Unloaded, so that mouse movement over one chart can update the marker on all of
        /// them.
        /// </summary>
        private List<C1Chart> _charts = new List<C1Chart>();
        /// <summary>
        /// The tooltip most recently opened through ToolTip_Opening. C1ChartPanel_MouseMove closes
        /// it and reopens it around its updates.
        /// </summary>
        private ToolTip       _toolTip;

        public AnalyticsWorkloadReportViewModel(
            IWindowManager       windowManager,
            IEventAggregator     eventAggregator,
            IPluginService       pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("AnalyticsWorkloadReportVM created");
        }

        public DateTime? ReportBeginTime
        {
            get
            {
                return _reportBeginTime;
            }
            // ReportDuration is only announced once both ends are set. During a first load,
            // setting the begin time raises nothing for the duration, and setting the end time
            // afterwards raises it.
            private set
            {
                SetProperty(ref _reportBeginTime, value);
                if (_reportBeginTime.HasValue && _reportEndTime.HasValue)
                {
                    NotifyOfPropertyChange(() => ReportDuration);
                }
            }
        }

        public DateTime? ReportEndTime
        {
            get
            {
                return _reportEndTime;
            }
            private set
            {
                SetProperty(ref _reportEndTime, value);
                if (_reportBeginTime.HasValue && _reportEndTime.HasValue)
                {
                    NotifyOfPropertyChange(() => ReportDuration);
                }
            }
        }

        /// <summary>
        /// The lifted subtraction gives null while either end is null. For example, a begin of
        /// 10:00 and an end of 12:30 give 2:30, which ReportHours turns into 2.5.
        /// </summary>
        public TimeSpan? ReportDuration
        {
            get
            {
                return ReportEndTime - ReportBeginTime;
            }
        }

        public double ReportHours
        {
            get
            {
                return ReportDuration?.TotalHours ?? 0.0;
            }
        }

        public IEnumerable<AnalyticsWorkloadModel> Workloads
        {
            get
            {
                return _workloads;
            }
            private set
            {
                SetProperty(ref _workloads, value);
            }
        }
        /// <summary>
        /// Runs once for each chart the view loads. It registers the chart, styles both axes with
        /// resources looked up on the view, scales the axes to the model and attaches the series
        /// toggle animations. The X axis is in minutes and the Y axis follows the model's series
        /// maximum.
        /// </summary>
        public void C1Chart_Loaded(C1Chart chart, AnalyticsWorkloadModel model)
        {
            // Apply styling for chart axes
            var view = GetView() as UserControl;
            // Registration must come first so the mouse handlers can reach this chart's model
            // through its DataContext.
            _charts.Add(chart);
            Axis axisX = chart.View.AxisX;
            double maxAxisX;
            axisX.Style = (Style)view.FindResource("ChartAxisXStyle");
            maxAxisX      = model.MaxTime;
            // A non-positive MaxTime falls back to 1 so the axis always has a positive range.
            axisX.Max     = maxAxisX > 0 ? maxAxisX : 1.0;
            // Ten major ticks. For example, MaxTime 60 gives a tick every 6 minutes, and the label
            // filter below leaves text on 0, 12, 24, 36, 48 and 60.
            axisX.MajorUnit = axisX.Max / 10;
            axisX.AnnoCreated += (s, e) =>
            {
                TextBlock label = (TextBlock)e.Label;
                // The first label carries the minutes unit text instead of a bare number.
                if (0 == e.Index)
                {
                    // Set 'minutes' indicator.
                    label.Text = e.Value.ToString(
                        $"{e.Value:0} {Strings.Resources.Analytics_Report_Minute}");
                    // Shifts the label left by half the grid stroke so it lines up with the axis
                    // line.
                    Canvas.SetLeft(label, -axisX.MajorGridStrokeThickness / 2);
                    // Hides the first child of the annotation canvas, but only if that child is a
                    // Line. This is the major grid line at the origin.
                    if (e.Canvas.Children.OfType<UIElement>().FirstOrDefault() is Line majorLine)
                    {
                        majorLine.Visibility = Visibility.Hidden;
                    }
                }
                else if (0 != e.Index % 2)
                {
                    // Make every other tick marker transparent indicating half time marks.
                    label.Foreground = new SolidColorBrush(Colors.Transparent);
                }
            };

            Axis axisY = chart.View.AxisY;
            double maxAxisY;
            axisY.Style = (Style)view.FindResource("ChartAxisYStyle");
            maxAxisY    = model.MaxSeries;
            axisY.Max     = maxAxisY > 0 ? maxAxisY : 1.0;
            // A maximum below 100 gets 4 divisions and anything else gets 8. The label filter
            // below hides all but 0, the half mark and the maximum. For example, Max 50 gives a
            // unit of 12.5 with labels at 0, 25 and 50. Max 200 gives a unit of 25 with labels at
            // 0, 100 and 200.
            axisY.MajorUnit = axisY.Max / ((axisY.Max < 100) ? 4 : 8);
            // Subscribes ViewableChanged handlers for each of the model's series. They animate
            // this chart's Y axis and plot elements.
            CreateSeriesAnimation(chart, model);
            axisY.AnnoCreated += (s, e) =>
            {
                TextBlock label = (TextBlock)e.Label;
                if (0 == e.Index)
                {
                    // Center the '0' after it is rendered once we know the actual width.
                    label.SizeChanged += (_, __) =>
                    {
                        // Only adjusts the label while its text is a single character. The width
                        // is only known after layout, which is why this runs in SizeChanged.
                        if (1 == label.Text.Length)
                        {
                            Canvas.SetLeft(label,
                                Canvas.GetLeft(label) - label.ActualWidth / 2 - axisY.MajorGridStrokeThickness / 2);
                        }
                    };
                    if (e.Canvas.Children.OfType<UIElement>().FirstOrDefault() is Line majorLine)
                    {
                        majorLine.Visibility = Visibility.Hidden;
                    }
                }
                else if (0 != e.Index % ((axisY.Max < 100) ? 2 : 4))
                {
                    // Hides labels whose index is not a multiple of 2 (for 4 divisions) or 4 (for
                    // 8 divisions). This is the same split as the MajorUnit calculation above.
                    label.Foreground = new SolidColorBrush(Colors.Transparent);
                }
            };
        }

        /// <summary>
        /// After removal, mouse movement no longer writes data points into this chart's model.
        /// </summary>
        public void C1Chart_Unloaded(C1Chart chart)
        {
            _charts.Remove(chart);
        }

        /// <summary>
        /// Plays an entry animation the first time a series is charted. Each plot element fades in
        /// and grows to its width over 0.25 s after a 0.25 s delay. Completion sets IsCharted, so
        /// reloading the same series later skips the animation.
        /// </summary>
        public void XYDataSeries_Loaded(XYDataSeries xyDataSeries, AnalyticsWorkloadSeries series)
        {
            if (!series.IsCharted)
            {
                Storyboard sb = new Storyboard();
                TimeSpan   delay    = TimeSpan.FromSeconds(0.25);
                TimeSpan   duration = TimeSpan.FromSeconds(0.25);
                foreach (PlotElement plotElement in xyDataSeries.Children)
                {
                    DoubleAnimation animOpacity = new DoubleAnimation(1.0, duration){ BeginTime = delay };
                    Storyboard.SetTarget(animOpacity, plotElement);
                    Storyboard.SetTargetProperty(animOpacity, new PropertyPath("Opacity"));
                    sb.Children.Add(animOpacity);
                    // ActualWidth is read here, before Width is zeroed below, so the animation
                    // grows back to the element's laid-out width.
                    DoubleAnimation animWidth = new DoubleAnimation(plotElement.ActualWidth, duration)
                    {
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                         BeginTime     = delay
                    };
                    Storyboard.SetTarget(animWidth, plotElement);
                    Storyboard.SetTargetProperty(animWidth, new PropertyPath("Width"));
                    sb.Children.Add(animWidth);
                    // Elements start hidden and zero-width, so nothing shows at full size before
                    // the delayed animations begin.
                    plotElement.Opacity = 0.0;
                    plotElement.Width   = 0.0;
                }

                // The series only counts as charted once the storyboard finishes. If the view
                // reloads it before then, the animation plays again.
                sb.Completed += (_, __) => { series.IsCharted = true; };
                sb.Begin();
            }
        }

        /// <summary>
        /// Keeps the vertical marker in step across all registered charts. An open tooltip is
        /// closed before the updates and reopened after them.
        /// </summary>
        public void C1ChartPanel_MouseMove(ChartPanel chartPanel, MouseEventArgs e)
        {
            bool reopenTooltip = false;
            if (_toolTip != null && _toolTip.IsOpen)
            {
                _toolTip.IsOpen = false;
                reopenTooltip   = true;
            }

            _charts.ForEach(chart =>
            {
                // Coordinates always come from the panel under the mouse. The same X value, in
                // data units, is then pushed to every registered chart.
                var   dataPoint   = chartPanel.GetDataCoordinates(e);
                var   workload    = (AnalyticsWorkloadModel)chart.DataContext;
                // Only the model of the hovered chart refreshes its top-process list. The other
                // charts just move their marker.
                if (object.Equals(workload, chartPanel.DataContext))
                {
                    workload.UpdateTopProcesses(dataPoint.X);
                }
                // A valid X with a NaN Y is the state TopPanel_DataPointChanged treats as "show
                // the marker at X".
                workload.ChartingDataPoint = new Point(dataPoint.X, double.NaN);
            });

            if (reopenTooltip && _toolTip != null)
            {
                _toolTip.IsOpen = true;
            }
        }

        /// <summary>
        /// Resets the hovered model's top processes with -1, then moves every chart's point to (-1,
        /// -1).
        /// </summary>
        public void C1ChartPanel_MouseLeave(ChartPanel chartPanel)
        {
            // Clear vertical marker and full time tool tip
            ((AnalyticsWorkloadModel)chartPanel.DataContext).UpdateTopProcesses(-1);
            foreach (var chart in _charts)
            {
                var workload   = (AnalyticsWorkloadModel)chart.DataContext;
                // Force the rebinding of the point collection for PointChanged to fire on all.
                workload.ChartingDataPoint = new Point(-1.0, -1.0);
            }
        }

        /// <summary>
        /// Keeps the top panel, which is centred on the marker, inside its chart panel by
        /// horizontal translation. It starts from a zero transform, so any earlier shift is dropped
        /// whenever the point is not in the marker state or the parent is not a ChartPanel.
        /// </summary>
        public void TopPanel_DataPointChanged(ChartPanelObject topPanel, double leftOffset, double rightOffset)
        {
            // Clear any previous transform
            var transform = new TranslateTransform(0.0, 0.0);
            if (!double.IsNaN(topPanel.DataPoint.X) && double.IsNaN(topPanel.DataPoint.Y))
            {
                if (VisualTreeHelper.GetParent(topPanel) is ChartPanel panel)
                {
                    // Converts the data point into pixel coordinates within the chart view.
                    var point = panel.Chart.View.PointFromData(topPanel.DataPoint);
                    // Shift TopPanel if offscreen
                    double halfWidth = topPanel.ActualWidth / 2;
                    if (point.X < halfWidth)
                    {
                        // Left overflow example: halfWidth 50, leftOffset 10 and point.X 20 give a
                        // shift of 20 to the right.
                        transform = new TranslateTransform(halfWidth - leftOffset - point.X, 0.0);
                    }
                    else
                    {
                        // Right overflow example: point.X 380, halfWidth 50 and rightOffset 10
                        // give right = 420. With a panel 400 wide, the panel shifts 20 to the
                        // left.
                        double right = point.X + halfWidth - rightOffset;
                        if (right > panel.ActualWidth)
                        {
                            transform = new TranslateTransform(panel.ActualWidth - right, 0.0);
                        }
                    }
                }
            }
            topPanel.RenderTransform = transform;
        }

        /// <summary>
        /// Remembers the opening tooltip so mouse moves can close and reopen it. The tooltip shows
        /// the text block's full text.
        /// </summary>
        public void ToolTip_Opening(TextBlock textBlock)
        {
            _toolTip         = textBlock.ToolTip as ToolTip;
            _toolTip.Content = textBlock.Text;
        }

        /// <summary>
        /// Reads series.CanView as the clicked series' current state and adjusts the other series
        /// in the same workload. If the clicked series is visible, all the others become toggleable
        /// again. If it is hidden and exactly one other series is still visible, that last one is
        /// marked not toggleable. For example, with three series and two now hidden, the remaining
        /// one is locked. A series found in no workload changes nothing.
        /// </summary>
        public void LegendItem_Click(AnalyticsWorkloadSeries series)
        {
            var otherSeries = _workloads?.FirstOrDefault(workload =>
                workload.DataSeries.Contains(series))?.DataSeries?.Where(ws => ws != series);
            if (otherSeries != null)
            {
                if (series.CanView)
                {
                    otherSeries.Apply(ws => ws.CanToggle = true);
                }
                else
                {
                    var viewableSeries = otherSeries.Where(ws => ws.CanView);
                    if (viewableSeries != null && 1 == viewableSeries.Count())
                    {
                        viewableSeries.First().CanToggle = false;
                    }
                }
            }
        }

        public void SaveAsPDF_Click(FrameworkElement elementTree)
        {
            // The file name is the app name followed by this suffix, with all whitespace stripped.
            const string ReportSuffix = "WorkloadReport";
            string appName     = Strings.Resources.AppName;
            string description = appName + ReportSuffix;
            var pdfReport = new PdfReport(false, appName, _sysInfo.SystemName, _sysInfo.ServiceTag);
            pdfReport.GenerateReport(elementTree);

            string name = new string(description.Where(c => !Char.IsWhiteSpace(c)).ToArray());
            // A blank or missing saved directory falls back to the shell Downloads location.
            string location = Windows.Storage.ApplicationData.Current.LocalSettings.Values["SaveAsDirectory"]
                as string;
            if (string.IsNullOrWhiteSpace(location))
            {
                name = @"shell:Downloads\" + name;
            }
            else
            {
                name = System.IO.Path.Combine(location, name);
            }

            // SaveDocument returns the path actually used. Its directory, not the one proposed, is
            // stored back for the next save.
            name = pdfReport.SaveDocument(name);
            location = System.IO.Path.GetDirectoryName(name);
            if (!string.IsNullOrWhiteSpace(location))
            {
                Windows.Storage.ApplicationData.Current.LocalSettings.Values["SaveAsDirectory"] = location;
            }
        }
        /// <summary>
        /// Announces DisableCaptionBar before base activation, then starts LoadReport without
        /// awaiting it, so activation returns while loading continues.
        /// </summary>
        protected override void OnActivate()
        {
            _eventAggregator.PublishOnUIThread("DisableCaptionBar");
            base.OnActivate();
            LoadReport();
        }

        /// <summary>
        /// Wires each series' ViewableChanged to a storyboard. The storyboard animates the Y axis
        /// Max and MajorUnit to values recomputed from model.MaxSeries, using the same 4-or-8
        /// division rule as C1Chart_Loaded. When the series becomes visible, its plot elements also
        /// fade in and grow from zero width. When it is hidden, only the axis animates.
        /// </summary>
        private void CreateSeriesAnimation(C1Chart chart, AnalyticsWorkloadModel model)
        {
            // Animate Y-Axis max, major unit and data series turning on/off
            foreach (var series in model.DataSeries)
            {
                series.ViewableChanged += delegate 
                {
                    Storyboard sb       = new Storyboard();
                    TimeSpan   duration = TimeSpan.FromSeconds(0.25);
                    Axis       axis     = chart.View.AxisY;
                    double     maxY     = model.MaxSeries;
                    // Same fallback as the initial axis setup: a non-positive maximum becomes 1.
                    maxY = maxY > 0 ? maxY : 1.0;
                    DoubleAnimation animMax = new DoubleAnimation(maxY, duration);
                    Storyboard.SetTargetProperty(animMax, new PropertyPath("Max"));
                    Storyboard.SetTarget(animMax, axis);
                    sb.Children.Add(animMax);

                    DoubleAnimation animMaj = new DoubleAnimation(maxY / ((maxY < 100) ? 4 : 8), duration);
                    Storyboard.SetTarget(animMaj, axis);
                    Storyboard.SetTargetProperty(animMaj, new PropertyPath("MajorUnit"));
                    sb.Children.Add(animMaj);

                    // Animate inserting the specific data series
                    if (series.CanView)
                    {
                        // The series' plot is found among the chart's data children by matching
                        // its DataContext. If none matches, only the axis changes.
                        var plotElements = chart.Data.Children.FirstOrDefault(
                            child => child.DataContext == series)?.Children;
                        if (plotElements != null)
                        {
                            foreach (PlotElement plotElement in plotElements)
                            {
                                // Forces layout on an element whose arrangement is not valid, so
                                // ActualWidth holds a real width to animate towards.
                                if (!plotElement.IsArrangeValid)
                                {
                                    plotElement.UpdateLayout();
                                }
                                DoubleAnimation animOpacity = new DoubleAnimation(0.0, 1.0, duration);
                                Storyboard.SetTarget(animOpacity, plotElement);
                                Storyboard.SetTargetProperty(animOpacity, new PropertyPath("Opacity"));
                                sb.Children.Add(animOpacity);
                                DoubleAnimation animWidth = new DoubleAnimation(0.0, plotElement.ActualWidth, duration)
                                {
                                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                                };
                                Storyboard.SetTarget(animWidth, plotElement);
                                Storyboard.SetTargetProperty(animWidth, new PropertyPath("Width"));
                                sb.Children.Add(animWidth);
                            }
                        }
                    }
                    sb.Begin();
                };
            }
        }

        /// <summary>
        /// Shows a wait indicator, does all loading and model building on the thread pool, and then
        /// hides the indicator. Every exception from the task reaches the catch through the await,
        /// so StopWait is published after both success and failure.
        /// </summary>
        private async void LoadReport()
        {
            _eventAggregator.PublishOnUIThread("StartWaitGeneric");
            try
            {
                await Task.Run(() =>
                {
                    _sysInfo = AnalyticsService.GetSystemInformation();
                    _reportFile = AnalyticsService.GetWorkloadReport();
                    WorkloadAnalysisInfo info = AnalyticsService.GetWorkloadAnalysisInfo();
                    DateTime start = info.StartTime;
                    // End time could be up to a day off in some timezones
                    // Overwrite it with a more all timezone approach.
                    DateTime end = info.EndTime;
                    var duration = TimeSpan.FromHours(info.Duration);
                    // Caps the span at the reported duration. Example: a 25-hour span with
                    // Duration 24 gives end = start + 24h.
                    if ((end - start) > duration)
                    {
                        end = start + duration;
                    }
                    else
                    {
                        // Otherwise rounds the span up to whole minutes. Example: 90.4 minutes
                        // becomes 91, and end = start + 91 min.
                        duration = TimeSpan.FromMinutes(Math.Ceiling((end - start).TotalMinutes));
                        end      = start + duration;
                    }

                    // A null analysis or an empty workload list skips to the error log below.
                    WorkloadAnalysis analysis = WorkloadAnalysis.Deserialize(_reportFile);
                    if (null != analysis && 0 < (analysis.Workloads?.Count ?? 0))
                    {
                        var models = new List<AnalyticsWorkloadModel>();
                        // Sorting by Type fixes the order of the charts in Workloads.
                        analysis.Workloads.Sort((Workload x, Workload y) => x.Type.CompareTo(y.Type));
                        analysis.Workloads.ForEach(workload => {
                            // Every model gets an X range from 0 to the duration in minutes, so
                            // the time axes of all charts cover the same span.
                            AnalyticsWorkloadModel model = CreateWorkloadModel(0, duration.TotalMinutes, workload);
                            if (null != model)
                            {
                                models.Add(model);
                            }
                        });
                        // The properties only change when at least one model was built. Otherwise
                        // the earlier values stay and nothing is logged, because the return below
                        // also covers that case.
                        if (0 < models.Count)
                        {
                            ReportBeginTime = start;
                            ReportEndTime   = end;
                            Workloads       = models;
                        }
                        return;
                    }
                    _Logger.Error("Unable to open workload report file.");
                });
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to load the workload report.", ex);
            }
            _eventAggregator.PublishOnUIThread("StopWait");
        }

        /// <summary>
        /// Builds the chart model for one workload type with its fixed series, then fills each
        /// series from the workload's data. Any type not handled below yields null, which is
        /// logged. Each series' Priority is matched against the integer value of a WorkloadSeries
        /// Type, so series sharing a Priority in different workloads read that type from their own
        /// workload.
        /// </summary>
        private AnalyticsWorkloadModel CreateWorkloadModel(double minTime, double maxTime, Workload workload, int topN = 5)
        {
            AnalyticsWorkloadModel model = null;
            switch (workload.Type)
            {
                case WorkloadType.CPU:
                    model = new AnalyticsWorkloadModel(topN)
                    {
                        Title        = Strings.Resources.Analytics_Workload_CPU_Utilization,
                        Description  = _sysInfo.Processor,
                        ChartColor   = @"#58FDFF",
                        DataSeries   = new[]
                        {
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_CPU_LegendUtilization,
                                Priority    = 0,
                                FillColor   = "#9958FDFF",
                                StrokeColor = "#58FDFF"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_CPU_TurboResidency,
                                Priority    = 1,
                                FillColor   = "#801F1F1F",
                                StrokeColor = "#58FDFF"
                            },

                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_CPU_Temperature,
                                Priority    = 7,
                                FillColor   = "#80000000",
                                StrokeColor = "#FFFFFF"
                            }
                        }
                    };
                    break;
                case WorkloadType.Disk:
                    model = new AnalyticsWorkloadModel(topN)
                    {
                        Title        = Strings.Resources.Analytics_Workload_Disk_Utilization,
                        Description  = _sysInfo.Disk,
                        ChartColor   = @"#FACF90",
                        DataSeries   = new[]
                        {
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_Disk_ReadUtilization,
                                Priority    = 2,
                                FillColor   = "#99FACF90",
                                StrokeColor = "#FACF90"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_Disk_WriteUtilization,
                                Priority    = 3,
                                FillColor   = "#801F1F1F",
                                StrokeColor = "#FACF90"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_Disk_Temperature,
                                Priority    = 7,
                                FillColor   = "#80000000",
                                StrokeColor = "#FFFFFF"
                            }
                        }
                    };
                    break;
                // Memory has only two series and, unlike the other types, no temperature series.
                case WorkloadType.Memory:
                    model = new AnalyticsWorkloadModel(topN)
                    {
                        Title        = Strings.Resources.Analytics_Workload_Memory_Utilization,
                        Description  = _sysInfo.Memory,
                        ChartColor   = @"#EAAAFF",
                        DataSeries   = new[]
                        {
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_Memory_LegendUtilization,
                                Priority    = 0,
                                FillColor   = "#99EAAAFF",
                                StrokeColor = "#EAAAFF"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_Memory_PagePerSecond,
                                Priority    = 4,
                                FillColor   = "#801F1F1F",
                                StrokeColor = "#EAAAFF"
                            }
                        }
                    };
                    break;
                case WorkloadType.GPU:
                    model = new AnalyticsWorkloadModel(topN)
                    {
                        Title        = Strings.Resources.Analytics_Workload_GPU_Utilization,
                        Description  = _sysInfo.Graphics,
                        ChartColor   = @"#C6E5FD",
                        DataSeries   = new[]
                        {
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_GPU_LegendUtilization,
                                Priority    = 0,
                                FillColor   = "#99C6E5FD",
                                StrokeColor = "#C6E5FD"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_GPU_MemoryUtilization,
                                Priority    = 5,
                                FillColor   = "#661F1F1F",
                                StrokeColor = "#C6E5FD"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_GPU_FanSpeed,
                                Priority    = 6,
                                FillColor   = "#991F1F1F",
                                StrokeColor = "#DDDDDD"
                            },
                            new AnalyticsWorkloadSeries()
                            {
                                Label       = Strings.Resources.Analytics_Workload_GPU_Temperature,
                                Priority    = 7,
                                FillColor   = "#80000000",
                                StrokeColor = "#FFFFFF"
                            }
                        }
                    };
                    break;
            }
            if (null != model)
            {
                // Maximum and average utilization are copied whether or not any series finds its
                // data.
                model.MaxUtilization = workload.MaxUtilization;
                model.AvgUtilization = workload.AvgUtilization;
                model.DataSeries.Apply(ws =>
                {
                    // A series with no matching data keeps its points unset.
                    WorkloadSeries series = workload.DataSeries.FirstOrDefault((ds) => (int)ds.Type == ws.Priority);
                    if (null != series)
                    {
                        // ToDictionary throws if two samples share a time, and the exception ends
                        // up in LoadReport's catch. The sorted dictionary keeps points in time
                        // order.
                        ws.XYPoints = new SortedDictionary<double, double>(
                            series.Utilizations.ToDictionary(x => x.Time, x => x.Utilization));
                        // Zero points at both ends of the range make each plotted series start and
                        // end at the edges of the time axis.
                        if (!ws.XYPoints.ContainsKey(minTime))
                        {
                            ws.XYPoints.Add(minTime, 0);
                        }
                        if (!ws.XYPoints.ContainsKey(maxTime))
                        {
                            ws.XYPoints.Add(maxTime, 0);
                        }
                        // Top-process lists are keyed by sample time, in the same sorted order as
                        // the points.
                        ws.XYProcesses = new SortedDictionary<double, IEnumerable<string>>(
                            series.TopProcesses.ToDictionary(x => x.Time, x => x.Processes.AsEnumerable()));
                    }
                });
            }
            else
            {
                _Logger.Error($"Unable to add {workload.Type} workload.");
            }
            return model;
        }
    }
}
