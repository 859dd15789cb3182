/*
 * Loads system analysis reports on a background thread each time the view activates and exports
 * the shown report to PDF. OnActivate disables the caption bar and calls LoadReport without
 * awaiting it; LoadReport fills _sysInfo and _systemReports, raises change notices and stops the
 * wait indicator whether loading worked or not. The selected index is static and announces changes
 * through a static event, so every instance and binding shares one selection. SaveAsPDF_Click
 * reads _sysInfo, so it relies on LoadReport having finished.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.Contract.Analytics;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using MelnoVio.ViewModels.Help;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Windows.Storage;

namespace RalveZa.UI.ViewModels
{
    public class AnalyticsSystemReportViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsSystemReportViewModel));

        /// <summary>
        /// Static, so the selection survives across activations and is not reset when the report
        /// list is rebuilt.
        /// </summary>
        private static int _selectedReportIndex = 0;

        private SystemInformation _sysInfo;
        /// <summary>
        /// Raw reports from AnalyticsService, kept alongside the wrapped models built from them in
        /// LoadReport.
        /// </summary>
        private List<SystemReport> reports;

        /// <summary>
        /// Starts empty rather than null, so SystemReports and SelectedReport can be read before
        /// loading finishes.
        /// </summary>
        private List<AnalyticsSystemReportModel> _systemReports = new List<AnalyticsSystemReportModel>();

        public AnalyticsSystemReportViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("SystemAnalysisReportViewModel()");
        }

        protected override void OnActivate()
        {
            _eventAggregator.PublishOnUIThread("DisableCaptionBar");
            base.OnActivate();

            LoadReport();
        }

        /// <summary>
        /// Because this is async void and not awaited by OnActivate, errors inside the Task.Run
        /// body are caught here and only logged, and StopWait is published after either outcome.
        /// </summary>
        private async void LoadReport()
        {
            _eventAggregator.PublishOnUIThread("StartWaitGeneric");
            try
            {
                await Task.Run(() =>
                {
                    _sysInfo = AnalyticsService.GetSystemInformation();

                    reports = AnalyticsService.GetSystemReports();
                    // Filled in a local list and assigned once, so readers of _systemReports never
                    // see a half-built list.
                    var systemReports = new List<AnalyticsSystemReportModel>();
                    foreach (var report in reports)
                    {
                        // Each report gets its own DdvSystemReportReader together with its file
                        // path and start and end times.
                        AnalyticsSystemReportModel thisReport = new AnalyticsSystemReportModel(report.FilePath, new DdvSystemReportReader(), report.StartTime, report.EndTime);
                        systemReports.Add(thisReport);
                    }
                    _systemReports = systemReports;

                    // Raised from the worker thread after the assignment, so the view rereads the
                    // list, the index and the current report.
                    NotifyOfPropertyChange("SystemReports");
                    NotifyOfPropertyChange("SelectedReportIndex");
                    NotifyOfPropertyChange("SelectedReport");

                });
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to load the system reports.", ex);
            }
            _eventAggregator.PublishOnUIThread("StopWait");
        }

        public override bool ViewHasSystemReportTitle => true;

        public List<AnalyticsSystemReportModel> SystemReports
        {
            get
            {
                return _systemReports;
            }
            private set
            {
                SetProperty(ref _systemReports, value);
            }
        }

        /// <summary>
        /// Returns the report associated with the current index.
        /// </summary>
        [DependsOn(nameof(SelectedReportIndex))]
        public AnalyticsSystemReportModel SelectedReport
        {
            get
            {
                // An index at or past the end yields null; with two reports, an index of 2 gives
                // null instead of throwing.
                if (_systemReports.Count > SelectedReportIndex)
                {
                    return _systemReports[SelectedReportIndex];
                }

                return null;
            }
            
        }

        /* This is modified as a Static index so that the Storyboard and any other objects can
        *  each independently access the SelectedReportIndex without issue. This keeps all code
        *  behind handling the class, rather than using XAML DataTriggers to set properties in
        *  each class independently.
        */
        public static event System.EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
/// <summary>
/// WPF finds static property change events by the name StaticPropertyChanged with this signature;
/// the sender is null because there is no instance.
/// </summary>
private static void NotifyStaticPropertyChanged(string propertyName) { StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName)); }

public static int SelectedReportIndex
{
    get { return _selectedReportIndex; }
    set
    {
        _selectedReportIndex = value;
        // Now that we're setting report Index, notify both SelectedReportIndex
        // and SelectedReport so that any items that were bound to either
        // show up OK.
        NotifyStaticPropertyChanged(nameof(SelectedReportIndex));
        NotifyStaticPropertyChanged(nameof(SelectedReport));
    }
    }

        /// <summary>
        /// Renders elementTree into a PDF headed with the product, system name and service tag,
        /// then saves it to the remembered folder or Downloads.
        /// </summary>
        public void SaveAsPDF_Click(System.Windows.FrameworkElement elementTree)
        {
            string productName = Strings.Resources.AppName;
            PdfReport pdfReport = new PdfReport(false, productName, _sysInfo.SystemName, _sysInfo.ServiceTag);
            pdfReport.GenerateReport(elementTree);

            // Whitespace is stripped from the whole name, so a product name "My App" gives
            // "MyAppSystemAnalysisReport".
            string fileName = new string((productName + "SystemAnalysisReport").Where(c => !char.IsWhiteSpace(c)).ToArray()); //Remove whitespace in product name.
            string directory = ApplicationData.Current.LocalSettings.Values["SaveAsDirectory"] as string;
            if (string.IsNullOrWhiteSpace(directory))
            {
                // With no remembered folder, the shell Downloads location is used as the base.
                fileName = @"shell:Downloads\" + fileName;
            }
            else
            {
                fileName = Path.Combine(directory, fileName);
            }


            fileName = pdfReport.SaveDocument(fileName);

            // The remembered folder is taken from the path SaveDocument returns, and an empty
            // folder name leaves the previous setting untouched.
            directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                ApplicationData.Current.LocalSettings.Values["SaveAsDirectory"] = directory;
            }
          
        }
    }
}
