/*
 * Builds the analytics report cards on the plugin's settings page and keeps them current: workload
 * analysis, system analysis and an external system diagnostics entry. OnInitialize fills
 * AnalyticsReportModels. Both Refresh and EnableDisablePluginView run RefreshPage, which copies
 * state from AnalyticsService into each card according to its Type. When a report is running, a
 * refresh starts a 30-second timer. The timer recomputes progress and remaining time for running
 * cards until none has time left. Button handlers send run, stop and view actions to configure or
 * report pages through the navigation service, or open an external shell location.
 */
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Timers;
using System.Windows.Controls;
using Caliburn.Micro;
using RalveZa.Contract.Analytics;
using RalveZa.Contract.RalveZaConfiguration;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.ViewModels
{
    public class AnalyticsPluginSettingsViewModel : PluginViewModel<AnalyticsPlugin>
    {
        /// <summary>
        /// Subscribes the timer handler only here, so the refresh methods can start and stop the
        /// timer repeatedly without stacking handlers. InitValues is skipped when Plugin is null.
        /// </summary>
        public AnalyticsPluginSettingsViewModel(IWindowManager windowManager,
            IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");

            Plugin?.CorePluginService.InitValues();

            _timer.Elapsed += TimerElapsedEventHandler;
        }

        /// <summary>
        /// Builds the cards after base initialization has run. A ReliabilityPromo suggestion found
        /// in ShouldShow is set back to New; any other status is left unchanged.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            Initialize();

            if (SuggestionHelper.GetStatus(SuggestionId.ReliabilityPromo) == DisplayableElementStatus.ShouldShow) 
            {
                SuggestionHelper.SetStatus(SuggestionId.ReliabilityPromo, DisplayableElementStatus.New);
            }
        }

        public override void EnableDisablePluginView()
        {
            base.EnableDisablePluginView();

            RefreshPage();
        }

        /// <summary>
        /// Updates the cards before base.Refresh. In Caliburn.Micro that call raises a change
        /// notification for all properties, so the bindings re-read values that are already
        /// current.
        /// </summary>
        public override void Refresh()
        {
            RefreshPage();

            base.Refresh();
        }

        /// <summary>
        /// Adds the cards in a fixed order: workload, system analysis, diagnostics. Only the two
        /// internal reports get a RunningDescription. The diagnostics card is marked IsExternal and
        /// uses the launch button text. Each call appends three more cards without clearing the
        /// collection.
        /// </summary>
        private void Initialize()
        {
                var workloadModel = new AnalyticsReportModel
                {
                    Type = AnalyticsReportModel.ReportType.WorkloadAnalysis,
                    DisplayName = Strings.Resources.Analytics_WorkloadAnalysis_Title.ToUpper(),
                    Description = Strings.Resources.Analytics_WorkloadAnalysis_Description,
                    RunningDescription = Strings.Resources.Analytics_Running_Description,
                    ExecutionDescription = Strings.Resources.Analytics_RunReport_Button,
                    IsExternal = false
                };
                AnalyticsReportModels.Add(workloadModel);

                var systemModel = new AnalyticsReportModel
                {
                    Type = AnalyticsReportModel.ReportType.SystemAnalysis,
                    DisplayName = Strings.Resources.Analytics_SystemAnalysis_Title.ToUpper(),
                    Description = Strings.Resources.Analytics_SystemAnalysis_Description,
                    RunningDescription = Strings.Resources.Analytics_Running_Description,
                    ExecutionDescription = Strings.Resources.Analytics_RunReport_Button,
                    IsExternal = false
                };
                AnalyticsReportModels.Add(systemModel);

                var reliabilityModel = new AnalyticsReportModel
                {
                    Type = AnalyticsReportModel.ReportType.SystemDiagnostics,
                    DisplayName = Strings.Resources.Analytics_SystemDiagnostics.ToUpper(),
                    Description = Strings.Resources.Analytics_SystemDiagnostics_Description,
                    ExecutionDescription = Strings.Resources.Analytics_LaunchReport_Button,
                    IsExternal = true
                };
                AnalyticsReportModels.Add(reliabilityModel);
 
        }

        /// <summary>
        /// Sends each card to the refresh method for its Type; a card whose Type has no case is
        /// left unchanged.
        /// </summary>
        private void RefreshPage()
        {
            _Logger.Info("RefreshPage");

            foreach (var model in AnalyticsReportModels)
            {
                switch (model.Type)
                {
                    case AnalyticsReportModel.ReportType.WorkloadAnalysis:
                        RefreshWorkloadAnalysis(model);
                        break;
                    case AnalyticsReportModel.ReportType.SystemAnalysis:
                        RefreshSystemAnalysis(model);
                        break;
                    case AnalyticsReportModel.ReportType.SystemDiagnostics:
                        RefreshSystemDiagnostics(model);
                        break;
                }
            }

        }

        /// <summary>
        /// Maps workload state from AnalyticsService onto the card. While running, LastReport is
        /// set to DateTime.MaxValue to mean no report yet. When idle, an EndTime of
        /// DateTime.MaxValue means no report exists. With the plugin disabled only the status is
        /// reset, and the timing fields keep their old values.
        /// </summary>
        private void RefreshWorkloadAnalysis(AnalyticsReportModel model)
        {
            if (IsEnabled)
            {
                var info = AnalyticsService.GetWorkloadAnalysisInfo();

                if (AnalyticsService.IsWorkloadAnalysisRunning())
                {
                    model.CurrentStatus = AnalyticsReportModel.Status.Running;

                    model.DurationHours = (int)info.Duration;
                    model.StartTime = info.StartTime;
                    model.LastReport = DateTime.MaxValue;

                    // Example: a start of 10:00, DurationHours 4 and a current time of 12:30 give
                    // an end of 14:00 and RemainingSeconds 5400. The (int) cast on Duration drops
                    // any fractional hour.
                    var endTime = model.StartTime.AddHours(model.DurationHours);
                    model.RemainingSeconds = (int)((endTime - DateTime.Now).TotalSeconds);

                    // since we only do one scan, moving the count to 1 when it is running.
                    model.ReportCount = 1;
                    model.RunningProgressPercent = GetRunningProgressPercent(model);

                    // Starts the periodic updater only if it is not already running;
                    // TimerElapsedEventHandler stops it again.
                    if (!_timer.Enabled)
                    {
                        _timer.Start();
                    }
                }
                else
                {
                    DateTime endTime = info.EndTime;
                    model.CurrentStatus = endTime == DateTime.MaxValue ? AnalyticsReportModel.Status.Idle_NoReport : AnalyticsReportModel.Status.Idle_HasReport;

                    model.RunningProgressPercent = 0;

                    // An existing report is dated by the run's StartTime.
                    model.LastReport = (model.CurrentStatus == AnalyticsReportModel.Status.Idle_NoReport) ? DateTime.MaxValue : info.StartTime;
                }
            }
            else
            {
                model.CurrentStatus = AnalyticsReportModel.Status.Idle_NoReport;
            }

            model.IsEnabled = IsEnabled;

        }
        
        /// <summary>
        /// Same mapping as the workload card, except that a system analysis spans several reports,
        /// so its length and last-report time come from ReportFrequency and the report counts.
        /// </summary>
        private void RefreshSystemAnalysis(AnalyticsReportModel model)
        {
            if (IsEnabled)
            {
                SystemAnalysisInfo info = AnalyticsService.GetSystemAnalysisInfo();

                if (AnalyticsService.IsSystemAnalysisRunning())
                {
                    model.CurrentStatus = AnalyticsReportModel.Status.Running;
                    model.ReportCount = info.ReportCount;
                    // Total run length is frequency times count: a ReportFrequency of 24 with
                    // ReportCount 3 gives 72 hours.
                    model.DurationHours = (int)(info.ReportFrequency * model.ReportCount);
                    model.StartTime = info.StartTime;
                    model.LastReport = DateTime.MaxValue;

                    var endTime = model.StartTime.AddHours(model.DurationHours);
                    model.RemainingSeconds = (int)((endTime - DateTime.Now).TotalSeconds);

                    model.RunningProgressPercent = GetRunningProgressPercent(model);

                    if (!_timer.Enabled)
                    {
                        _timer.Start();
                    }

                }
                else
                {
                    DateTime endTime = info.EndTime;

                    model.CurrentStatus = endTime == DateTime.MaxValue ? AnalyticsReportModel.Status.Idle_NoReport : AnalyticsReportModel.Status.Idle_HasReport;
                    model.RunningProgressPercent = 0;
                    // Dates the last report from StartTime, adding one frequency step for each
                    // report after the first. Frequency 24 with GeneratedReportCount 3 gives
                    // StartTime plus 48 hours.
                    var hours = (int)info.ReportFrequency * ((int)info.GeneratedReportCount - 1);
                    model.LastReport = (model.CurrentStatus == AnalyticsReportModel.Status.Idle_NoReport) ? DateTime.MaxValue : info.StartTime.AddHours(hours);
                }
            }
            else
            {
                model.CurrentStatus = AnalyticsReportModel.Status.Idle_NoReport;
            }

            model.IsEnabled = IsEnabled;
        }
        
        /// <summary>
        /// The diagnostics card reads no service state; only its enabled flag follows the plugin.
        /// </summary>
        private void RefreshSystemDiagnostics(AnalyticsReportModel model)
        {

            model.IsEnabled = IsEnabled;
        }

        /// <summary>
        /// Runs every 30 seconds while started. It updates only cards already in Running status and
        /// never changes a status. A finished run therefore keeps Running, with RemainingSeconds
        /// clamped to 0, until the next RefreshPage. The timer stops once no running card has time
        /// left, which includes the case where no card is running.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            bool atleastOneRunning = false;
            foreach (var model in AnalyticsReportModels)
            {
                //For a running report recalculate the time remaining
                if (model.CurrentStatus == AnalyticsReportModel.Status.Running)
                {
                    model.RunningProgressPercent = GetRunningProgressPercent(model);

                    var endTime = model.StartTime.AddHours(model.DurationHours);
                    model.RemainingSeconds = DateTime.Now >= endTime ? 0 : (int)((endTime - DateTime.Now).TotalSeconds);

                    atleastOneRunning |= model.RemainingSeconds > 0;

                }
            }

            if (!atleastOneRunning)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// sender is expected to be the card's Button, whose DataContext is the
        /// AnalyticsReportModel. A true runReport opens the configure page for that report. A false
        /// runReport asks the service to stop the report and refreshes the card only when the stop
        /// returns true. The ReliabilityPromo suggestion is scheduled before any of this.
        /// </summary>
        public void RunReport_Click(object sender, EventArgs e, bool runReport)
        {
            var buttonModel = (sender as Button)?.DataContext as AnalyticsReportModel;

            SuggestionHelper.Schedule(SuggestionId.ReliabilityPromo);

            switch (buttonModel.Type)
            {
                case AnalyticsReportModel.ReportType.WorkloadAnalysis:
                    if (runReport == true)
                    {
                        var navigation = IoC.Get<IActiveItemNavigationService>();
                        navigation?.NavigateTo(typeof(AnalyticsWorkloadAnalysisConfigureViewModel));
                    }
                    else
                    {
                        if (AnalyticsService.StopWorkLoadAnalysisReport() == true)
                        {
                            RefreshWorkloadAnalysis(buttonModel);
                        }
                    }
                    break;
             
                case AnalyticsReportModel.ReportType.SystemAnalysis:
                    if (runReport == true)
                    {
                        var navigation = IoC.Get<IActiveItemNavigationService>();
                        navigation?.NavigateTo(typeof(AnalyticsSystemAnalysisConfigureViewModel));
                    }
                    else
                    {
                        if (AnalyticsService.StopSystemAnalysis() == true)
                        {
                            RefreshSystemAnalysis(buttonModel);
                        }
                    }
                    break;
                // The diagnostics card ignores runReport and opens a shell location through
                // Process.Start.
                case AnalyticsReportModel.ReportType.SystemDiagnostics:
                    {
                        Process.Start("shell:::{26EE0668-A00A-44D7-9371-BEB064C98683}\\0\\::{BB64F8A7-BEE7-4E1A-AB8D-7D8273F7FDB6}\\pageReliabilityView");
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the report page for the clicked card; the diagnostics card has no in-app report,
        /// so nothing happens.
        /// </summary>
        public void ViewReport_Click(object sender, EventArgs e)
        {
            var buttonModel = (sender as Button)?.DataContext as AnalyticsReportModel;

            switch (buttonModel.Type)
            {
                case AnalyticsReportModel.ReportType.WorkloadAnalysis:
                    {
                        var navigation = IoC.Get<IActiveItemNavigationService>();
                        navigation?.NavigateTo(typeof(AnalyticsWorkloadReportViewModel));
                    }
                    break;
                case AnalyticsReportModel.ReportType.SystemAnalysis:
                    {
                        var navigation = IoC.Get<IActiveItemNavigationService>();
                        navigation?.NavigateTo(typeof(AnalyticsSystemReportViewModel));
                    }
                    break;
                case AnalyticsReportModel.ReportType.SystemDiagnostics:
                    {
                        // not revelant.
                    }
                    break;
            }
        }


        #region Support Methods

        /// <summary>
        /// Timer period in milliseconds, which is 30 seconds.
        /// </summary>
        private const int _timerInterval = 30000;
        /// <summary>
        /// Returns elapsed time as a fraction of DurationHours, floored to whole percents and
        /// capped at 0.99, so a running card never reaches complete. Example: 3 hours into a
        /// 12-hour run gives 100 * 10800 / 43200 = 25, which returns 0.25; a raw 25.9 would also
        /// return 0.25.
        /// </summary>
        private double GetRunningProgressPercent(AnalyticsReportModel model)
        {
            Double progress = 100 * ((DateTime.Now - model.StartTime).TotalSeconds / TimeSpan.FromHours(model.DurationHours).TotalSeconds);
            progress = Math.Floor(progress);
            progress /= 100.0;
            return progress > .99 ? .99 : progress;
        }
        #endregion
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsPluginSettingsViewModel));

        #region Properties

        /// <summary>
        /// An observable collection of AnalyticsReportModel's
        /// </summary>
        public ObservableCollection<AnalyticsReportModel> AnalyticsReportModels
        {
            get { return _analyticsReportModels; }
            set { this.SetProperty(ref _analyticsReportModels, value); }
        }

        /// <summary>
        /// Created empty so Initialize can add cards to it straight away.
        /// </summary>
        private ObservableCollection<AnalyticsReportModel> _analyticsReportModels = new ObservableCollection<AnalyticsReportModel>();

        /// <summary>
        /// Created with the 30-second interval but not started; the refresh methods start it when a
        /// report is running.
        /// </summary>
        private Timer _timer = new Timer(_timerInterval);

        #endregion
    }
}
