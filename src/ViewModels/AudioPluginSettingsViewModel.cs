/*
 * Backs the audio settings page of a plugin by exposing the plugin's 3D audio, auto-mute,
 * environment and jack-notification values as bindable properties that write straight through to
 * Plugin and raise change notifications. When the view is ready it keeps the view, creates a
 * timer, sets spoken names on the four environment buttons and marks the audio suggestion as
 * viewed. Environment button events go through Environment_EventHandler: a click picks the
 * environment, anything else shows that button's help overlay. The timer hides the overlay after 5
 * or 7 seconds, or sooner on mouse leave, lost focus or a global preview mouse-down message. The
 * download link opens a URL built from a configured template and the service tag, and only when it
 * matches a fixed pattern.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;

using RalveZa.UI.Models;
using RalveZa.UI.MessageTypes;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using RalveZa.UI.Views;

using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.Contract.RalveZaConfiguration;
using System.Text.RegularExpressions;

namespace RalveZa.UI.ViewModels
{
    /// <summary>
    /// Besides the plugin page role, it receives HandleGlobalPreviewMouseDn messages from the event
    /// aggregator so that a click anywhere can close an open help overlay.
    /// </summary>
    public class AudioPluginSettingsViewModel : PluginViewModel<AudioPlugin>, IHandle<HandleGlobalPreviewMouseDn>
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AudioPluginSettingsViewModel));
        private AudioPluginSettingsView _view;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards the overlay visibility and
        /// timer state changed by the tick, reset and message handlers.
        /// </summary>
        private static object lockObject = new object();

        public AudioPluginSettingsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager,  eventAggregator, pluginService)
        {
            _Logger.Info($"Created");
            // The null-conditional call skips initialisation when no Plugin is set yet.
            Plugin?.CorePluginService.InitValues();
        }

        /// <summary>
        /// Each button gets a spoken name of the form "Title, D1. D2. D3. D4. " built from resource
        /// strings. The conference call button uses the MultipleVoices description resources. This
        /// reads _view, so it must run after _view is assigned in OnViewReady.
        /// </summary>
        private void PrepareA11yForEnvironmentButtons()
        {
            StringBuilder quietRoomSb = new StringBuilder();
            quietRoomSb.Append(Resources.Audio_Setting_Selection_QuietRoom);
            quietRoomSb.Append(", ");
            quietRoomSb.Append(Resources.Audio_Setting_Selection_QuietRoom_Desc1);
            quietRoomSb.Append(". ");
            quietRoomSb.Append(Resources.Audio_Setting_Selection_QuietRoom_Desc2);
            quietRoomSb.Append(". ");
            quietRoomSb.Append(Resources.Audio_Setting_Selection_QuietRoom_Desc3);
            quietRoomSb.Append(". ");
            quietRoomSb.Append(Resources.Audio_Setting_Selection_QuietRoom_Desc4);
            quietRoomSb.Append(". ");
            _view.quiet_room_btn.SetValue(AutomationProperties.NameProperty, quietRoomSb.ToString());

            StringBuilder noisyOfficeSb = new StringBuilder();
            noisyOfficeSb.Append(Resources.Audio_Setting_Selection_NoisyOffice);
            noisyOfficeSb.Append(", ");
            noisyOfficeSb.Append(Resources.Audio_Setting_Selection_NoisyOffice_Desc1);
            noisyOfficeSb.Append(". ");
            noisyOfficeSb.Append(Resources.Audio_Setting_Selection_NoisyOffice_Desc2);
            noisyOfficeSb.Append(". ");
            noisyOfficeSb.Append(Resources.Audio_Setting_Selection_NoisyOffice_Desc3);
            noisyOfficeSb.Append(". ");
            noisyOfficeSb.Append(Resources.Audio_Setting_Selection_NoisyOffice_Desc4);
            noisyOfficeSb.Append(". ");
            _view.noisy_office_btn.SetValue(AutomationProperties.NameProperty, noisyOfficeSb.ToString());

            StringBuilder conferenceCallSb = new StringBuilder();
            conferenceCallSb.Append(Resources.Audio_Setting_Selection_ConferenceCall);
            conferenceCallSb.Append(", ");
            conferenceCallSb.Append(Resources.Audio_Setting_Selection_MultipleVoices_Desc1);
            conferenceCallSb.Append(". ");
            conferenceCallSb.Append(Resources.Audio_Setting_Selection_MultipleVoices_Desc2);
            conferenceCallSb.Append(". ");
            conferenceCallSb.Append(Resources.Audio_Setting_Selection_MultipleVoices_Desc3);
            conferenceCallSb.Append(". ");
            conferenceCallSb.Append(Resources.Audio_Setting_Selection_MultipleVoices_Desc4);
            conferenceCallSb.Append(". ");
            _view.multi_voice_btn.SetValue(AutomationProperties.NameProperty, conferenceCallSb.ToString());

            StringBuilder recordingStudioSb = new StringBuilder();
            recordingStudioSb.Append(Resources.Audio_Setting_Selection_RecordingStudio);
            recordingStudioSb.Append(", ");
            recordingStudioSb.Append(Resources.Audio_Setting_Selection_RecordingStudio_Desc1);
            recordingStudioSb.Append(". ");
            recordingStudioSb.Append(Resources.Audio_Setting_Selection_RecordingStudio_Desc2);
            recordingStudioSb.Append(". ");
            recordingStudioSb.Append(Resources.Audio_Setting_Selection_RecordingStudio_Desc3);
            recordingStudioSb.Append(". ");
            recordingStudioSb.Append(Resources.Audio_Setting_Selection_RecordingStudio_Desc4);
            recordingStudioSb.Append(". ");
            _view.rec_studio_btn.SetValue(AutomationProperties.NameProperty, recordingStudioSb.ToString());
        }

        #region override
        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            if (view != null)
            {
                // The cast throws if the view is of another type.
                _view = (AudioPluginSettingsView)view;
                // The timer is created stopped. It only starts in DispatcherTimer_Reset when an
                // overlay is shown, and that method overwrites the 5 second interval set here.
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += DispatcherTimer_Tick;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 5);

                PrepareA11yForEnvironmentButtons();

                // Only the New status moves to Viewed; any other status is left as it is.
                if(SuggestionHelper.GetStatus(SuggestionId.DO_Suggest_Audio) == DisplayableElementStatus.New)
                {
                    SuggestionHelper.SetStatus(SuggestionId.DO_Suggest_Audio, DisplayableElementStatus.Viewed);
                }
            }
        }
        #endregion
        /// <summary>
        /// There is no local copy of the value, so the getter always reflects the plugin's current
        /// state; both accessors need a non-null Plugin.
        /// </summary>
        public bool Audio3dEnabled
        {
            get { return Plugin.Audio3D; }
            set
            {
                Plugin.Audio3D = value;
                NotifyOfPropertyChange(() => Audio3dEnabled);
            }
        }

        /// <summary>
        /// The lock flags are read-only here and have no setter.
        /// </summary>
        public bool Audio3DLocked
        {
            get { return Plugin.Audio3DLocked; }
        }
        // Support Nxos ability
        public bool IsNxosEnabled { get { return Plugin.IsNxosEnabled; } }

        public bool IsSupportAutoMuteFeature { get { return Plugin.IsSupportAutoMuteFeature; } }

        public bool AutoMuteEnabled
        {
            get { return Plugin.AutoMuteEnabled; }
            set
            {
                Plugin.AutoMuteEnabled = value;
                NotifyOfPropertyChange(() => AutoMuteEnabled);
            }
        }

        public bool AutoMuteLocked
        {
            get { return Plugin.AutoMuteLocked; }
        }

        /// <summary>
        /// Set by Environment_EventHandler when an environment button is clicked.
        /// </summary>
        public AudioEnvironment Environment
        {
            get { return Plugin.Environment; }
            set
            {
                Plugin.Environment = value;
                NotifyOfPropertyChange(() => Environment);
            }
        }

        public bool AudioEnvironmentLocked
        {
            get { return Plugin.AudioEnvironmentLocked; }
        }

        /// <summary>
        /// The name differs from the plugin member: this property reads and writes
        /// Plugin.JackNotification.
        /// </summary>
        public bool NewDevAudioNotificationSetting
        {
            get { return Plugin.JackNotification; }
            set
            {
                Plugin.JackNotification = value;
                NotifyOfPropertyChange(() => NewDevAudioNotificationSetting);
            }
        }

        public bool JackNotificationLocked
        {
            get { return Plugin.JackNotificationLocked; }
        }
        // Driver Update Sticky Banner
        public bool IsStickyBannerOn { get { return Plugin.IsDriverNotFound; } }

        #region override
        /// <summary>
        /// The first read caches the plugin's state, or false when Plugin is null, and syncs the
        /// view once. Later reads return the cached value without asking the plugin again.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                if (!_isEnabled.HasValue)
                {
                    _isEnabled = Plugin?.IsEnabled ?? false;
                    EnableDisablePluginView();
                }
                return _isEnabled == true;
            }
            set
            {
                // The setter cannot fall back to a default the way the getter does, so a missing
                // plugin is an error here.
                if (Plugin == null)
                {
                    _Logger.Error("Try to Audio IsEnabled state change when Plugin is null");
                    throw new Exception("Plug-in is not created.");
                }
                _isEnabled = value;
                Plugin.IsEnabled = value;
                // Refresh raises change notification for every property, so values such as
                // EnabledOpacity are re-read after the state changes.
                Refresh();
                EnableDisablePluginView();
            }
        }

        public double EnabledOpacity
        {
            // The page shows at full opacity when enabled and dims to 0.4 when disabled.
            get { return IsEnabled ? 1.0 : 0.4; }
        }

        /// <summary>
        /// Toggle button on the PluginView must disable when Plugin is in read-only state.
        /// </summary>
        public override bool IsToggleButtonEnabled
        {
            get
            {
                // With a null Plugin the comparison is null == false, which is false, so the
                // toggle is disabled both when the plugin is missing and when the driver is not
                // found.
                return Plugin?.IsDriverNotFound == false;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// The toggle goes through the property rather than the plugin, so the change notification
        /// fires; the log then shows the new value.
        /// </summary>
        public void Toggle3dAudioState(object sender, EventArgs e)
        {
            Audio3dEnabled = !Audio3dEnabled;
            _Logger.Info($"Toggling 3d Audio State {Audio3dEnabled}");
        }

        public void ToggleAutoMuteState(object sender, EventArgs e)
        {
            AutoMuteEnabled = !AutoMuteEnabled;
            _Logger.Info($"Toggling Auto Mute State {AutoMuteEnabled}");
        }

        /// <summary>
        /// Hides all four overlays at once, so a shown overlay stays up for at most one interval.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                _view.AudioEnvOpt1HelpOverlay.Visibility = Visibility.Collapsed;
                _view.AudioEnvOpt2HelpOverlay.Visibility = Visibility.Collapsed;
                _view.AudioEnvOpt3HelpOverlay.Visibility = Visibility.Collapsed;
                _view.AudioEnvOpt4HelpOverlay.Visibility = Visibility.Collapsed;

                // Setting IsEnabled to false stops the timer, so it ticks once per shown overlay.
                _dispatcherTimer.IsEnabled = false;
            }
        }

        /// <summary>
        /// Passing null only hides whatever overlay is showing and shows nothing new.
        /// </summary>
        public void Environment_MouseLeave(object sender, EventArgs e)
        {
            DispatcherTimer_Reset(null);
        }

        public void Environment_LostFocus(object sender, EventArgs e)
        {
            DispatcherTimer_Reset(null);
        }

        /// <summary>
        /// If the timer is running, all overlays are hidden first, so at most one overlay is
        /// visible. If selectedItem is given, it is shown and the timer restarted. For example,
        /// hovering the noisy office button shows overlay 2 for 5 seconds; moving to the multi
        /// voice button before then hides overlay 2 and shows overlay 3 for 7 seconds.
        /// </summary>
        private void DispatcherTimer_Reset(UIElement selectedItem)
        {
            lock (lockObject)
            {
                if (_dispatcherTimer.IsEnabled == true)
                {
                    _view.AudioEnvOpt1HelpOverlay.Visibility = Visibility.Collapsed;
                    _view.AudioEnvOpt2HelpOverlay.Visibility = Visibility.Collapsed;
                    _view.AudioEnvOpt3HelpOverlay.Visibility = Visibility.Collapsed;
                    _view.AudioEnvOpt4HelpOverlay.Visibility = Visibility.Collapsed;

                    _dispatcherTimer.IsEnabled = false;
                }

                if (selectedItem != null)
                {
                    selectedItem.Visibility = Visibility.Visible;
                    if (_view.AudioEnvOpt3HelpOverlay == selectedItem)
                    {
                        // The third overlay gets 7 seconds while the others get 5.
                        _dispatcherTimer.Interval = new TimeSpan(0, 0, 7);
                    }
                    else
                    {
                        _dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
                    }
                    // The interval is set before Start, so the new length applies to this run.
                    _dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        /// The type check is exact, so a subclass of Button falls through to the warning. Buttons
        /// are told apart by Name, which must match the names used in the view; a renamed button
        /// reaches the default branch. isClickEvent true selects the environment, and false shows
        /// that button's help overlay.
        /// </summary>
        public void Environment_EventHandler(object sender, bool isClickEvent)
        {
            if (sender.GetType() == typeof(Button))
            {
                Button button = (Button)sender;
                switch (button.Name)
                {
                    case "quiet_room_btn":
                        if (isClickEvent)
                        {
                            _Logger.Info($"Setting Audio Environment to QuietRoom");
                            // Setting the property writes to Plugin and raises the change
                            // notification.
                            Environment = AudioEnvironment.QuietRoom;
                        }
                        else
                        {
                            DispatcherTimer_Reset(_view.AudioEnvOpt1HelpOverlay);
                        }
                        break;
                    case "noisy_office_btn":
                        if (isClickEvent)
                        {
                            _Logger.Info($"Setting Audio Environment to NoisyOffice");
                            Environment = AudioEnvironment.NoisyOffice;
                        }
                        else
                        {
                            DispatcherTimer_Reset(_view.AudioEnvOpt2HelpOverlay);
                        }
                        break;
                    case "multi_voice_btn":
                        if (isClickEvent)
                        {
                            _Logger.Info($"Setting Audio Environment to MultipleVoices");
                            Environment = AudioEnvironment.MultipleVoices;
                        }
                        else
                        {
                            DispatcherTimer_Reset(_view.AudioEnvOpt3HelpOverlay);
                        }
                        break;
                    case "rec_studio_btn":
                        if (isClickEvent)
                        {
                            _Logger.Info($"Setting Audio Environment to RecordingStudio");
                            Environment = AudioEnvironment.RecordingStudio;
                        }
                        else
                        {
                            DispatcherTimer_Reset(_view.AudioEnvOpt4HelpOverlay);
                        }
                        break;
                    default:
                        _Logger.Warn($"Unexpected button {button.Name} for Environment_Click");
                        break;
                }
            }
            else
            {
                _Logger.Warn($"Unexpected sender for Environment_Click");
            }

        }
        //Go to download page when driver is not updated
        public void GoToDownloadPage_Click(object sender, EventArgs e)
        {
            // The link is only opened when both the configured URL and the service tag are
            // non-empty.
            string url = StickyBannerHelper.GetUrl(StickyBannerId.Update3ConfigFile);
            string serviceTag = PlatformHelper.GetServiceTag();
            
            if (!string.IsNullOrEmpty(url)
                && !string.IsNullOrEmpty(serviceTag))
            {
                // The token in the template is replaced with the service tag. The Uri constructor
                // throws if the result is not a valid absolute URI.
                Uri driverDownloadUrl = new Uri(TokenHelper.ReplaceToken(url, "{%serviceTag%}", serviceTag));
                // The pattern is anchored at both ends, so the whole absolute URI must match; the
                // service tag part may hold word characters only.
                var pattern = @"^https:\/\/www\.vendor\.example\/support\/home\/en\-US\/product\-support\/servicetag\/[\w]+\/drivers\?ref=deviceoptimizer$";
                Match m = Regex.Match(driverDownloadUrl.AbsoluteUri, pattern);
                if (m.Success)
                {
                    // Starting a process with the URL hands it to the system, and the using block
                    // disposes the Process object afterwards.
                    using (Process process = new Process
                    {
                        StartInfo = new ProcessStartInfo(driverDownloadUrl.AbsoluteUri)
                    })
                    {
                        process.Start();
                    }
                }
            }
            // This is logged on every click, whether or not the link was opened.
            _Logger.Info("Download drvier link clicked");
        }
        #endregion

        /// <summary>
        /// Acts only while the timer is running, that is, while an overlay is showing. The
        /// null-conditional check covers messages that arrive before OnViewReady has created the
        /// timer.
        /// </summary>
        public void Handle(HandleGlobalPreviewMouseDn message)
        {
            if (_dispatcherTimer?.IsEnabled == true)
            {
                _Logger.Info("Hiding AudioEnv Help popup");
                // Passing null hides all overlays and stops the timer without showing a new one.
                DispatcherTimer_Reset(null);
            }
        }
    }
}
