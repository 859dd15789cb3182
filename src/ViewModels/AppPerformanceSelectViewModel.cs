/*
 * Lets the user pick up to five applications to learn and optimize. Apps already known to
 * AppPerformanceService are listed first, followed by most-commonly-used programs. After the view
 * loads, a one-shot idle dispatcher timer hands StartLoadingApps to a worker task, which rebuilds
 * SelectApps and raises change notices. The browse, check and uncheck handlers keep the list in
 * three blocks: existing apps (selected and locked), newly selected apps numbered by priority,
 * then unselected candidates. _performanceAppCount marks where the second block starts.
 * LearnAndOptimizeClicked submits the new block to the service, shows an info prompt on its first
 * two uses (counted in local settings), and navigates back after that.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.Helpers;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.MessageTypes;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Windows.Storage;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;


namespace RalveZa.UI.ViewModels
{
    public class AppPerformanceSelectViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerformanceSelectViewModel));

        /// <summary>
        /// Apps already known to the service, including empty slots; InitSelectApps replaces the
        /// whole collection.
        /// </summary>
        private ObservableCollection<ApplicationModel> _performanceApps = new ObservableCollection<ApplicationModel>();
        public ObservableCollection<ApplicationModel> PerformanceApps
        {
            get => _performanceApps;
            set { this.SetProperty(ref _performanceApps, value, "PerformanceApps"); }
        }
        /// <summary>
        /// Number of non-empty existing apps at the head of SelectApps; every index from here on is
        /// a user choice or a candidate. It stays 0 until loading finishes.
        /// </summary>
        private int _performanceAppCount { get; set; }

        /// <summary>
        /// Cap on candidates taken from the most-commonly-used list, added on top of the existing
        /// apps.
        /// </summary>
        private static readonly int _MaxMcuCount = 10;

        /// <summary>
        /// Cap on selected rows across the whole list, existing apps included, so with three
        /// existing apps only two more can be chosen.
        /// </summary>
        private const int _MaxAppCount = 5;

        private ObservableCollection<SelectAppModel> _selectApps = new ObservableCollection<SelectAppModel>();
        public ObservableCollection<SelectAppModel> SelectApps
        {
            get => _selectApps;
            set { this.SetProperty(ref _selectApps, value, "SelectApps"); }
        }

        /// <summary>
        /// Counts every selected row, including the existing apps at the head of the list.
        /// </summary>
        private int SelectAppCount
        {
            get
            {
                return SelectApps.Where(n => n.IsSelected == true).Count();
            }
        }

        public string SubTitle
        {
            get
            {
                // Fills the two tokens with the selected count and then the cap of five, in that
                // order.
                return TokenHelper.ReplaceToken(TokenHelper.ReplaceToken(Strings.Resources.SelectApp_SubTitle, "{%value%}", SelectAppCount.ToString()), "{%value%}", _MaxAppCount.ToString());
            }
        }
        public bool IsReadyToLearn
        {
            get
            {
                // True once at least one row beyond the existing apps is selected; for example, 2
                // existing apps and 3 selected rows in total gives true.
                return (SelectAppCount > _performanceAppCount);
            }
        }

        #region dispatch timer for startup
        /// <summary>
        /// Kept so the static tick handler can reach this instance through the timer's Tag.
        /// </summary>
        private DispatcherTimer _dispatchTimer = null;
        #endregion

        public AppPerformanceSelectViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("AppPerfSelectVM created");
        }

        /// <summary>
        /// Runs on the worker task started by the timer tick. It assigns the backing fields
        /// directly, so the caller must raise the SelectApps change notice afterwards, as
        /// StartLoadingApps does.
        /// </summary>
        private void InitSelectApps()
        {
            _performanceApps = AppPerformanceService.GetPerformanceApps();
            _selectApps = new ObservableCollection<SelectAppModel>();
            foreach (var item in _performanceApps)
            {
                // Empty slots get no row; each existing app becomes a selected, disabled row, so
                // it cannot be unchecked.
                if (!item.IsEmptySlot)
                {
                    _selectApps.Add(new SelectAppModel()
                    {
                        Name = item.Name,
                        ProcessName = item.ProcessName,
                        ProcessPath = item.ProcessPath,
                        Priority = item.Priority,
                        IsSelectedApp = false,
                        IsSelected = true,
                        IsImportFile = false,
                        IsEnabled = false,
                        Status = item.Status
                    });
                }
            }
            _performanceAppCount = _selectApps.Count;
            // Asks for as many extra entries as there are existing apps, so that up to ten
            // candidates can still be added if each existing app appears in the list and is
            // skipped.
            List<MostCommonlyUsedApp> mcuList = McuHelper.GetMostCommonlyUsedAppList(_MaxMcuCount + _performanceAppCount);
            int mcuCount = 0;
            foreach (MostCommonlyUsedApp mcuItem in mcuList)
            {
                // mcuCount counts skipped duplicates; once it equals the number of existing apps,
                // later entries are added with no duplicate lookup. For example, with 2 existing
                // apps, after two matches no further lookups run.
                if (_performanceAppCount != mcuCount)
                {
                    // A match is by name after ReplaceInvalidCharacters, or by full path compared
                    // via ToUpper so that case is ignored.
                    var duplicateApp = _performanceApps.FirstOrDefault(p => p.Name == AppPerformanceService.ReplaceInvalidCharacters(mcuItem.Name) ||
                                        p.ProcessPath?.ToUpper() == mcuItem.FullPath?.ToUpper());
                    if (duplicateApp != null) //this app is already in Performance Apps view, skip it
                    {
                        mcuCount++;
                        continue;
                    }
                }
                // Candidates start unselected, enabled and at priority 0; ProcessName also holds
                // the full path.
                _selectApps.Add(new SelectAppModel()
                {
                    Name = mcuItem.Name,
                    ProcessName = mcuItem.FullPath,
                    ProcessPath = mcuItem.FullPath,
                    Priority = 0,
                    IsSelectedApp = true,
                    IsSelected = false,
                    IsImportFile = false,
                    IsEnabled = true,
                    Status = ApplicationStatus.None
                });
                // Stops once ten candidates follow the existing apps.
                if (_selectApps.Count - _performanceAppCount >= _MaxMcuCount)
                {
                    break;
                }
            }
            // Disables the unselected candidates if the existing apps alone already reach the cap
            // of five.
            UpdateEnabledFlag();
        }

        /// <summary>
        /// Appends thirteen fixed, unselected sample rows that have no ProcessPath.
        /// </summary>
        protected void AddTestData()
        {
            _selectApps.Add(new SelectAppModel { Name = "Notepad", ProcessName = "notepad.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Word", ProcessName = "word.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Excel", ProcessName = "excel.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Powerpoint", ProcessName = "ppoint.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Publisher", ProcessName = "publisher.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Access", ProcessName = "access.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Visual Studio", ProcessName = "vstudio.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Outlook", ProcessName = "outlook.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Adobe Reader", ProcessName = "reader.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "7-Zip", ProcessName = "7z.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Git", ProcessName = "git.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Filezilla", ProcessName = "filezilla.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
            _selectApps.Add(new SelectAppModel { Name = "Microsoft Access", ProcessName = "msaccess.exe", Priority = 0, IsSelectedApp = true, IsSelected = false, IsImportFile = false });
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _Logger.Info("AppPerfSelectVM OnActivate");
            // Sent as a plain string message; the subscription that lets this screen receive
            // messages is made in base.OnActivate.
            _eventAggregator.PublishOnUIThread("DisableCaptionBar");
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // This constructor starts the timer at once; with a zero interval and ApplicationIdle
            // priority, the tick fires when the dispatcher goes idle after the view has loaded.
            _dispatchTimer = new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
            _dispatchTimer.Tag = this;

        }
        // Start from here for the view's show up logic;
        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dispTimer = (DispatcherTimer)sender;
            // Stopping first makes the tick run only once; the loading then runs off the UI
            // thread, so the wait indicator can show meanwhile.
            dispTimer.Stop();
            Task.Run(() => { ((AppPerformanceSelectViewModel)dispTimer.Tag).StartLoadingApps(); });
        }

        /// <summary>
        /// After get the apps status in performance view, here to load the reset app candidates for user to choose.
        /// </summary>
        public void StartLoadingApps()
        {
            _Logger.Info("Start loading Apps");
            try
            {
                // StopWait is published on both the success path and the failure path, so the wait
                // indicator is dismissed either way.
                _eventAggregator.PublishOnUIThread("StartWaitMfu");

                InitSelectApps();
                // Needed because InitSelectApps replaced the collection without going through the
                // setter.
                NotifyOfPropertyChange(() => SelectApps);

                NotifyOfPropertyChange(() => SubTitle);

                _eventAggregator.PublishOnUIThread("StopWait");
            }
            catch (Exception)
            {
                // The exception itself is dropped; the user sees the generic error message
                // instead.
                _eventAggregator.PublishOnUIThread("StopWait");
                _eventAggregator.PublishOnUIThread("GenericErrorMsg");
            }
        }

        public void BrowseClicked(object sender, EventArgs e)
        {
            // Browsing is ignored once five rows, existing apps included, are selected.
            if (SelectAppCount >= _MaxAppCount)
            {
                return;
            }
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Executables|*.exe";
            fileDialog.FilterIndex = 0;
            fileDialog.Multiselect = false;
            bool? result = fileDialog.ShowDialog();
            // Only an explicit cancel returns here.
            if (result == false)
            {
                //cancel, go back
                return;
            }
            string filePath = fileDialog.FileName;
            AddAppToList(filePath);
        }

        private void AddAppToList(string filePath)
        {
            // The file's description becomes the display name; when it is empty, the file name
            // without extension is used.
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(filePath);
            string strName;
            if (string.IsNullOrEmpty(fileInfo.FileDescription))
            {
                strName = Path.GetFileNameWithoutExtension(filePath);
            }
            else
            {
                strName = fileInfo.FileDescription;
            }

            //check whether this app is already in list
            if (_selectApps.FirstOrDefault(app => string.Compare(app.Name, strName, true) == 0) != null)
            {
                // A case-insensitive name match with any row, existing or candidate, drops the
                // file.
                return;
            }
            // A case-insensitive match on file name alone also drops it, so the same program in
            // another folder still counts as a match, but only against rows whose status is None
            // or Paused.
            if (_selectApps.FirstOrDefault(app => string.Compare(Path.GetFileName(app.ProcessPath), Path.GetFileName(filePath), true) == 0
                && (app.Status == ApplicationStatus.None || app.Status == ApplicationStatus.Paused)) != null)
            {
                return;
            }
            // Inserts at the head of the new-selection block, directly after the existing apps.
            // For example, with 2 existing apps and an earlier choice at index 2 (priority 3), the
            // file goes to index 2 with priority 3, and UpdatePriorities moves the earlier choice
            // to priority 4.
            _selectApps.Insert(_performanceAppCount, new SelectAppModel()
            {
                Name = strName,
                ProcessName = filePath,
                ProcessPath = filePath,
                Priority = _performanceAppCount + 1,
                IsSelectedApp = true,
                IsSelected = true,
                IsImportFile = false,
                Status = ApplicationStatus.None
            });
            UpdatePriorities(_performanceAppCount + 1);
            UpdateEnabledFlag();
            NotifyOfPropertyChange(() => SelectApps);
            NotifyOfPropertyChange(() => IsReadyToLearn);
            NotifyOfPropertyChange(() => SubTitle);
            // Scrolls the view to the first row of the new-selection block.
            _eventAggregator.PublishOnUIThread(new ScrollToItemMessage(_performanceAppCount));
        }
        /// <summary>
        /// Sets each priority to its index + 1, starting at fromIndex and stopping at the first
        /// unselected row; this relies on selected rows preceding unselected ones.
        /// </summary>
        private void UpdatePriorities(int fromIndex)
        {
            for (int i = fromIndex; i < _selectApps.Count; i++)
            {
                if (_selectApps[i].IsSelected == false)
                {
                    break;
                }
                _selectApps[i].Priority = i + 1;
            }
        }

        public void LearnAndOptimizeClicked(object sender, EventArgs e)
        {
            //start measure
            if (SelectAppCount > _performanceAppCount)
            {
                //first, check & submit to core plugin all new added apps
                for (int item = _performanceAppCount; item < SelectApps.Count; item++)
                {
                    // The new-selection block ends at the first unselected row.
                    if (SelectApps[item].IsSelected == false)
                    {
                        break;
                    }
                    // Rows flagged as imported are not submitted.
                    if (SelectApps[item].IsImportFile == false)
                    {
                        SubmitNewAppToCorePlugin(SelectApps[item]);
                    }
                }
            }

            // With the persisted count, the first two clicks show an info message and stay on this
            // view; the third and later clicks navigate back.
            if (LearnOptimizeUseCount < 2)
            { //only the first two times: because we can not measure start & stop in core plugin for blow time,
              //it will cause result not match to the time that Learn dialog shown.
              //so show a dialog
                LearnOptimizeUseCount++;
                _eventAggregator.PublishOnUIThread("AppPerfLearnOptimizeInfo");
                return;
            }

            //go back to previous view
            IoC.Get<IActiveItemNavigationService>()?.GoBack();
        }
        /// <summary>
        /// When 'Learn&Optimize' clicked, for those Selected but not imported app, submit them to core plugin.
        /// </summary>
        /// <param name="model"></param>
        private void SubmitNewAppToCorePlugin(SelectAppModel model)
        {
            // Passes the display name, the path held in ProcessName, and the priority given by the
            // row's place in the list.
            AppPerformanceService.AddNewApplication(model.Name, model.ProcessName, model.Priority);
        }

        public void AppChecked(object sender, EventArgs e)
        {
            // The model is taken from the checkbox's data context; any other sender or context is
            // ignored.
            SelectAppModel saModel = (sender as CheckBox)?.DataContext as SelectAppModel;
            if (saModel != null)
            {
                //this is the selected app, need to move it to below Performance apps and up Unselected apps.
                _selectApps.Remove(saModel);
                //set priority
                saModel.Priority = _performanceAppCount + 1;
                // Moves the row to the head of the new-selection block, the same place
                // AddAppToList uses, then renumbers the rows after it.
                _selectApps.Insert(_performanceAppCount, saModel);
                UpdatePriorities(_performanceAppCount + 1);
                UpdateEnabledFlag();
                NotifyOfPropertyChange(() => SelectApps);
                NotifyOfPropertyChange(() => IsReadyToLearn);
                NotifyOfPropertyChange(() => SubTitle);
                _eventAggregator.PublishOnUIThread(new ScrollToItemMessage(_performanceAppCount));
            }
        }
        public void AppUnchecked(object sender, EventArgs e)
        {
            SelectAppModel saModel = (sender as CheckBox)?.DataContext as SelectAppModel;
            if (saModel != null)
            {
                //this is the unselected app, need to move it to top Unselected apps.
                _selectApps.Remove(saModel);
                //set priority
                saModel.Priority = 0;
                // SelectAppCount is read after the removal, so the row lands just after the
                // remaining selected rows. For example, with 2 existing apps and choices at
                // indexes 2 to 4, unchecking index 3 puts it at index 4, and the renumbering gives
                // indexes 2 and 3 priorities 3 and 4.
                _selectApps.Insert(SelectAppCount, saModel);
                UpdatePriorities(_performanceAppCount);
                UpdateEnabledFlag();
                NotifyOfPropertyChange(() => SelectApps);
                NotifyOfPropertyChange(() => IsReadyToLearn);
                NotifyOfPropertyChange(() => SubTitle);
                _eventAggregator.PublishOnUIThread(new ScrollToItemMessage(_performanceAppCount));
            }
        }

        private void UpdateEnabledFlag()
        {
            // Selected rows stay enabled so they can be unchecked; unselected rows are enabled
            // only while fewer than five rows are selected. Rows before _performanceAppCount keep
            // their existing flag.
            bool enabledFlag = (SelectAppCount < _MaxAppCount);
            for (int item = _performanceAppCount; item < SelectApps.Count; item++)
            {
                if (SelectApps[item].IsSelected)
                {
                    //always Enabled
                    SelectApps[item].IsEnabled = true;
                }
                else
                {
                    SelectApps[item].IsEnabled = enabledFlag;
                }
            }
            return;
        }
        #region system use persistent data handling
        private int LearnOptimizeUseCount
        {
            get
            {
                try
                {
                    // Stored as a string in the app's local settings; a missing value, a parse
                    // failure or any settings error reads as 0.
                    string useCountStr = ApplicationData.Current.LocalSettings.Values["LearnOptimizeUseCount"] as string;
                    if (string.IsNullOrEmpty(useCountStr))
                    {
                        return 0;
                    }
                    return int.Parse(useCountStr);
                }
                catch (Exception)
                {
                }
                return 0;
            }
            set
            {
                try
                {
                    // A failed write is dropped, so the count can stay at 0 and the info message
                    // can keep appearing.
                    ApplicationData.Current.LocalSettings.Values["LearnOptimizeUseCount"] = value.ToString();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
