/*
 * Binds the proximity-sensor settings page to a plugin: plugin values are copied into backing
 * fields, getters return those fields, and setters update the field and then push the value to the
 * plugin. Plugin writes from most setters are chained on _lastChange, so they run one after
 * another in the order they were set. Each write is wrapped in StartWaitGeneric and StopWait
 * messages and followed by change notifications for dependent properties. The CVF and non-CVF
 * sticky banner statuses are recomputed from IsEnabled, the platform, camera detection and a
 * user-touched flag kept in App.LocalSettings. The lock timer is shown as an index 0, 1 or 2,
 * which maps to the plugin values 30, 60 or 120.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Views;
using System;
using System.Windows.Controls;

namespace RalveZa.UI.ViewModels
{
    public class ProximitySensorPluginSettingsViewModel : PluginViewModel<ProximitySensorPlugin>
    {

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProximitySensorPluginSettingsViewModel));
        private ProximitySensorPluginSettingsView _view;

        private bool _walkAwayLock;
        private bool _wakeOnApproach;
        private bool _enableSensorWithExtMonitor;
        private bool _enableSensorWithCameraBasedDetection;
        /// <summary>
        /// The view index, not the plugin value; 1 corresponds to a plugin value of 60.
        /// </summary>
        private int _lockTimer = 1;
        /// <summary>
        /// Tail of the write queue. Each setter replaces it with a ContinueWith on the previous
        /// task, so plugin writes never overlap. A default continuation also runs after a faulted
        /// predecessor, so one failed write does not stop later ones. The queue starts completed so
        /// the first write runs at once.
        /// </summary>
        private System.Threading.Tasks.Task _lastChange = System.Threading.Tasks.Task.CompletedTask;

        /// <summary>
        /// With no plugin, an error message is published and nothing is loaded. Otherwise the
        /// plugin values are initialized and copied in on a background task, so the constructor
        /// returns without waiting.
        /// </summary>
        public ProximitySensorPluginSettingsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");
            if (Plugin == null)
            {
                _Logger.Error("Plugin is null");
                _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                return;
            }
            System.Threading.Tasks.Task.Run(() =>
            {
                _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                Plugin?.CorePluginService.InitValues();
                // Passing true makes the refresh raise notifications for every bound property once
                // the fields are filled.
                RefreshProximitySettings(true);
                _eventAggregator.PublishOnUIThread("StopWait");

            });
        }


        /// <summary>
        /// Sets both banner statuses as soon as the view exists. It then acts on one-shot request
        /// flags held on App, clearing each flag so the action happens only once per request.
        /// </summary>
        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);
            if (view != null)
            {
                _view = (ProximitySensorPluginSettingsView)view;
                SetCvfStickyBannerOn();
                SetNonCvfStickyBannerOn();

                App app = System.Windows.Application.Current as App;
                // Either toast flag leaves edit mode and brings the window forward. Only the
                // external-monitor toast also scrolls the outer viewer down past its scrollable
                // height.
                if (app.ProximityExternalMonitorToastInvoke || app.ProximityWalkAwayLockEnablementAwarenessToastInvoke)
                {
                    if (app.ProximityExternalMonitorToastInvoke)
                    {
                        _view.OuterScrollViewer.ScrollToVerticalOffset(_view.OuterScrollViewer.ScrollableHeight + 20);
                    }
                    app.ProximityExternalMonitorToastInvoke = false;
                    app.ProximityWalkAwayLockEnablementAwarenessToastInvoke = false;
                    ApplicationModel.IsEditModeOn = false;
                    _eventAggregator.PublishOnUIThread("BringToForeground");
                }

                if (app.ScrollDownToSpecialUseCases)
                {
                    _view.OuterScrollViewer.ScrollToBottom();
                    app.ScrollDownToSpecialUseCases = false;
                }
            }
        }

        #region accessors

        /// <summary>
        /// Copies the plugin state straight into the backing fields, bypassing the setters so
        /// nothing is written back to the plugin. If any read throws, an error message is published
        /// and the view state and notifications are skipped. The IsEnabled setter passes false
        /// because it raises its own, larger set of notifications afterward.
        /// </summary>
        private void RefreshProximitySettings(bool bUpdateGUI)
        {
            _Logger.Info("Refreshing Proximity Settings");
            try
            {
                _isEnabled = Plugin.IsEnabled;
                _walkAwayLock = Plugin.WalkAwayLock;
                _wakeOnApproach = Plugin.WakeOnApproach;
                // The plugin value is turned into a view index; for example, 120 becomes 2, and an
                // unlisted value such as 45 becomes 1.
                _lockTimer = ConvertPluginToViewValues(Plugin.LockTimer);
                _enableSensorWithExtMonitor = Plugin.EnableWithExternalMonitor;
                _enableSensorWithCameraBasedDetection = Plugin.EnableWithCameraBasedDetection;
            }
            catch (Exception ex)
            {
                _Logger.Error("Refreshing Proximity Settings failed");
                _Logger.Debug(string.Format("{0}", ex));
                _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                return;
            }
            EnableDisablePluginView();
            if (bUpdateGUI)
            {
                base.NotifyOfPropertyChange(() => IsEnabled);
                base.NotifyOfPropertyChange(() => WalkAwayLock);
                base.NotifyOfPropertyChange(() => LockTimer);
                base.NotifyOfPropertyChange(() => WakeOnApproach);

                base.NotifyOfPropertyChange(() => ExtMonitorCheckboxEnabled);
                base.NotifyOfPropertyChange(() => EnableSensorWithExtMonitor);
                base.NotifyOfPropertyChange(() => EnableSensorWithCameraCheckboxEnabled);
                base.NotifyOfPropertyChange(() => EnableSensorWithCamera);
                base.NotifyOfPropertyChange(() => OnSnooze);
            }
        }

        /// <summary>
        /// Publishes the generic error when the plugin reports a failure after a write. Otherwise
        /// it does nothing.
        /// </summary>
        private void HandleProximityFailure()
        {
            if (Plugin.ProximityPluginFailed)
            {
                _Logger.Error("Proximity: Plugin failed");
                _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                return;
            }
        }

        public override bool IsEnabled
        {
            // Reads the plugin lazily, only while the cached value is null. A missing plugin
            // counts as disabled. If the read throws, false is returned and the cache stays null,
            // so the next read tries again.
            get
            {
                if (_isEnabled == null)
                {
                    try
                    {
                        _isEnabled = Plugin?.IsEnabled ?? false;
                    }
                    catch (Exception)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return false;
                    }
                    EnableDisablePluginView();
                }
                return _isEnabled ?? false;
            }
            set
            {
                // The field changes at once, so bindings read the new state before the queued
                // plugin write finishes.
                _isEnabled = value;
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    Plugin.IsEnabled = value;
                    // Both banner statuses depend on IsEnabled, so they are recomputed only after
                    // the plugin has taken the new value.
                    SetCvfStickyBannerOn();
                    SetNonCvfStickyBannerOn();
                    _eventAggregator.PublishOnUIThread("StopWait");
                    HandleProximityFailure();
                    // Disabling resets the cached dependent settings to their defaults without
                    // writing them to the plugin. Enabling re-reads them from the plugin without
                    // notifications, because the notifications below cover every dependent
                    // property.
                    if (value == false)
                    {
                        _walkAwayLock = false;
                        _wakeOnApproach = false;
                        _lockTimer = 1;
                        _enableSensorWithExtMonitor = false;
                    }
                    else
                    {
                        RefreshProximitySettings(false);
                    }
                    EnableDisablePluginView();
                    base.NotifyOfPropertyChange(() => IsEnabled);
                    base.NotifyOfPropertyChange(() => WalkAwayLock);
                    base.NotifyOfPropertyChange(() => LockTimer);
                    base.NotifyOfPropertyChange(() => WakeOnApproach);

                    base.NotifyOfPropertyChange(() => ExtMonitorCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithExtMonitor);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCameraCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCamera);
                    base.NotifyOfPropertyChange(() => OnSnooze);
                    base.NotifyOfPropertyChange(() => IsCVFStickyBannerOn);
                    base.NotifyOfPropertyChange(() => IsNonCVFStickyBannerOn);
                    base.NotifyOfPropertyChange(() => EnabledOpacity);
                });
            }
        }

        public bool WalkAwayLock
        {
            get
            {
                // Reads as off while snoozing, whatever the stored value. Each read queries the
                // plugin through OnSnooze and SnoozeTimer.
                return _walkAwayLock && !OnSnooze;
            }
            set
            {
                _walkAwayLock = value;
                // Same queued write pattern as IsEnabled, followed by notifications for the
                // properties that depend on walk-away lock and snooze.
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    Plugin.WalkAwayLock = value;
                    _eventAggregator.PublishOnUIThread("StopWait");
                    HandleProximityFailure();
                    base.NotifyOfPropertyChange(() => WalkAwayLock);

                    base.NotifyOfPropertyChange(() => ExtMonitorCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithExtMonitor);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCameraCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCamera);
                    base.NotifyOfPropertyChange(() => OnSnooze);
                });
            }
        }

        public bool IsCVFStickyBannerOn
        {
            get
            {
                // The banner state is looked up on every read. Only ON counts as shown;
                // STICKY_CLOSED and OFF both read false.
                return StickyBannerHelper.GetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.CVF) == RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.ON;
            }
        }

        public bool IsNonCVFStickyBannerOn
        {
            get
            {
                return StickyBannerHelper.GetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.Non_CVF) == RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.ON;
            }
        }

        /// <summary>
        /// Backed by its own auto-property, separate from _enableSensorWithCameraBasedDetection,
        /// which EnableSensorWithCamera uses. Setting it only stores the value and refreshes the
        /// CVF banner binding.
        /// </summary>
        public bool EnableWithCameraBasedDetection
        {
            get
            {
                return _enableWithCameraBasedDetection;
            }
            set
            {
                _enableWithCameraBasedDetection = value;
                base.NotifyOfPropertyChange(() => IsCVFStickyBannerOn);
            }
        }
        private bool _enableWithCameraBasedDetection { get; set; }

        /// <summary>
        /// Persisted in App.LocalSettings as the text of a bool. A missing or unparsable entry
        /// reads as false, and so does a lookup that throws, after logging. Setting it also
        /// recomputes the non-CVF banner, which closes that banner once the flag is true.
        /// </summary>
        private bool _userTouchWAL
        {
            get
            {
                try
                {
                    if (bool.TryParse(App.LocalSettings.Values["UserTouchedWal"]?.ToString(), out bool userTouchedWAL))
                        return userTouchedWAL;
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    _Logger.Error("Can't find the setting UserTouchedWal", ex);
                    return false;
                }
            }
            set
            {
                try
                {
                    App.LocalSettings.Values["UserTouchedWal"] = value.ToString();
                    SetNonCvfStickyBannerOn();
                }
                catch (Exception ex)
                {
                    _Logger.Error($"Can't set the setting {"UserTouchedWal"} = {value}", ex);
                }
            }
        }

        public bool WalkAwayLockLocked
        {
            get
            {
                // Without a plugin, the setting is reported as not locked.
                return Plugin?.WalkAwayLockLocked ?? false;
            }
        }

        public bool WakeOnApproach
        {
            get
            {
                _Logger.Info(string.Format("Proximity: WakeOnApproach = {0}", _wakeOnApproach));
                return _wakeOnApproach;
            }
            set
            {
                _wakeOnApproach = value;
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    Plugin.WakeOnApproach = value;
                    _eventAggregator.PublishOnUIThread("StopWait");
                    HandleProximityFailure();
                    base.NotifyOfPropertyChange(() => WakeOnApproach);

                    base.NotifyOfPropertyChange(() => ExtMonitorCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithExtMonitor);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCameraCheckboxEnabled);
                    base.NotifyOfPropertyChange(() => EnableSensorWithCamera);
                });
            }
        }

        public bool WakeOnApproachLocked
        {
            get
            {
                return Plugin?.WakeOnApproachLocked ?? false;
            }
        }

        public bool ExtMonitorCheckboxEnabled
        {
            get
            {
                // Follows SensorWithExtMonitorLocked. That property treats a missing plugin as
                // locked, so the checkbox is disabled when there is no plugin.
                return !SensorWithExtMonitorLocked;
            }
        }
        public bool EnableSensorWithExtMonitor
        {
            get
            {
                _Logger.Info(string.Format("Proximity: EnableSensorWithExtMonitor = {0}", _enableSensorWithExtMonitor));
                return _enableSensorWithExtMonitor;
            }
            set
            {
                // Unlike the other queued setters, the field is only updated inside the
                // continuation, so the getter returns the old value until the queued write runs.
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    _enableSensorWithExtMonitor = value;
                    Plugin.EnableWithExternalMonitor = value;
                    _eventAggregator.PublishOnUIThread("StopWait");
                    HandleProximityFailure();
                    base.NotifyOfPropertyChange(() => EnableSensorWithExtMonitor);
                });
            }
        }

        public bool EnableSensorWithCamera
        {
            get
            {
                _Logger.Info(string.Format("Proximity: EnableSensorWithCamera = {0}", _enableSensorWithCameraBasedDetection));
                return _enableSensorWithCameraBasedDetection;
            }
            set
            {
                // Runs on the calling thread without the write queue. The plugin is written first,
                // and the field and banner change only if that write succeeds. A null Plugin
                // throws NullReferenceException here, which the catch turns into the generic
                // error.
                try
                {
                    Plugin.EnableWithCameraBasedDetection = value;
                }
                catch (Exception)
                {
                    _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                    return;
                }
                _enableSensorWithCameraBasedDetection = value;
                SetCvfStickyBannerOn();
                base.NotifyOfPropertyChange(() => EnableSensorWithCamera);
            }
        }

        public bool EnableSensorWithCameraLocked
        {
            get
            {
                return Plugin?.EnableWithCameraBasedDetectionLocked ?? false;
            }
        }

        public bool EnableSensorWithCameraCheckboxEnabled
        {
            get
            {
                return !EnableSensorWithCameraLocked;
            }
        }

        public bool SensorWithExtMonitorLocked
        {
            get
            {
                // Defaults to locked when there is no plugin, unlike the other Locked properties,
                // which default to false.
                return Plugin?.EnableWithExternalMonitorLocked ?? true;
            }
        }

        public bool IsCVFPlatform
        {
            get
            {
                return Plugin?.IsCVFPlatform ?? false;
            }
        }
        public int SnoozeTimer
        {
            // Not cached, so every read queries the plugin. A failure, including a null plugin,
            // publishes an error and returns 0, which makes OnSnooze false.
            get
            {
                try
                {
                    return Plugin.SnoozeTimer;
                }
                catch (Exception)
                {
                    _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                    return 0;
                }
            }
            set
            {
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    Plugin.SnoozeTimer = value;
                    // The cached walk-away value is refreshed from the plugin after the snooze
                    // write, before WalkAwayLock is re-notified.
                    _walkAwayLock = Plugin.WalkAwayLock;
                    _eventAggregator.PublishOnUIThread("StopWait");
                    base.NotifyOfPropertyChange(() => OnSnooze);
                    base.NotifyOfPropertyChange(() => WalkAwayLock);
                    HandleProximityFailure();
                });
            }
        }

        /// <summary>
        /// Goes through the queued SnoozeTimer setter, so snooze ends only when that write runs.
        /// </summary>
        public void StopSnooze()
        {
            _Logger.Info("Stop Snooze clicked");
            SnoozeTimer = 0;
        }

        /// <summary>
        /// Snoozing means any nonzero snooze timer, and checking it calls into the plugin.
        /// </summary>
        public bool OnSnooze
        {
            get
            {
                return SnoozeTimer != 0;
            }
        }

        public int LockTimer
        {
            get
            {
                _Logger.Info(string.Format("Proximity: LockTimer = {0}", _lockTimer));
                return _lockTimer;
            }
            set
            {
                _lastChange = _lastChange.ContinueWith(t =>
                {
                    if (Plugin == null)
                    {
                        _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                        return;
                    }
                    _eventAggregator.PublishOnUIThread("StartWaitGeneric");
                    // The view index is converted before writing; for example, 0 is written as 30.
                    // The field is updated only after the plugin accepts the value.
                    Plugin.LockTimer = ConvertViewToPluginValues(value);
                    _lockTimer = value;
                    _eventAggregator.PublishOnUIThread("StopWait");
                    base.NotifyOfPropertyChange(() => LockTimer);
                    HandleProximityFailure();
                });
            }
        }

        /// <summary>
        /// Maps 30, 60 and 120 to 0, 1 and 2. Any other value shows as 1, so for example 45 would
        /// later be written back as 60.
        /// </summary>
        private int ConvertPluginToViewValues(int pluginlocktimer)
        {
            switch (pluginlocktimer)
            {
                case 30:
                    return 0;
                case 120:
                    return 2;
                case 60:
                default:
                    return 1;
            }
        }

        private int ConvertViewToPluginValues(int viewlocktimer)
        {
            switch (viewlocktimer)
            {
                case 0:
                    return 30;
                case 2:
                    return 120;
                case 1:
                default:
                    return 60;
            }
        }

        public double EnabledOpacity
        {
            get
            {
                // The page is fully opaque when enabled and 0.4 when disabled.
                return IsEnabled ? 1.0 : 0.4;
            }
        }

        public bool LockTimerLocked
        {
            get
            {
                // Locked only while the plugin reports a lock and the device is not snoozing; a
                // missing plugin counts as unlocked.
                return (Plugin?.LockTimerLocked ?? false) && !OnSnooze;
            }
        }

        /// <summary>
        /// The status is written off the UI thread. No persisted flag keeps this banner closed, so
        /// the next SetCvfStickyBannerOn call writes ON or OFF again.
        /// </summary>
        public void CloseCvfStickyBanner()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.STICKY_CLOSED);
                base.NotifyOfPropertyChange(() => IsCVFStickyBannerOn);
            });
        }

        public void CloseNonCvfStickyBanner()
        {
            // Storing the flag already marks the banner STICKY_CLOSED through
            // SetNonCvfStickyBannerOn. The flag also keeps it closed on every later recompute.
            _userTouchWAL = true;
            System.Threading.Tasks.Task.Run(() =>
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.Non_CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.STICKY_CLOSED);
                base.NotifyOfPropertyChange(() => IsNonCVFStickyBannerOn);
            });
        }


        private void SetCvfStickyBannerOn()
        {
            // ON needs all four conditions: enabled, a CVF platform, camera detection off and
            // camera detection not locked. For example, enabled on a CVF platform with camera
            // detection on gives OFF.
            if (IsEnabled && IsCVFPlatform && !EnableSensorWithCamera && !EnableSensorWithCameraLocked)
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.ON);
            }
            else
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.OFF);
            }
            base.NotifyOfPropertyChange(() => IsCVFStickyBannerOn);
        }

        private void SetNonCvfStickyBannerOn()
        {
            // The persisted user-touched flag takes priority over everything else. Without it, the
            // banner is ON only when enabled on a non-CVF platform. Reading IsEnabled here may
            // trigger its lazy plugin read.
            if (_userTouchWAL)
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.Non_CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.STICKY_CLOSED);
            }
            else if (IsEnabled && !IsCVFPlatform && !_userTouchWAL)
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.Non_CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.ON);
            }
            else
            {
                StickyBannerHelper.SetStatus(RalveZa.Contract.RalveZaConfiguration.StickyBannerId.Non_CVF, RalveZa.Contract.RalveZaConfiguration.DisplayableElementStatus.OFF);
            }
            base.NotifyOfPropertyChange(() => IsNonCVFStickyBannerOn);
        }


        public void OpenSetUpFacialRecognition(object sender, EventArgs e)
        {
            _Logger.Info("Open Facial Recognition setup");
            // Opens the Windows sign-in options settings page by shell-executing the ms-settings
            // URI.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ms-settings:signinoptions")
            {
                UseShellExecute = true
            });
        }

        public void ToggleWalkAwayLock(object sender, EventArgs e)
        {
            _Logger.Info("Toggle Walk Away Lock");
            // Touching the toggle marks the user as having seen walk-away lock, which closes the
            // non-CVF banner for good. The new value comes from the getter, so while snoozing the
            // toggle reads off and sets walk-away lock on.
            _userTouchWAL = true;
            WalkAwayLock = !WalkAwayLock;
        }

        public void ToggleWakeOnApproach(object sender, EventArgs e)
        {
            _Logger.Info("Toggle Wake on Approach");
            // Flips the cached value through the queued setter, so the plugin write runs after any
            // pending changes.
            WakeOnApproach = !WakeOnApproach;
        }
        #endregion
    }
}
