/*
 * Backs the app-performance settings page: it loads the performance app list from
 * AppPerformanceService and lets the user reorder the list by drag and drop. It also drives a
 * per-row action menu (pause, resume, profile on/off, delete, score). Refresh reloads the list on
 * a worker task, and only when no drag or edit is in progress. A static ManualResetEvent makes
 * that reload wait while a row is in edit mode. Edit mode is a static flag on ApplicationModel
 * plus a per-row flag, and switching it also resizes the status and edit columns. Some actions
 * pass data to the next view model through its static properties and then navigate to it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.DragAndDrop;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Views;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.ViewModels
{
    public class AppPerformancePluginSettingsViewModel : PluginViewModel<AppPerformancePlugin>
    {
        private ObservableCollection<ApplicationModel> _performanceApps;
        /// <summary>
        /// Log entries are tagged with the view's type rather than this view model's type.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerformancePluginSettingsView));
        private static readonly int ApplicationListStatusColumnDefaultSize = 127;
        private static readonly int ApplicationListEditColumnDefaultSize = 155;
        /// <summary>
        /// Width moved from the status column to the edit column when the selected app has a score:
        /// the edit column goes from 155 to 195 and the status column from 127 to 87.
        /// </summary>
        private static readonly int ApplicationListDynamicSizeForScoreAvailable = 40;
        /// <summary>
        /// The status text is kept this much narrower than its column, so the default column of 127
        /// gives text of 117.
        /// </summary>
        private static readonly int ApplicationListStatusTextSizeOffset = 10;
        private int _applicationListStatusColumnSize = ApplicationListStatusColumnDefaultSize;
        private int _applicationListEditColumnSize = ApplicationListEditColumnDefaultSize;
        /// <summary>
        /// Latch that makes RestoreToDefault run once per switch to disabled; it is cleared on any
        /// load while the plugin is enabled.
        /// </summary>
        private bool _firstDisabled;
        private ListViewDragDropManager<ApplicationModel> dragManager;
        private AppPerformancePluginSettingsView _view;
        private ApplicationModel _currentApplication;
        /// <summary>
        /// Gate shared by every instance and created signaled. TurnOnEditMode resets it and
        /// TurnOffEditMode sets it, so a refresh that reaches WaitOne blocks until edit mode ends.
        /// </summary>
        private static readonly ManualResetEvent _permitRefreshEvent = new ManualResetEvent(true);

        public AppPerformancePluginSettingsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info($"Created");
            // Skipped when no plugin instance is available.
            Plugin?.CorePluginService.InitValues();
        }

        public ObservableCollection<ApplicationModel> PerformanceApps
        {
            get => _performanceApps;
            set => SetProperty(ref _performanceApps, value);
        }

        public bool IsStickyBannerOn
        {
            // Reads as on only for the ON status, so ClosedByUser and Disabled both hide the
            // banner.
            get => StickyBannerHelper.GetStatus(StickyBannerId.AppPerformanceAppsSelectionNotDetected) == DisplayableElementStatus.ON;
        }

        public int ApplicationListStatusColumnSize
        {
            get => _applicationListStatusColumnSize;
            set
            {
                SetProperty(ref _applicationListStatusColumnSize, value);
                // The text size is computed from the column size, so its binding has to be told to
                // re-read as well.
                NotifyOfPropertyChange(() => ApplicationListStatusTextSize);
            }
        }

        public int ApplicationListEditColumnSize
        {
            get => _applicationListEditColumnSize;
            set => SetProperty(ref _applicationListEditColumnSize, value);
        }

        public int ApplicationListStatusTextSize
        {
            get => ApplicationListStatusColumnSize - ApplicationListStatusTextSizeOffset;
        }

        /// <summary>
        /// The check runs first, then the worker thread waits on the edit gate. The list is
        /// replaced before base.Refresh runs, so the base refresh sees the new data.
        /// </summary>
        public override void Refresh()
        {
            Task.Run(() =>
            {
                if (CanBeRefreshed())
                {
                    _Logger.Info("AppPerf Refresh");
                    _permitRefreshEvent.WaitOne();
                    InitPerfAppsList();
                    base.Refresh();
                }
            });
        }

        /// <summary>
        /// dragManager is assigned in OnViewReady, so this check depends on the view having been
        /// attached.
        /// </summary>
        private bool CanBeRefreshed()
            => !dragManager.IsDragInProgress && IsActive && !ApplicationModel.IsEditModeOn;

        private void InitPerfAppsList()
        {
            try
            {
                // A new collection is fetched from the service on every call, and each entry is
                // logged with the current enabled state.
                var perfApps = AppPerformanceService.GetPerformanceApps();
                foreach (var x in perfApps)
                {
                    _Logger.Info($"IsEnabled: {IsEnabled} : {x.Name} : {x.StatusText}");
                }

                // On the first load after the plugin becomes disabled, settings are restored to
                // their defaults. If that restore needs a reboot, the reboot view is shown. Later
                // loads while still disabled skip this step because of the latch.
                if (IsEnabled == false)
                {
                    if (_firstDisabled == false)
                    {
                        _firstDisabled = true;
                        if (AppPerformanceService.RestoreToDefault() == ChangeResult.RebootRequired)
                        {
                            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerformanceRebootRequiredViewModel));
                        }
                    }
                }
                else
                {
                    _firstDisabled = false;
                }

                // Assigned through the property so SetProperty raises the change. The banner is
                // updated afterwards because it depends on the new count.
                PerformanceApps = perfApps;
                UpdateAppSelectionStickyBannerState();

            }
            catch (Exception)
            {
                // On any failure, PerformanceApps and the banner keep their previous values and a
                // generic error message key is published on the UI thread.
                _eventAggregator.PublishOnUIThread("GenericErrorMsg");
            }
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            if (view != null)
            {
                // The cast throws if the attached view is of another type.
                _view = (AppPerformancePluginSettingsView) view;
                dragManager = new ListViewDragDropManager<ApplicationModel>(_view.PerfApps);

                dragManager.ListView = _view.PerfApps;
                dragManager.ShowDragAdorner = true;
                dragManager.DragAdornerOpacity = 0.7;
                dragManager.ProcessDrop += DragManagerProcessDrop;

                // These list events are wired in addition to the manager's own ProcessDrop
                // handling.
                _view.PerfApps.DragEnter += OnListViewDragEnter;
                _view.PerfApps.Drop += OnListViewDrop;

                // Once the list view is ready, the reorder suggestion is switched off.
                SuggestionHelper.SetStatus(SuggestionId.AppPerformanceDragReorderDiscovery, DisplayableElementStatus.Disabled);
            }
        }

        private void OnListViewDrop(object sender, DragEventArgs e)
        {
            if (e.Effects == DragDropEffects.None) return;

            var resultData = e.Data.GetData(typeof(Task));
            if (sender == _view.PerfApps)
            {
                if (dragManager.IsDragInProgress == false)
                {
                    return;
                }
            }
        }

        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            // Marks every drag entering the list as a move, so the drop is accepted.
            e.Effects = DragDropEffects.Move;
        }

        private void DragManagerProcessDrop(object sender, ProcessDropEventArgs<ApplicationModel> e)
        {
            // Treats the drop as an exchange between the lower and higher of the two indexes,
            // whichever way the drag went.
            var max = Math.Max(e.OldIndex, e.NewIndex);
            var min = Math.Min(e.OldIndex, e.NewIndex);

            if (e.ItemsSource[max].IsEmptySlot)
            {
                return;
            }

            // With a negative lower index, the dragged item is inserted at the higher index and no
            // priorities change.
            if (min < 0)
            {
                e.ItemsSource.Insert(max, e.DataItem);
            }
            else
            {
                if (e.ItemsSource[min] == null || e.ItemsSource[max] == null)
                {
                    return;
                }
                // Priorities are 1-based and the two apps swap them. Dragging row 0 to row 2 gives
                // min 0 and max 2, so the app at 0 gets priority 3, the app at 2 gets priority 1,
                // and row 1 keeps its place. The second call runs only if the first succeeds.
                var firstPrioritySet = AppPerformanceService.SetPriorityByName(PerformanceApps[min].Name, max + 1);
                if (firstPrioritySet && AppPerformanceService.SetPriorityByName(PerformanceApps[max].Name, min + 1))
                {
                    // The field is written directly, which raises no event, so the change
                    // notification is raised by hand.
                    _performanceApps = AppPerformanceService.GetPerformanceApps();
                    NotifyOfPropertyChange(() => PerformanceApps);
                }
            }

            e.Effects = DragDropEffects.Move;
        }

        public void DragImagePreviewBtnDown(object sender, EventArgs e)
        {
            // Dragging is blocked while any row's action menu is open.
            if (ApplicationModel.IsEditModeOn)
            {
                return;
            }

            _Logger.Info($"Drag and drop started");
            dragManager.InitiateDrag(sender, e);
        }

        protected override void OnDeactivate(bool close)
        {
            // Leaving the page closes any open menu and reopens the refresh gate.
            TurnOffEditMode();

            base.OnDeactivate(close);
        }

        /// <summary>
        /// When called on the UI thread, the list load is moved to a worker and awaited so the UI
        /// stays responsive. On other threads it runs inline. In both cases
        /// base.EnableDisablePluginView and the opacity notification run after the list is loaded.
        /// </summary>
        public override async void EnableDisablePluginView()
        {
            TurnOffEditMode();

            if (Application.Current.Dispatcher.CheckAccess())
            {
                await Task.Run(() => InitPerfAppsList());
            }
            else
            {
                InitPerfAppsList();
            }

            base.EnableDisablePluginView();

            NotifyOfPropertyChange(() => ListHeaderOpacity);
        }

        /// <summary>
        /// Dims the list header to 0.4 while the plugin is disabled.
        /// </summary>
        public double ListHeaderOpacity => IsEnabled ? 1.0 : 0.4;

        public void AddApplication_Click(object sender, RoutedEventArgs e)
        {
            _Logger.Info($"Adding new App - opening MFU select view");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerformanceSelectViewModel));
        }

        public void EditApplication_Click(object sender, EventArgs e)
        {
            _Logger.Info($"Edit menu opened");

            // Closes the previously open row first. That sets the gate, and TurnOnEditMode then
            // resets it for the new row.
            if (_currentApplication != null)
            {
                TurnOffEditMode();
            }

            // The row's model comes from the button's DataContext; any other sender leaves edit
            // mode off.
            if (sender is Button button && button.DataContext is ApplicationModel selectedAppModel)
            {
                TurnOnEditMode(selectedAppModel);
                // Raising the change on the whole collection makes the row bindings re-read their
                // edit flags.
                NotifyOfPropertyChange(()=> PerformanceApps);
            }
        }

        public void CloseActionMenu_Click(object sender, EventArgs e)
        {
            _Logger.Info($"Close Actions menu");

            TurnOffEditMode();
            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void PausePerformance_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }

            _Logger.Info($"Pause learning clicked: {appModel.Name}");

            // The row turns Paused only when the service reports success. A reboot may then be
            // required if a restore is needed.
            var succeed = AppPerformanceService.PauseLearning(appModel.Name);
            if (succeed)
            {
                appModel.Status = ApplicationStatus.Paused;

                if (AppPerformanceService.RestoreIfNeeded() == ChangeResult.RebootRequired)
                {
                    IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerformanceRebootRequiredViewModel));
                }
            }
            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void ResumePerformance_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }

            _Logger.Info($"Resume learning clicked {appModel.Name}");

            var succeed = AppPerformanceService.ResumeLearning(appModel.Name);
            if (succeed)
            {
                // The status changes only on success, but the list is re-notified either way.
                appModel.Status = ApplicationStatus.Learning;
            }
            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void EnableProfile_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }

            _Logger.Info($"Enable Profile clicked {appModel.Name}");

            var succeed = AppPerformanceService.EnableProfile(appModel.Name);
            if (succeed)
            {
                appModel.IsProfileEnabled = true;
            }

            // Column widths follow whether the clicked app has a score, so a scored app gets an
            // edit column of 195 and a status column of 87.
            ApplicationListEditColumnSize = ApplicationListEditColumnDefaultSize + (appModel.IsScoreAvailable ? ApplicationListDynamicSizeForScoreAvailable : 0);
            ApplicationListStatusColumnSize = ApplicationListStatusColumnDefaultSize - (appModel.IsScoreAvailable ? ApplicationListDynamicSizeForScoreAvailable : 0);

            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void DisableProfile_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }

            _Logger.Info($"Disable Profile clicked {appModel.Name}");

            var succeed = AppPerformanceService.DisableProfile(appModel.Name);
            if (succeed)
            {
                appModel.IsProfileEnabled = false;

                if (AppPerformanceService.RestoreIfNeeded() == ChangeResult.RebootRequired)
                {
                    IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerformanceRebootRequiredViewModel));
                }
            }

            // The widths return to their defaults whether or not the service call succeeded.
            ApplicationListEditColumnSize = ApplicationListEditColumnDefaultSize;
            ApplicationListStatusColumnSize = ApplicationListStatusColumnDefaultSize;

            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void DeletePerformance_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }
            // Edit mode is turned off after the navigation request, which also reopens the refresh
            // gate.
            _Logger.Info($"Delete perf clicked {appModel.Name}");

            // Prepare data
            AppPerfDeleteConfirmationViewModel.DeleteCandidateAppName = appModel.Name;

            // Go to next view
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerfDeleteConfirmationViewModel));
            TurnOffEditMode();
            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void DisplayScore_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button && button.DataContext is ApplicationModel appModel))
            {
                return;
            }
            // The score view reads these static values, so they are set before navigating.
            _Logger.Info($"Display Score clicked {appModel.Name}");

            // Prepare data
            AppPerfScoreViewModel.ScoreAppName = appModel.Name;
            AppPerfScoreViewModel.CPUScore     = appModel.CpuPercentScore;
            AppPerfScoreViewModel.MemoryScore  = appModel.StoragePercentScore;

            // Go to next view
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerfScoreViewModel));
            TurnOffEditMode();
            NotifyOfPropertyChange(() => PerformanceApps);
        }

        public void CloseStickyBanner()
        {
            // Runs the status write on a worker task; the banner property is re-notified once the
            // write finishes.
            Task.Run(() =>
            {
                var resultSetStatus = StickyBannerHelper.SetStatus(StickyBannerId.AppPerformanceAppsSelectionNotDetected,
                    DisplayableElementStatus.ClosedByUser);
                _Logger.Info($"{nameof(CloseStickyBanner)}: SetStatus result = {resultSetStatus}");
                NotifyOfPropertyChange(() => IsStickyBannerOn);
            });
        }

        private void TurnOnEditMode(ApplicationModel selectedAppModel)
        {
            // The gate is reset before the shared flag is set, so a refresh already past
            // CanBeRefreshed blocks at WaitOne instead of reloading under the open menu.
            _permitRefreshEvent.Reset();
            ApplicationModel.IsEditModeOn = true;
            foreach (var app in PerformanceApps)
            {
                // Rows are matched by name, so every row other than the selected app is cleared.
                if (selectedAppModel == null || selectedAppModel.Name != app.Name)
                {
                    app.IsInEditMode = false;
                }
            }
            selectedAppModel.IsInEditMode = true;
            _currentApplication = selectedAppModel;
            _Logger.Info($"Edit mode ON");
            ApplicationListEditColumnSize = ApplicationListEditColumnDefaultSize + (selectedAppModel.IsScoreAvailable ? ApplicationListDynamicSizeForScoreAvailable : 0);
            ApplicationListStatusColumnSize = ApplicationListStatusColumnDefaultSize - (selectedAppModel.IsScoreAvailable ? ApplicationListDynamicSizeForScoreAvailable : 0);
        }

        private void TurnOffEditMode()
        {
            ApplicationModel.IsEditModeOn = false;
            // The gate is reopened and the current row cleared only when a list is loaded, while
            // the flags and column widths are reset in every case.
            if (PerformanceApps != null)
            {
                foreach (var app in PerformanceApps)
                {
                    app.IsInEditMode = false;
                }

                _currentApplication = null;
                _permitRefreshEvent.Set();
            }
            _Logger.Info($"Edit mode OFF");
            ApplicationListEditColumnSize = ApplicationListEditColumnDefaultSize;
            ApplicationListStatusColumnSize = ApplicationListStatusColumnDefaultSize;
        }

        private void DisableAllItems()
        {
            _Logger.Info($"Disable all items");
            // Edit mode is closed before the rows are disabled, so no menu stays open on a
            // disabled row.
            TurnOffEditMode();
            foreach (var app in PerformanceApps)
            {
                app.IsEnabled = false;
            }

            NotifyOfPropertyChange(() => ListHeaderOpacity);
        }

        private void EnableAllItems()
        {
            _Logger.Info($"Enable all items");
            foreach (var app in PerformanceApps)
            {
                app.IsEnabled = true;
            }

            NotifyOfPropertyChange(() => ListHeaderOpacity);
        }

        private void UpdateAppSelectionStickyBannerState()
        {
            if (PerformanceApps != null)
            {
                // The banner is shown when the list has 0 or 1 apps and the plugin is enabled.
                // With 1 app and the plugin enabled it is ON; with 3 apps it is Disabled.
                var shouldBeDisplayed = PerformanceApps.Count <= 1;
                if (StickyBannerHelper.SetStatus(StickyBannerId.AppPerformanceAppsSelectionNotDetected,
                    shouldBeDisplayed && IsEnabled ? DisplayableElementStatus.ON : DisplayableElementStatus.Disabled))
                {
                    // Bindings are notified only when SetStatus reports success.
                    NotifyOfPropertyChange(() => IsStickyBannerOn);
                }
            }
        }
    }
}
