/*
 * Backs the Preferences screen by binding its checkboxes to three services it creates itself:
 * telemetry opt-in, global toast notifications and privacy notifications. Each setting property
 * reads and writes its service directly and raises its own change notice after writing. The Locked
 * properties, and the CheckboxEnabled properties that invert them, let the view disable controls
 * for settings the service reports as locked. The Checked and Unchecked handlers only write log
 * entries.
 */
using System;
using Caliburn.Micro;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using Torritix.Asimov.Logger;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;

namespace RalveZa.UI.ViewModels
{
    public class PreferencesViewModel : BaseViewModel
    {
        private TelemetryService _telemetryService;
        private ToastService _toastService;
        private PrivacyService _privacyService;

        bool _isAvailable;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PreferencesViewModel));

        public PreferencesViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");

            // The services are created in order; if any constructor throws, the exception is
            // logged and rethrown, so the screen itself is not created.
            try
            {
                _telemetryService = new TelemetryService();
                // Availability is read once, at construction.
                _isAvailable = _telemetryService.IsAvailable;
                _Logger.Info("Get Telemetry service success");

                _toastService = new ToastService();
                _Logger.Info("Get Toast service success");

                _privacyService = new PrivacyService();
                _Logger.Info("Get Privacy service success");
            }
            catch (Exception e)
            {
                _Logger.Error("Get Telemetry service failed");
                _Logger.Debug($"{e}");
                throw;
            }
        }

        public override string Title
        {
            get { return Resources.Preferences_Title; }
        }

        public override bool IsNonPluginView
        {
            // The base ViewHasEnableButton returns false and is not overridden here, so this
            // returns true.
            get { return !ViewHasEnableButton; }
        }

        public override bool ViewHasActiveCaption
        {
            get { return true; }
        }

        public override string ViewActiveCaptionTitle
        {
            get { return Resources.Preferences_Title; }
        }

        public override Brush HeaderBackground
        {
            // FindResource throws if the brush key is missing from the application resources.
            get { return (Brush)Application.Current.FindResource("GradientBlueBrush"); }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _Logger.Info("OnActivate");
        }

        public bool IsCameraOrMicrophonePrivacySupported
        {
            get => _privacyService.IsCameraOrMicrophonePrivacySupported;
        }

        public bool IsSafeScreenSupported
        {
            // True only when camera or microphone privacy is not supported, so at most one of
            // these two properties is true at a time.
            get => !_privacyService.IsCameraOrMicrophonePrivacySupported && _privacyService.IsSafeScreenSupported;
        }

        public bool PreferencesOptInSetting
        {
            get { return _telemetryService.IsEnabled; }
            set
            {
                _telemetryService.IsEnabled = value;
                // Raised after the write, so the view rereads the value the service now reports.
                NotifyOfPropertyChange(() => PreferencesOptInSetting);
            }
        }

        public bool PreferencesNotificationsGlobalSetting
        {
            get
            {
                return _toastService.GlobalNotification;
            }
            set
            {
                _toastService.GlobalNotification = value;
                NotifyOfPropertyChange(() => PreferencesNotificationsGlobalSetting);
            }
        }

        public bool PreferencesNotificationsGlobalSettingLocked
        {
            // The null-conditional falls back to false, so a missing toast service counts as
            // unlocked.
            get => _toastService?.GlobalNotificationLocked ?? false;
        }

        public bool PreferencesNotificationsGlobalSettingCheckboxEnabled
        {
            // Inverse of the lock flag, so the checkbox is disabled while the setting is locked.
            get => !PreferencesNotificationsGlobalSettingLocked;
        }

        public bool PreferencesNotificationsPrivacySetting
        {
            get
            {
                return _privacyService.EnablePrivacyNotifications;
            }
            set
            {
                _privacyService.EnablePrivacyNotifications = value;
                NotifyOfPropertyChange(() => PreferencesNotificationsPrivacySetting);
            }
        }

        public bool PreferencesNotificationsPrivacySettingLocked
        {
            get => _privacyService.EnablePrivacyNotificationsLocked;
        }

        public bool PreferencesNotificationsPrivacySettingCheckboxEnabled
        {
            get => !PreferencesNotificationsPrivacySettingLocked;
        }

        public bool PreferencesOptInSettingLocked
        {
            get => _telemetryService.StateLocked;
        }

        public void PreferencesOptInSettingChecked(object sender, EventArgs e)
        {
            // Only logs; this handler does not change the setting.
            _Logger.Info("Preferences Opted In");
        }

        public void PreferencesOptInSettingUnchecked(object sender, EventArgs e)
        {
            _Logger.Info("Preferences Opted Out");
        }

        public void PreferencesGlobalNotificationsEnabledChecked(object sender, EventArgs e)
        {
            _Logger.Info("Preferences Global Notifications Enabled");
        }

        public void PreferencesGlobalNotificationsEnabledUnchecked(object sender, EventArgs e)
        {
            _Logger.Info("Preferences Global Notifications Disabled");
        }
    }
}
