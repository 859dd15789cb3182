/*
 * Runs the main window as a conductor that shows one active page at a time. Pages are view models
 * created through IoC, and a stack of their types records the way back. The DoUiRunningMode state
 * chooses which overlay covers the page: service loading, missing or stopped, an error, a wait,
 * feedback, onboarding, a tutorial or the update prompt. Startup goes through the constructor
 * (theme, service check, update prompt) and then OnActivate. OnActivate picks the first page from
 * toast-launch flags, the privacy consent setting and the first-launch setting. After that the
 * class reacts to string and ClientAnnunciatorMessage events from the event aggregator, to view
 * click handlers and to system display, accessibility and locale changes, keeping several flags in
 * local application settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using Windows.Storage;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.MessageTypes;
using RalveZa.UI.Services;
using RalveZa.UI.Models;
using RalveZa.UI.Strings;
using Windows.System;
using RalveZa.UI.Toast;
using System.Collections.ObjectModel;
using Torritix.Asimov.Logger;
using RalveZa.UI.Tutorials.ViewModels;
using RalveZa.UI.Tutorials;
using Torritix.Asimov.FrameworkCore;
using RalveZa.Contract;
using RalveZa.UI.Views;
using RalveZa.Contract.Analytics;

namespace RalveZa.UI.ViewModels
{
    /// <summary>
    /// The class also implements IActiveItemNavigationService. Its own code navigates through
    /// IoC.Get&lt;IActiveItemNavigationService&gt;() with a null-conditional call, so nothing
    /// happens if no service resolves. The back history holds Types, not instances, so each return
    /// creates a fresh view model through IoC.
    /// </summary>
    public class ShellViewModel : Conductor<Screen>.Collection.OneActive, IHandle<string>, IHandle<ClientAnnunciatorMessage>, IActiveItemNavigationService
    {
        // maintain an in-memory navigation stack
        private Stack<Type> _ScreenStack = new Stack<Type>();
        /// <summary>
        /// Case-insensitive map from culture names to the numeric language id put into the feedback
        /// survey link. Feedback_Click tries the two-letter prefix first, then the full culture
        /// name, then the en entry. Several region and script tags share one value, so zh-SG, zh-CN
        /// and zh-Hans all give the same id.
        /// </summary>
        private static readonly ReadOnlyDictionary<string, int> _languageCodeLIDMap = Torritix.Asimov.FrameworkCore.ObjectExtension.System_Collections_Generic_IDictionary.AsReadOnly(new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "en", 1 },        //English
            { "fr", 2 },        //French
            { "de", 5 },        //German
            { "zh-CN", 6 },     //Chinese Simplified
            { "zh-SG", 6 },
            { "zh-Hans", 6 },
            { "zh-TW", 7 },     //Chinese Traditional
            { "zh-HK", 7 },
            { "zh-MO", 7 },
            { "zh-Hant", 7 },
            { "ja-JP", 8 },     //Japanese
            { "ko-KR", 9 },     //Korean
            { "es", 16 },       //Spanish
            { "pt-BR", 27 },    //Portuguese
        });

        // Absolute ideal window heights and widths
        private double IdealHeight = 576.0;
        /// <summary>
        /// ResizeWindowBasedOnCurrentScreen applies these two values unchanged. After each display
        /// settings change and each deferred location change, the bound size goes back to 640 by
        /// 576, whatever screen the window is on.
        /// </summary>
        private double IdealWidth = 640.0;
        private bool _isMenuVisible;
        private bool _isMainHeaderVisible = true;
        private bool _isMainHeaderLogoVisible = false;
        private bool _isMainHeaderBackVisible = true;
        private bool _isGoBackHeaderVisible = false;
        private bool _isSystemReportCountVisible = false;
        private bool _isInSystemReportPage = false;
        private bool _isWindowOptionsVisible = true;
        private bool _isOptionsToggleVisible = true;
        private double _windowHeight;
        private double _windowWidth;
        /// <summary>
        /// Backing field of the overlay state. Every write goes through the DoUiRunningMode setter,
        /// so its lock on UnrecoverableUiIssue governs all changes. OnActivate and
        /// HideUiWaitOverlay read the field directly.
        /// </summary>
        private UiRunningMode _doUiRunningMode;
        private UiWaitMode _doUiWaitMode;
        /// <summary>
        /// Overlay text and width go to the overlay view. Each Display...Overlay method sets them
        /// together with the running mode.
        /// </summary>
        private string _doUiOverlayErrString = String.Empty;
        private int _doUiOverlayStrWidth;

        /// <summary>
        /// Holds the onboarding view model, created on first launch or by DisplayOnboardingView.
        /// While it is non-null, onboarding covers the page and OnWindowKeyDown handles Alt+F4.
        /// </summary>
        private OnboardingViewModel _onboardingView = null;
        private TutorialBaseViewModel _tutorialBaseView;
        /// <summary>
        /// OnActivate looks these two elements up by name and disables them while the update prompt
        /// is visible. MaybeLater_Click and UpdateAndRelaunch_Click enable them again.
        /// </summary>
        private Grid _mainGrid = null;
        private ContentControl _onBoarding = null;
        /// <summary>
        /// _captionBarActive feeds CaptionBarBackground. _updateAvailableVisibility drives the
        /// update prompt and raises no change notice of its own.
        /// </summary>
        private bool _captionBarActive = false;
        private bool _updateAvailableVisibility = false;

        /// <summary>
        /// The lock is static, so it is shared by all instances and overlapping service-stop
        /// callbacks switch the overlay one at a time.
        /// </summary>
        private static readonly object _handleServiceStopLocker = new object();
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ShellViewModel));

        /// <summary>
        /// Public and static, so one update plugin object is shared by every shell instance and by
        /// any other code that references it. DisplayUpdateUi reads its state, and the update click
        /// handlers act on it.
        /// </summary>
        public static UpdatePlugin _updatePlugin = new UpdatePlugin();
        private IWindowManager _windowManager;
        private IEventAggregator _eventAggregator;
        private IPluginService _pluginService;

        public double WindowHeight
        {
            get { return _windowHeight; }
            set { this.SetProperty(ref _windowHeight, value); }
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { this.SetProperty(ref _windowWidth, value); }
        }

        /// <summary>
        /// Opens or collapses the options menu by animating its Height rather than by toggling its
        /// visibility. The target height is MenuHeight, measured at the moment of the change.
        /// </summary>
        public bool IsMenuVisible
        {
            get { return _isMenuVisible; }
            set
            {
                // Assigning the current value returns here, so an already closed menu is not
                // animated from MenuHeight down to zero a second time.
                if (value == _isMenuVisible)
                    return;

                this.SetProperty(ref _isMenuVisible, value);

                // The flag is stored even when no window or OptionsMenu element exists yet; only
                // the animation is skipped.
                var win = this.GetView() as Window;
                if (win == null)
                    return;

                var control = win.FindName("OptionsMenu") as FrameworkElement;
                if (control == null)
                    return;

                // ShowBetaFeatures is raised again each time the menu opens or closes, so its
                // value is fetched again. That value checks configuration and network state on
                // every read.
                NotifyOfPropertyChange(() => ShowBetaFeatures);
                // Opening runs from 0 to MenuHeight and closing from MenuHeight to 0. For example,
                // with MenuHeight 96 an open animates 0 to 96 over 250 ms.
                var fromHeight = value ? 0 : MenuHeight;
                var toHeight = value ? MenuHeight : 0;

                var animation = new DoubleAnimation
                {
                    From = fromHeight,
                    To = toHeight,
                    Duration = TimeSpan.FromMilliseconds(250)
                };

                // The storyboard targets the element object directly, so no name scope is needed.
                // With the default HoldEnd fill behaviour, the element keeps the final Height
                // after the animation ends.
                Storyboard.SetTarget(animation, control);
                Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.HeightProperty));

                var storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                storyboard.Begin();
            }
        }

        public bool IsMainHeaderVisible
        {
            get
            {
                return _isMainHeaderVisible;
            }
            set
            {
                this.SetProperty(ref _isMainHeaderVisible, value);
            }
        }

        public bool IsMainHeaderLogoVisible
        {
            get
            {
                return _isMainHeaderLogoVisible;
            }
            set
            {
                this.SetProperty(ref _isMainHeaderLogoVisible, value);
            }
        }

        public bool IsMainHeaderBackVisible
        {
            get
            {
                return _isMainHeaderBackVisible;
            }
            set
            {
                this.SetProperty(ref _isMainHeaderBackVisible, value);
            }
        }

        public bool IsGoBackHeaderVisible
        {
            get
            {
                return _isGoBackHeaderVisible;
            }
            set
            {
                this.SetProperty(ref _isGoBackHeaderVisible, value);
            }
        }

        public bool IsWindowOptionsVisible
        {
            get
            {
                return _isWindowOptionsVisible;
            }
            set
            {
                this.SetProperty(ref _isWindowOptionsVisible, value);
            }
        }

        public bool IsOptionsToggleVisible
        {
            get
            {
                return _isOptionsToggleVisible;
            }
            set
            {
                this.SetProperty(ref _isOptionsToggleVisible, value);
            }
        }

        public bool IsSystemReportCountVisible
        {
            get
            {
                return _isSystemReportCountVisible;
            }
            set
            {
                this.SetProperty(ref _isSystemReportCountVisible, value);
            }
        }

        public bool IsInSystemReportPage
        {
            get
            {
                return this._isInSystemReportPage;
            }
            set
            {
                this.SetProperty(ref _isInSystemReportPage, value);
            }
        }

        public UiRunningMode DoUiRunningMode
        {
            get { return _doUiRunningMode; }
            // The existing guard means that, once UnrecoverableUiIssue is stored, every later
            // assignment is dropped, including the Normal resets in the navigation methods. That
            // overlay stays for the life of this instance.
            set
            {
                // Prevent runtime from overwriting this state
                if (_doUiRunningMode != UiRunningMode.UnrecoverableUiIssue)
                {
                    this.SetProperty(ref _doUiRunningMode, value);
                }
            }
        }

        public UiWaitMode DoUiWaitMode
        {
            get { return _doUiWaitMode; }
            set { this.SetProperty(ref _doUiWaitMode, value); }
        }

        /// <summary>
        /// Read by the wait overlay. DisplayUiWaitOverlay raises this property's notice after
        /// setting DoUiWaitMode, because this computed property raises none of its own. Wait modes
        /// without a case give an empty string.
        /// </summary>
        public String WaitOverlayText
        {
            get
            {
                switch (DoUiWaitMode)
                {
                    case UiWaitMode.MfuLoading:
                        return Resources.AppPerformance_MFU_ActiveMessage;
                    case UiWaitMode.PerfAppsLoading:
                        return Resources.AppPerformance_Populating;
                    case UiWaitMode.GenericWait:
                        return Resources.Generic_Wait;
                    default:
                        return "";
                }
            }
        }

        public String DoUiOverlayErrString
        {
            get { return _doUiOverlayErrString; }
            set { this.SetProperty(ref _doUiOverlayErrString, value); }
        }

        public int DoUiOverlayStrWidth
        {
            get { return _doUiOverlayStrWidth; }
            set { this.SetProperty(ref _doUiOverlayStrWidth, value); }
        }

        /// <summary>
        /// Reading this property has side effects. On a privacy tutorial toast launch it only
        /// records FirstLaunch, so onboarding is skipped later. Otherwise, in Normal mode with no
        /// FirstLaunch value and no onboarding yet, it records FirstLaunch and creates the
        /// onboarding view model at the Welcome page. Any exception, including Application.Current
        /// not being an App, is logged and the current field value is returned.
        /// </summary>
        public OnboardingViewModel OnboardingView
        {
            get
            {
                try
                {
                    var app = Application.Current as App;
                    // On a privacy tutorial toast launch, marking the first launch as done keeps
                    // onboarding away. OnActivate then shows the matching tutorial instead.
                    if (app.PrivacyTutorialToastInvoke || app.PrivacySafeScreenTutorialToastInvoke)
                    {
                        SetFirstLaunchSetting();
                    }
                    else if (UiRunningMode.Normal == DoUiRunningMode && string.IsNullOrEmpty(App.LocalSettings.Values["FirstLaunch"] as string) && _onboardingView == null)
                    {
                        SetFirstLaunchSetting();
                        // Assigning through the private setter switches DoUiRunningMode to
                        // Onboarding. The getter call that Init makes below therefore no longer
                        // matches the Normal-mode branch and creates no second instance.
                        OnboardingView = IoC.GetInstance(typeof(OnboardingViewModel), null) as OnboardingViewModel;
                        OnboardingView.Init((int)OnboardingViewModel.PageIndex.Welcome);
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error("Unable to show the onboarding view on first launch", e);
                }

                return _onboardingView;
            }
            // A non-null value puts the shell in Onboarding mode and null returns it to Normal.
            // Both go through DoUiRunningMode, so neither takes effect after an unrecoverable
            // error.
            private set
            {
                DoUiRunningMode = value == null ? UiRunningMode.Normal : UiRunningMode.Onboarding;
                this.SetProperty(ref _onboardingView, value);
            }
        }

        /// <summary>
        /// Marks the first launch as handled. A failed write is only logged, which leaves
        /// onboarding able to appear on a later read.
        /// </summary>
        private void SetFirstLaunchSetting()
        {
            try
            {
                App.LocalSettings.Values["FirstLaunch"] = "true";
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to set FirstLaunch to true for OnBoarding");
            }
        }
            
        /// <summary>
        /// Records that onboarding is finished in two places. One is the proximity sensor service,
        /// when that plugin is available. The other is the configuration service, guarded by the
        /// UiHasLaunched local setting.
        /// </summary>
        private void SetOnBoardingCompletedFlag()
        {
            var proxService = new ProximitySensorPlugin();
            if (proxService.IsAvailable)
            {
                (proxService.CorePluginService as ProximitySensorService).SetOnBoardingFlag(true);
            }
            // Hack to check if this is the first time the app is launched
            // to determine if the onboading has to be shown.
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                // UiHasLaunched is written after the configuration call. If that call throws, the
                // flag stays empty and the next completion tries the configuration call again.
                if (string.IsNullOrEmpty(localSettings.Values["UiHasLaunched"] as string))
                {
                    RalveZaConfigurationService.SetGUIOnboardingCompleted();
                    localSettings.Values["UiHasLaunched"] = "true";
                }
            }
            catch (Exception ex)
            {
                _Logger.Info("Failed to set UI has launched flag.", ex);
            }
        }

        /// <summary>
        /// A non-null value shows the tutorial overlay by switching DoUiRunningMode to Tutorial;
        /// null returns to Normal. Both go through the locked setter.
        /// </summary>
        public TutorialBaseViewModel TutorialView
        {
            get
            {
                return _tutorialBaseView;
            }
            set
            {
                DoUiRunningMode = value == null ? UiRunningMode.Normal : UiRunningMode.Tutorial;
                this.SetProperty(ref _tutorialBaseView, value);
            }
        }

        /// <summary>
        /// Wraps a static index kept by AnalyticsSystemReportViewModel. The shell's Previous and
        /// Next buttons and the report page therefore read and write the same value.
        /// </summary>
        public int SelectedAnalyticsSystemReportIndex
        {
            get { return AnalyticsSystemReportViewModel.SelectedReportIndex; }
            set
            {
                AnalyticsSystemReportViewModel.SelectedReportIndex = value;
                NotifyOfPropertyChange("SelectedAnalyticsSystemReportIndex");
            }
        }

        /// <summary>
        /// Asks the analytics service for the report list on every read. Any failure gives 0. Next
        /// then stays disabled, because the index must be below the count minus one, and 0 is not
        /// below -1.
        /// </summary>
        public int AnalyticsSystemReportReportCount
        {
            get
            {
                int count = 0;
                try
                {
                    count = AnalyticsService.GetSystemReports().Count;
                }
                catch { } // We do nothing, just return 0
                return count;
            }
        }

        /// <summary>
        /// Kept as a decimal string in local settings. An empty, missing or unparsable value reads
        /// as 0, and a failed write is only logged.
        /// </summary>
        private int LaunchCount
        {
            get 
            {
                try
                {
                    string count = ApplicationData.Current.LocalSettings.Values["LaunchCount"] as string;
                    if (string.IsNullOrEmpty(count))
                    {
                        return 0;
                    }
                    else
                    {
                        return Int32.Parse(count);
                    }
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                try
                {
                    ApplicationData.Current.LocalSettings.Values["LaunchCount"] = value.ToString();
                }
                catch
                {
                    _Logger.Error("Can not set LaunchCount local config");
                }
            }
        }

        /// <summary>
        /// Stored as the text of bool.ToString, True or False. Boolean.Parse accepts either case,
        /// and a missing or unreadable value counts as not given.
        /// </summary>
        private bool FeedbackGiven
        {
            get
            {
                try
                {
                    string isGiven = ApplicationData.Current.LocalSettings.Values["FeedbackGiven"] as string;
                    if (string.IsNullOrEmpty(isGiven))
                    {
                        return false;
                    }
                    else
                    {
                        return Boolean.Parse(isGiven);
                    }
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    ApplicationData.Current.LocalSettings.Values["FeedbackGiven"] = value.ToString();
                }
                catch
                {
                    _Logger.Error("Can not set FeedbackGiven local config");
                }
            }
        }

        /// <summary>
        /// Computed again on each read. A fresh NetworkService is initialised, and beta entries
        /// show only when configuration allows beta features, networking is enabled and the beta
        /// list is not empty.
        /// </summary>
        public bool ShowBetaFeatures
        {
            get
            {
                var networkService = new NetworkService();
                networkService.InitValues();
                return RalveZaConfigurationService.ShowBetaFeatures() && networkService.IsEnabled && RalveZaConfigurationService.RetrieveBetaFeaturesList().Length > 0;
            }
        }

        /// <summary>
        /// Measures the menu's open height. For each direct visual child that is a visible Control,
        /// it adds the child's Height plus its top and bottom margins. For example, two visible
        /// items of Height 40 with margins 4 and 4 give 96. Without a window or an OptionsMenu
        /// element it returns 0.
        /// </summary>
        public double MenuHeight
        {
            get
            {
                double height = 0;

                var win = this.GetView() as Window;
                if (win == null)
                    return height;

                var control = win.FindName("OptionsMenu") as DependencyObject;
                if (control == null)
                    return height;

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(control); i++)
                {
                    var child = VisualTreeHelper.GetChild(control, i);
                    // Collapsed or hidden children, and children that are not Controls, add
                    // nothing, so they shorten the animation target.
                    if (child is Control && (child as Control).Visibility == Visibility.Visible)
                    {
                        height += (child as Control).Height;
                        height += (child as Control).Margin.Top;
                        height += (child as Control).Margin.Bottom;
                    }
                }

                return height;
            }
        }

        /// <summary>
        /// The order of steps matters. Themes load before the service check, and the update prompt
        /// is evaluated only if that check leaves the shell in Normal mode. So no update prompt
        /// appears over a missing-service or stopped-service overlay, or in headless mode.
        /// </summary>
        public ShellViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
        {
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _pluginService = pluginService;

            // These static SystemEvents handlers keep this instance reachable until CloseApp
            // removes them.
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEventsOnDisplaySettingsChanged);
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged; 
            UpdateResourceFiles();
            CheckDoUiRunningMode();
            if (UiRunningMode.Normal == DoUiRunningMode)
            {
                DisplayUpdateUi();
            }
        }

        // Callback to handle changes to various properties in the I.E. P.C. Regional Format Settings.
        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // An accessibility change rebuilds the theme dictionaries, so the HighContrast check
            // in UpdateResourceFiles is made again.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                UpdateResourceFiles();
            }
            else if (e.Category == UserPreferenceCategory.Locale)
            {
                // A locale change clears the cached culture data so new regional formats are read.
                // It then replaces the current cultures and refreshes every binding on the shell
                // and on the active page.
                CultureInfo.CurrentCulture.ClearCachedData();
                CultureInfo.CurrentUICulture.ClearCachedData();
                
                // The thread is built only to read its CurrentCulture and is never started. That
                // culture becomes both the formatting culture and the UI culture of the current
                // thread.
                var thread = new System.Threading.Thread(() => { });
                System.Globalization.CultureInfo culture = thread.CurrentCulture;
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = culture;

                Refresh();
                ActiveItem?.Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the application's merged dictionaries from scratch. It loads one of two style
        /// sets, high contrast or dark, in a fixed order, then adds the tutorial templates.
        /// Clearing first removes every merged dictionary, including any added elsewhere. Later
        /// merged dictionaries take precedence for duplicate keys, so the order of the Add calls
        /// decides which style wins.
        /// </summary>
        private void UpdateResourceFiles()
        {
            if (SystemParameters.HighContrast)
            {
                Application.Current.Resources.MergedDictionaries.Clear();
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/HighContrast/FocusVisualStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/HighContrast/MainStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/HighContrast/CheckBoxStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/HighContrast/ComboBox.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/HighContrast/ScrollViewerStyle.xaml", UriKind.RelativeOrAbsolute)
                });
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Clear();
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/DarkTheme/FocusVisualStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/DarkTheme/MainStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/DarkTheme/CheckBoxStyle.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/DarkTheme/ComboBox.xaml", UriKind.RelativeOrAbsolute)
                });
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Styles/DarkTheme/ScrollViewerStyle.xaml", UriKind.RelativeOrAbsolute)
                });
            }

            // The tutorial templates are added after either style set, so both themes get them.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/Tutorials/TutorialDataTemplate.xaml", UriKind.RelativeOrAbsolute)
            });

            // Refresh raises every property notice again, so brushes and styles bound through this
            // shell and through the active page are looked up again.
            Refresh();
            ActiveItem?.Refresh();
        }

        /// <summary>
        /// This is async void, so activation returns at the first await and the rest resumes later.
        /// The method subscribes to messages, closes the splash, waits for the service if needed
        /// and registers for service stops. It then applies the update lock and chooses the first
        /// page: a toast-requested page, the privacy notice or the dashboard.
        /// </summary>
        protected override async void OnActivate()
        {
            // Subscribing here makes both Handle overloads receive aggregator messages until
            // OnDeactivate unsubscribes.
            _eventAggregator.Subscribe(this);
            
            _Logger.Info("################################Starting the App & Showing Splash Screen###############################");

            // The splash fades out over 200 ms, whichever page or overlay comes next.
            SplashSingleton.Instance.Splash.Close(new TimeSpan(0, 0, 0, 0, 200));

            // The constructor has already run CheckDoUiRunningMode, so ServiceNotRunning here
            // means the service is installed but stopped.
            if (UiRunningMode.ServiceNotRunning == _doUiRunningMode)
            {
                DisplayUiLoadingServiceOverlay();

                // Wait at most 2 min, if it doesn't launch, exit the app
                await ServiceHelper.MonitorServiceStartAsync("RalveZa", TimeSpan.FromMinutes(2));

                // After the wait, the mode is checked again. A running service gives Normal or
                // HeadlessMode; a service that is still stopped gives the not-running overlay.
                CheckDoUiRunningMode();

                // First-launch onboarding was skipped while the mode was not Normal. The binding
                // is told to read OnboardingView again, which may create the onboarding now.
                NotifyOfPropertyChange(() => OnboardingView);
            }

            // Registered after any start wait, so a later stop switches to the not-running overlay
            // through ServiceStopEventHandler.
            ServiceHelper.MonitorServiceStop("RalveZa", ServiceStopEventHandler);

            _mainGrid = (this.GetView() as Window)?.FindName("MainGrid") as Grid; 
            _onBoarding = (this.GetView() as Window)?.FindName("OnboardingView") as ContentControl;
            // While the update prompt is up, the main grid and the onboarding host are disabled so
            // that only the prompt takes input.
            if(UpdateAvailableVisibility)
            {
                _mainGrid.IsEnabled = false;
                _onBoarding.IsEnabled = false;
            }

            // The OnboardingView read just below can itself create the first-launch onboarding. In
            // that case every toast branch and consent branch is skipped.
            var app = Application.Current as App;
            // If onboarding view is visible, skip other launch scenario
            if (OnboardingView == null)
            {
                // Toast flags are checked in a fixed order, and only the first flag that is set is
                // considered. If that branch's plugin is unavailable, control falls through to the
                // normal privacy or dashboard start below instead of returning.
                if (app.ProximityExternalMonitorToastInvoke || app.ProximityWalkAwayLockEnablementAwarenessToastInvoke)
                {
                    if(new ProximitySensorPlugin().IsAvailable)
                    {
                        _pluginService.GetActivatedPlugins();
                        IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(ProximitySensorPluginSettingsViewModel), false);
                        return;
                    }
                }
                else if (app.AnalysisWorkloadCompleteToastInvoke)
                {
                    if (new AnalyticsPlugin().IsAvailable)
                    {
                        _pluginService.GetActivatedPlugins();
                        DisplayWorkloadAnalysisReportView();
                        return;
                    }
                }
                else if (app.AnalysisSystemCompleteToastInvoke)
                {
                    if (new AnalyticsPlugin().IsAvailable)
                    {
                        _pluginService.GetActivatedPlugins();
                        DisplaySystemAnalysisReportView();
                        return;
                    }
                }
                else if (app.PrivacyTutorialToastInvoke)
                {
                    // The two privacy tutorial branches show the tutorial overlay without
                    // navigating to any page, and they return without checking any plugin.
                    DisplayPrivacyTutorialView(true /*standalone*/);
                    return;
                }
                else if (app.PrivacySafeScreenTutorialToastInvoke)
                {
                    DisplayPrivacySafeScreenTutorialView(true /*standalone*/);
                    return;
                }
                else if (app.NetworkBetterScoringToastInvoke)
                {                    
                    if (new NetworkPlugin().IsAvailable)
                    {
                        _pluginService.GetActivatedPlugins();
                        IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(NetworkPluginSettingsViewModel)}");
                        return;
                    }
                }
                try
                {
                    var isConsentGiven = ApplicationData.Current.LocalSettings.Values["PrivacyConsentGiven"] as string;
                    // Consent is asked for only in Normal mode when no consent value is stored.
                    // When the telemetry service reports its state as locked, the notice is
                    // skipped and the dashboard opens directly.
                    if (DoUiRunningMode == UiRunningMode.Normal && string.IsNullOrEmpty(isConsentGiven))
                    {
                        var telemetryService = new TelemetryService();
                        telemetryService.InitValues();
                       
                        if (!telemetryService.StateLocked)
                        {
                            // Prompt user with privacy notice if PrivacyConsentGiven was not set.
                            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(PrivacyNoticeViewModel), false);
                        }
                        else
                        {
                            // when Privacy is locked by system administrator - despite user isn't asked for consent, dashboard should eventually be loaded.
                            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
                        }
                    }
                    else
                    {
                        IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
                    }

                    // The feedback counter advances only when a consent value is stored, feedback
                    // has not been given and the shell is not headless. On the seventh such launch
                    // the feedback overlay appears and the counter restarts. For example, a stored
                    // 6 becomes 7, the overlay is shown and 0 is stored.
                    if (!FeedbackGiven && !string.IsNullOrEmpty(isConsentGiven) && DoUiRunningMode != UiRunningMode.HeadlessMode)
                    {
                        LaunchCount++;
                        if (LaunchCount == 7)
                        {
                            DisplayFeedbackOverlay();
                            LaunchCount = 0;
                        }
                    }
                }
                catch
                {
                    // Any failure while reading settings or initialising telemetry falls back to
                    // the dashboard.
                    _Logger.Error("Can not get PrivacyConsentGiven setting");
                    IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
                }
            }
            //If it is proximity sensor feature and onboarding loaded view,
            //then skip onboarding view, don't logic.
            else if (app.OnBoardingNotCompleteToastInvoke)
            {
                _Logger.Info("OnBoarding view is shown by Proximity Sensor enabled and on boarding not complete toast");
            }

            // The KeyDown handler is attached only when onboarding is showing at this point of
            // activation.
            if(OnboardingView != null)
            {
                Window win;
                if ((win = this.GetView() as Window) != null)
                {
                    _Logger.Info("Has onboarding view, register a event to cope with ALT+F4");
                    win.KeyDown += new KeyEventHandler(OnWindowKeyDown); 
                }
            }
        }

        /// <summary>
        /// WPF reports Alt+F4 as Key.System with SystemKey F4. When onboarding is up and no page is
        /// active, this records that onboarding is finished and closes the app, the same path as
        /// the CloseOnboardingAndApp message.
        /// </summary>
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if(this.OnboardingView == null)
            {
                return;
            }

            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                if(this.ActiveItem == null)
                {
                    _Logger.Info("Alt+F4 on OnboardingViewModel, set onboarding flag and close app");
                    this.CloseOnboardingViewAndApp();
                }                
            }
        }

        /// <summary>
        /// Resets the window to its ideal size and makes this shell's window
        /// Application.Current.MainWindow. CloseApp, MinimizeApp and BringToForeground act on that
        /// window.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            ResizeWindowBasedOnCurrentScreen();
            Application.Current.MainWindow = (System.Windows.Window)this.GetView();
        }

        /// <summary>
        /// Unsubscribing pairs with the Subscribe at the top of OnActivate, so a deactivated shell
        /// stops receiving messages.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _eventAggregator.Unsubscribe(this);
            base.OnDeactivate(close);
        }
        /// <summary>
        /// Called by the service-stop monitor registered in OnActivate. The static lock makes
        /// overlapping calls take turns.
        /// </summary>
        private void ServiceStopEventHandler()
        {
            lock (_handleServiceStopLocker)
            {
                DisplayUiServiceNotRunningOverlay();
            }
        }

        /// <summary>
        /// Removes the static system event handlers first. It then closes the splash at once, with
        /// no fade, if it still exists, and finally closes the main window.
        /// </summary>
        private void CloseApp()
        {
            // Removal with a newly built delegate works because delegates compare equal when they
            // share the same target and method.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEventsOnDisplaySettingsChanged);
            SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
            SplashSingleton.Instance?.Splash?.Close(new TimeSpan(0));
            Application.Current.MainWindow?.Close();
            _Logger.Info("######################Application Closed Normally##########################");
        }

        /// <summary>
        /// Collapses the options menu before minimizing, so the menu is closed when the window is
        /// restored.
        /// </summary>
        private void MinimizeApp()
        {
            HideOptionsMenu();
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            _Logger.Info("******** Application Minimized");
        }

        /// <summary>
        /// Dispatches plain string commands published on the event aggregator. Strings without a
        /// case are ignored. Most cases only log and call one method, so the behaviour lives in the
        /// methods they name.
        /// </summary>
        public void Handle(string message)
        {
            switch (message)
            {
                case "CloseApp":
                    CloseApp();
                    break;
                case "EnableCaptionBar":
                    CaptionBarActive = true;
                    break;
                case "DisableCaptionBar":
                    CaptionBarActive = false;
                    break;
                case "BringToForeground":
                    BringToForeground();
                    break;
                case "AppPerfLearnOptimizeInfo":
                    DisplayAppPerfLearnOptimizeInfo();
                    break;
                case "IuasServiceMissingMsg":
                    DisplayIuasMissingMessage();
                    break;
                case "GenericErrorMsg":
                    _Logger.Info("******** Display Generic Error message");
                    // The headless check is skipped so that a running service gives Normal.
                    // DisplayGenericErrorMessage needs Normal before it switches to GenericError.
                    CheckDoUiRunningMode(false);
                    DisplayGenericErrorMessage();
                    break;
                case "AppPerformanceDataChanged":
                    OnAppPerformanceDataChanged();
                    break;
                case "SnoozeTimerExpired":
                    OnSnoozeTimerExpired();
                    break;
                case "AnalyticsDataChanged":
                    OnAnalyticsDataChanged();
                    break;
                case "StartWaitMfu":
                    DisplayUiWaitOverlay(UiWaitMode.MfuLoading);
                    break;
                case "StartWaitPerfAppLoad":
                    DisplayUiWaitOverlay(UiWaitMode.PerfAppsLoading);
                    break;
                case "StartWaitGeneric":
                    DisplayUiWaitOverlay(UiWaitMode.GenericWait);
                    break;
                case "StopWait":
                    HideUiWaitOverlay();
                    break;
                case "DisplayGenericUiErrorOverlay":
                    // The mode is checked again only from Normal or processing. If the service has
                    // stopped meanwhile, the not-running overlay is set, and DisplayUiErrorOverlay
                    // will not replace it.
                    if (UiRunningMode.Normal == DoUiRunningMode || UiRunningMode.ProcesingInProgress == DoUiRunningMode)
                    {
                        CheckDoUiRunningMode(false);
                    }
                    _Logger.Info("******** Display Unrecoverable error");
                    DisplayUiErrorOverlay();
                    break;
                case "DisplayOnboarding":
                    _Logger.Info("******** Display Onboarding View");
                    DisplayOnboardingView();
                    break;
                case "CloseOnboarding":
                    _Logger.Info("******** Closing Onboarding View");
                    CloseOnboardingView();
                    break;
                case "CloseOnboardingAndApp":
                    _Logger.Info("******** Closing Onboarding View (set onboarding flag) and close app");
                    CloseOnboardingViewAndApp();
                    break;
                case "ClosePrivacyNotice":
                    _Logger.Info("******** Closing Privacy Notice View");
                    ClosePrivacyNoticeView();
                    break;
                case "GoToProximityExternalScreenSetting":
                    _Logger.Info("******** Go to Proximity External Screen Setting page");
                    GoToProximityExternalScreenSetting();
                    break;
                case "PresenceDetectionSecondaryScreen":
                    _Logger.Info("******** Navigating to Presence Detection Secondary Screen");
                    NavigateToPresenceDetectionSecondaryScreen();
                    break;
                case "DisplayWorkloadAnalysisReportView":
                    _Logger.Info("******** Display Workload Report View");
                    DisplayWorkloadAnalysisReportView();
                    break;
                case "DisplayPrivacyTutorialView":
                    _Logger.Info("******** Display Privacy Tutorial View");
                    DisplayPrivacyTutorialView();
                    break;
                case "DisplayPrivacyTutorialViewFromSuggestion":
                    _Logger.Info("******** Display Privacy Tutorial View from suggestion click");
                    DisplayPrivacyTutorialView(false, true);
                    break;
                case "DisplayProximitySensorTutorialView":
                    _Logger.Info("******** Display Privacy Tutorial View");
                    DisplayProximitySensorTutorialView();
                    break;
                case "DisplayPrivacySafeScreenTutorialView":
                    _Logger.Info("******** Display Privacy Safe Screen Tutorial View");
                    DisplayPrivacySafeScreenTutorialView();
                    break;
                case "DisplayPrivacySafeScreenTutorialViewFromSuggestion":
                    _Logger.Info("******** Display Privacy Safe Screen Tutorial View from suggestion click");
                    DisplayPrivacySafeScreenTutorialView(false, true);
                    break;
                case "DisplaySystemAnalysisReportView":
                    _Logger.Info("******** Display system Report View");
                    DisplaySystemAnalysisReportView();
                    break;
                case "CloseTutorialView":
                    _Logger.Info("******** Close tutorial view");
                    CloseTutorial();
                    break;
                case "DisplayNetworkSettingPage":
                    _Logger.Info("******** Display Network Setting Page");
                    IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(NetworkPluginSettingsViewModel)}");
                    break;
                case "MinimizeApp":
                    _Logger.Info("******** Minimize app");
                    MinimizeApp();
                    break;
                case "GoToProximityWalkAwayLockSetting":
                    _Logger.Info("******** Go to Proximity Walk Away Lock Setting page");
                    GoToProximityWalkAwayLockSetting();
                    break;
            }
        }

        /// <summary>
        /// Returns false when Application.Current is not the App type; otherwise the App decides.
        /// </summary>
        private bool CheckHeadlessMode()
        {
            var app = Application.Current as App;
            if (app == null)
            {
                return false;
            }
            return app.CheckHeadlessMode();
        }

        /// <summary>
        /// Derives the mode from the service state. Not installed gives the missing-service
        /// overlay, and installed but stopped gives the not-running overlay. A running service
        /// gives HeadlessMode when CheckITMode is true and the app reports headless, otherwise
        /// Normal.
        /// </summary>
        protected void CheckDoUiRunningMode(bool CheckITMode = true)
        {
            if (ServiceHelper.IsServiceAvailable("RalveZa"))
            {
                if (ServiceHelper.IsServiceRunning("RalveZa"))
                {
                    if (CheckITMode && CheckHeadlessMode())
                    {
                        DoUiRunningMode = UiRunningMode.HeadlessMode;
                    }
                    else
                    {
                        DoUiRunningMode = UiRunningMode.Normal;
                    }
                }
                else
                {
                    DisplayUiServiceNotRunningOverlay();
                }
            }
            else
            {
                DisplayUiMissingServiceOverlay();
            }
        }

        /// <summary>
        /// Replaces any current onboarding instance and starts it at the Welcome page; the setter
        /// switches the mode to Onboarding.
        /// </summary>
        public void DisplayOnboardingView()
        {
            OnboardingView = IoC.GetInstance(typeof(OnboardingViewModel), null) as OnboardingViewModel;
            OnboardingView.Init((int)OnboardingViewModel.PageIndex.Welcome);
        }

        /// <summary>
        /// Leaving the privacy notice goes to the dashboard, which also empties the back history.
        /// </summary>
        public void ClosePrivacyNoticeView()
        {
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }

        /// <summary>
        /// Finishing onboarding records the completion flags and clears the view, which puts the
        /// mode back to Normal. It then shows the privacy notice unless the telemetry state is
        /// locked, in which case the dashboard opens.
        /// </summary>
        public void CloseOnboardingView()
        {
            SetOnBoardingCompletedFlag();
            OnboardingView = null;

            var telemetryService = new TelemetryService();
            telemetryService.InitValues();
            if (!telemetryService.StateLocked)
            {
                // Prompt user with privacy notice if PrivacyConsentGiven was not set.
                IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(PrivacyNoticeViewModel), false);
            }
            else
            {
                // when Privacy is locked by system administrator - despite user isn't asked for consent, dashboard should eventually be loaded.
                IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
            }
        }

        /// <summary>
        /// Same completion recording as CloseOnboardingView, but it closes the app instead of
        /// navigating.
        /// </summary>
        public void CloseOnboardingViewAndApp()
        {
            SetOnBoardingCompletedFlag();
            OnboardingView = null;
            CloseApp();
        }

        /// <summary>
        /// A wait overlay starts only from Normal, so it does not replace an error, service,
        /// onboarding or tutorial overlay. The wait text is raised after DoUiWaitMode changes
        /// because that text is computed from it.
        /// </summary>
        public void DisplayUiWaitOverlay(UiWaitMode waitMode)
        {
            if (DoUiRunningMode != UiRunningMode.Normal)
            {
                return;
            }

            DoUiWaitMode = waitMode;
            DoUiRunningMode = UiRunningMode.ProcesingInProgress;
            NotifyOfPropertyChange(() => WaitOverlayText);
        }

        /// <summary>
        /// Only a processing state is cleared. StopWait therefore leaves alone any error or service
        /// overlay that took the place of the wait.
        /// </summary>
        public void HideUiWaitOverlay()
        {
            if (UiRunningMode.ProcesingInProgress == _doUiRunningMode)
            {
                DoUiRunningMode = UiRunningMode.Normal;
            }
        }

        /// <summary>
        /// After this succeeds, the DoUiRunningMode setter refuses every further change, so the
        /// error overlay is final for this shell.
        /// </summary>
        public void DisplayUiErrorOverlay()
        {
            // If another state has been deemed more appropriate - don't overwrite it 
            if (UiRunningMode.ServiceMissing != DoUiRunningMode
                 && UiRunningMode.ServiceNotRunning != DoUiRunningMode)
            {
                DoUiOverlayErrString = Resources.Message_LaunchUIError;
                DoUiRunningMode = UiRunningMode.UnrecoverableUiIssue;
                DoUiOverlayStrWidth = 500;
            }
        }

        /// <summary>
        /// Shown while OnActivate waits up to two minutes for the service to start.
        /// </summary>
        public void DisplayUiLoadingServiceOverlay()
        {
            DoUiRunningMode = UiRunningMode.ServiceLoading;
            DoUiOverlayErrString = Resources.Message_ServiceLoading_DO;
            DoUiOverlayStrWidth = 448;
        }

        public void DisplayUiMissingServiceOverlay()
        {
            DoUiRunningMode = UiRunningMode.ServiceMissing;
            DoUiOverlayErrString = Resources.Message_ServiceMissing_DO;
            DoUiOverlayStrWidth = 448;
        }

        public void DisplayUiServiceNotRunningOverlay()
        {
            DoUiRunningMode = UiRunningMode.ServiceNotRunning;
            DoUiOverlayErrString = Resources.Message_ServiceNotRunning_DO;
            DoUiOverlayStrWidth = 448;
        }

        /// <summary>
        /// Setting null returns the mode to Normal through the setter before the notice is raised.
        /// </summary>
        public void CloseTutorial()
        {
            TutorialView = null;
            NotifyOfPropertyChange(() => TutorialView);
        }

        /// <summary>
        /// Used by CheckIfNeedRedirect when the analytics dependency reports Unavailable.
        /// </summary>
        public void DisplayUiMissingDependentSoftwareOverlay()
        {
            DoUiRunningMode = UiRunningMode.MissingDependentSoftware;
            DoUiOverlayErrString = Resources.Message_MissingDependentSoftware;
            DoUiOverlayStrWidth = 448;
        }

        /// <summary>
        /// Used by CheckIfNeedRedirect while the analytics dependency is Initializing.
        /// OnAnalyticsDataChanged leaves this overlay once the status becomes Connected.
        /// </summary>
        public void DisplayUiWaitDDVInitializingOverlay()
        {
            DoUiRunningMode = UiRunningMode.WaitDDVInitializing;
            DoUiOverlayErrString = Resources.Message_AnalyticsPluginNotInitialized;
            DoUiOverlayStrWidth = 448;
        }

        public void NavigateToPresenceDetectionSecondaryScreen()
        {
            var app = Application.Current as App;
            // The App flag is set before the deep link, so it is already in place when the
            // proximity settings page is created.
            app.ScrollDownToSpecialUseCases = true;
            IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(ProximitySensorPluginSettingsViewModel)}");
        }

        /// <summary>
        /// This message replaces only Normal mode. Its OK handler returns to Normal and to the
        /// dashboard.
        /// </summary>
        public void DisplayIuasMissingMessage()
        {
            if (UiRunningMode.Normal == DoUiRunningMode)
            {
                _Logger.Info("Display IUAS missing message");
                DoUiRunningMode = UiRunningMode.IuasServiceMissing;
            }
        }

        /// <summary>
        /// Leaves the missing-service message and starts again from the dashboard.
        /// </summary>
        public void IuasMissingMessage_OK_Click(object sender, EventArgs e)
        {
            DoUiRunningMode = UiRunningMode.Normal;
            _Logger.Info("IUAS Missing message OK clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }

        /// <summary>
        /// Like the missing-service message, this only replaces Normal mode. Callers in Handle
        /// switch the mode to Normal first where the service allows it.
        /// </summary>
        public void DisplayGenericErrorMessage()
        {
            if (UiRunningMode.Normal == DoUiRunningMode)
            {
                _Logger.Info("Display Generic Error message");
                DoUiRunningMode = UiRunningMode.GenericError;
            }
        }

        public void GenericErrorMessage_OK_Click(object sender, EventArgs e)
        {
            DoUiRunningMode = UiRunningMode.Normal;
            _Logger.Info("Generic error message OK clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }

        /// <summary>
        /// The overlay is left through AppPerfLearnOptimize_OK_Click, which goes back to the
        /// previous page.
        /// </summary>
        public void DisplayAppPerfLearnOptimizeInfo()
        {
            DoUiRunningMode = UiRunningMode.AppPerf_LearnOptimize_Info;
        }

        /// <summary>
        /// Shown from OnActivate on the seventh counted launch. Feedback_Click or
        /// Feedback_NotNow_Click closes it.
        /// </summary>
        public void DisplayFeedbackOverlay()
        {
            DoUiRunningMode = UiRunningMode.Feedback;
        }

        public void AppPerfLearnOptimize_OK_Click(object sender, EventArgs e)
        {
            _Logger.Info("App Perf learning OK button clicked");
            DoUiRunningMode = UiRunningMode.Normal;
            // Returns to the previous page from the back history rather than to a fixed page.
            IoC.Get<IActiveItemNavigationService>()?.GoBack();
        }

        /// <summary>
        /// Display setting changes reset the window to its ideal size.
        /// </summary>
        private void SystemEventsOnDisplaySettingsChanged(object sender, EventArgs e)
        {
            ResizeWindowBasedOnCurrentScreen();
        }

        public void Close_Click(object sender, RoutedEventArgs e)
        {
            _Logger.Info("App Close button clicked");
            CloseApp();
        }

        public void Minimize_Click(object sender, RoutedEventArgs e)
        {
            _Logger.Info("App Minimize button clicked");
            MinimizeApp();
        }

        /// <summary>
        /// Goes through IsMenuVisible, so a visible menu animates closed.
        /// </summary>
        private void HideOptionsMenu()
        {
            IsMenuVisible = false;
        }

        /// <summary>
        /// The setter stores the value without a notice of its own and raises only
        /// CaptionBarBackground, the value that depends on it.
        /// </summary>
        public bool CaptionBarActive
        {
            get
            {
                return _captionBarActive;
            }

            set
            {
                _captionBarActive = value;
                NotifyOfPropertyChange(() => CaptionBarBackground);
            }
        }

        /// <summary>
        /// Picks the header brush in order of precedence. High contrast comes first, then an active
        /// caption bar. Next comes the black gradient for a plugin page whose view has an active
        /// caption. Otherwise the solid header brush is used.
        /// </summary>
        public Brush CaptionBarBackground
        {
            get
            {
                if (SystemParameters.HighContrast)
                {
                    return (Brush)Application.Current.FindResource("GradientBlueBrush");
                }
                else if (CaptionBarActive)
                {
                    return (Brush)Application.Current.FindResource("GradientBlueBrush");
                }
                else
                {
                    // A page that is not a BaseViewModel, or no page at all, falls through to the
                    // solid brush.
                    var instance = ActiveItem as BaseViewModel;
                    if (instance != null)
                    {
                        bool captionVisible = instance.ViewHasActiveCaption;
                        bool nonPluginView = instance.IsNonPluginView;
                        if (captionVisible && !nonPluginView)
                        {
                            return (Brush)Application.Current.FindResource("GradientBlackBrush");
                        }
                    }

                    return (Brush)Application.Current.FindResource("SolidHeaderBrush");
                }
            }
        }

        public void About_Click(object sender, RoutedEventArgs e)
        {
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AboutViewModel), false);
        }

        /// <summary>
        /// Opens the user guide address with the default handler; the launch result is not checked.
        /// </summary>
        public async void UserGuide()
        {
            await Launcher.LaunchUriAsync(new Uri("https://support.example/product-support/optimizer/docs"));
        }

        /// <summary>
        /// Stores the current UTC time in the PerformanceFeed container as the time the feed was
        /// read. A missing container or a failed write is ignored, and navigation still happens.
        /// </summary>
        public void ActivityFeed_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ApplicationData.Current.LocalSettings.Containers["PerformanceFeed"].Values["PerformanceFeedReadTimestampKey"] = DateTime.Now.ToUniversalTime().ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
            }

            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(PerformanceFeedViewModel), false);
        }

        public void Preferences_Click(object sender, RoutedEventArgs e)
        {
            _Logger.Info("Preferences Clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(PreferencesViewModel), false);
        }

        /// <summary>
        /// Opens the feedback survey through the shell with a language id, the app's assembly
        /// version and the system model. It then marks feedback as given, which stops the launch
        /// counter in OnActivate, sends click telemetry, and returns to Normal mode and the
        /// dashboard.
        /// </summary>
        public void Feedback_Click(object sender, RoutedEventArgs e)
        {
            // For fr-CA the prefix fr is found. For zh-TW the prefix zh is not in the map, so the
            // full name zh-TW is used. For it-IT neither is present, so the en entry is used.
            var language = CultureInfo.CurrentCulture.Name.Split('-')[0]; //We want two letter culture only
            int lID;
            if (_languageCodeLIDMap.ContainsKey(language))
            {
                lID = _languageCodeLIDMap[language];
            }
            else if (_languageCodeLIDMap.ContainsKey(CultureInfo.CurrentCulture.Name))
            {
                lID = _languageCodeLIDMap[CultureInfo.CurrentCulture.Name];
            }
            else
            {
                lID = _languageCodeLIDMap["en"];
            }
            // The format arguments are, in order, the language id, the executing assembly's
            // version and the system model text.
            string url = string.Format("https://collect.iperceptions.com/?lID={0}&rn=SURVEY_ID&vm=1&pID=5&hs1=102214&hs2=102226&uni=1&siteID=1&am=true&referrer=Application&sdfc=SURVEY_KEY&source=102226&hv1=App_Name~RalveZa&hv2=App_Version~{1}&hv3=System_Model~Vendor%20{2}"
                            , lID
                            , System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()
                            , PlatformHelper.GetSystemModel());
            // UseShellExecute lets the shell open the address with its registered handler instead
            // of treating it as an executable path.
            Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });
            FeedbackGiven = true;
            // Telemetry records the click with the automation ids of the shell view and of the
            // clicked control.
            TelemetryService.SendGuiEvent(AutomationProperties.GetAutomationId(this.GetView() as UIElement), AutomationProperties.GetAutomationId(sender as DependencyObject), TelemetryService.ControlAction.Click);
            DoUiRunningMode = UiRunningMode.Normal;
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }

        /// <summary>
        /// The disclaimer page shows until a BetaDisclaimer value exists in local settings; after
        /// that the beta features page opens directly. A failed read is logged and treated as no
        /// value.
        /// </summary>
        public void Beta_Click(object sender, RoutedEventArgs e)
        {
            var disclaimer = "";
            try
            {
                disclaimer = App.LocalSettings.Values["BetaDisclaimer"] as string;
            }
            catch (Exception ex)
            {
                _Logger.Info("unable to get BetaDisclaimer config value", ex);
            }
            if (String.IsNullOrEmpty(disclaimer))
            {
                IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(BetaDisclaimerViewModel), false);
            }
            else
            {
                IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(BetaFeaturesViewModel), false);
            }
        }

        /// <summary>
        /// Closes the feedback overlay without marking feedback as given. The counter, already
        /// reset to 0 in OnActivate, counts toward another prompt seven launches later.
        /// </summary>
        public void Feedback_NotNow_Click(object sender, RoutedEventArgs e)
        {
            DoUiRunningMode = UiRunningMode.Normal;
            TelemetryService.SendGuiEvent(AutomationProperties.GetAutomationId(this.GetView() as UIElement), AutomationProperties.GetAutomationId(sender as DependencyObject), TelemetryService.ControlAction.Click);
            _Logger.Info("Feedback Not now clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }

        public void GoBack_Click(object sender, RoutedEventArgs e)
        {
            IoC.Get<IActiveItemNavigationService>()?.GoBack();
        }

        /// <summary>
        /// Chooses the tutorial that matches the active plugin settings page. For any other page,
        /// TutorialView keeps its previous value and only the notice is raised.
        /// </summary>
        public void HowDoesItWork_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveItem is NetworkPluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(NetworkTutorialViewModel), null) as NetworkTutorialViewModel;
            else if (ActiveItem is AnalyticsPluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(AnalyticsTutorialViewModel), null) as AnalyticsTutorialViewModel;
            else if (ActiveItem is AppPerformancePluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(ApplicationTutorialViewModel), null) as ApplicationTutorialViewModel;
            else if (ActiveItem is AudioPluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(AudioTutorialViewModel), null) as AudioTutorialViewModel;
            else if (ActiveItem is ProximitySensorPluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(PresenceDetectionTutorialViewModel), null) as PresenceDetectionTutorialViewModel;
            else if (ActiveItem is SmartPowerPluginSettingsViewModel)
                TutorialView = IoC.GetInstance(typeof(PowerTutorialViewModel), null) as PowerTutorialViewModel;

            NotifyOfPropertyChange(() => TutorialView);
        }

        /// <summary>
        /// Hovering moves keyboard focus to the button.
        /// </summary>
        public void HowDoesItWork_MouseEnter(Object sender, RoutedEventArgs e)
        {
            (sender as Button).Focus();
        }

        /// <summary>
        /// App performance changes refresh the app performance page if it is active, or reload the
        /// dashboard if that is active.
        /// </summary>
        private void OnAppPerformanceDataChanged()
        {
            RefreshViewModelIfItIsCurrentActive<AppPerformancePluginSettingsViewModel>();
            RefreshViewModelIfItIsCurrentActive<DashboardViewModel>();
        }

        /// <summary>
        /// A snooze expiry refreshes the proximity settings page only if that page is active.
        /// </summary>
        private void OnSnoozeTimerExpired()
        {
            _Logger.Info("OnSnooze timer expired, refresh");
            RefreshViewModelIfItIsCurrentActive<ProximitySensorPluginSettingsViewModel>();
        }

        /// <summary>
        /// While the dependency-initializing overlay is up, a Connected status ends it and opens
        /// the analytics page. In any other mode, the analytics page is refreshed if it is active.
        /// </summary>
        private void OnAnalyticsDataChanged()
        {
            if (DoUiRunningMode == UiRunningMode.WaitDDVInitializing)
            {
                if (AnalyticsService.GetDdvStatus() == DdvStatus.Connected)
                {
                    DoUiRunningMode = UiRunningMode.Normal;
                    IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AnalyticsPluginSettingsViewModel), false);
                }
            }
            else
            {
                RefreshViewModelIfItIsCurrentActive<AnalyticsPluginSettingsViewModel>();
            }
        }

        /// <summary>
        /// Acts only when the active page is of type T. The dashboard is replaced by a new
        /// instance; any other page only raises its property notices again.
        /// </summary>
        private void RefreshViewModelIfItIsCurrentActive<T>()
        {
            if (ActiveItem == null)
            {
                return;
            }
            if (ActiveItem is T)
            {
                if (ActiveItem is DashboardViewModel)
                {
                    ReloadViewModelIfItIsCurrentActive(typeof(DashboardViewModel));
                }
                // For everything else, just refresh...
                else
                {
                    ActiveItem.Refresh();
                }
            }
        }

        /// <summary>
        /// Replaces the active page with a new instance when its exact type matches, so subclasses
        /// do not match. The back history and header flags stay as they are. Returns whether a
        /// reload happened.
        /// </summary>
        private bool ReloadViewModelIfItIsCurrentActive(Type viewModelType)
        {
            if (ActiveItem == null)
            {
                return false;
            }

            if (ActiveItem.GetType() == viewModelType)
            {
                BaseViewModel screen = IoC.GetInstance(viewModelType, null) as BaseViewModel;
                ActivateItem(screen);
                _Logger.Info("Reload ViewModel: " + viewModelType.Name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the same toast flag that OnActivate checks for a toast launch, then deep-links
        /// through the dashboard to the proximity settings page.
        /// </summary>
        private void GoToProximityExternalScreenSetting()
        {
            var app = Application.Current as App;
            if (app != null)
            {
                app.ProximityExternalMonitorToastInvoke = true;
                IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(ProximitySensorPluginSettingsViewModel)}");
            }
        }

        private void GoToProximityWalkAwayLockSetting()
        {
            var app = Application.Current as App;
            if (app != null)
            {
                app.ProximityWalkAwayLockEnablementAwarenessToastInvoke = true;
                IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(ProximitySensorPluginSettingsViewModel)}");
            }
        }

        private void DisplayWorkloadAnalysisReportView()
        {
            //When user clicks on the notification, navigate to Workload Report
            //Also the notification is disappearing from the activity center
            WithdrawToast("AnalysisWorkloadComplete");
            // The three-segment path leaves the dashboard and the analytics settings page in the
            // back history, so GoBack returns to the analytics settings page.
            IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(AnalyticsPluginSettingsViewModel)}/{nameof(AnalyticsWorkloadReportViewModel)}");
        }

        private void DisplaySystemAnalysisReportView()
        {
            //When user clicks on the notification, navigate to System Reports
            //Also the notification is disappearing from the activity center
            WithdrawToast("SystemAnalysisComplete");
            // The report page reads the shared SelectedReportIndex, so this deep link also serves
            // Next and Previous, rebuilding the page for the new index.
            IoC.Get<IActiveItemNavigationService>()?.NavigateByDeepLink($"{nameof(DashboardViewModel)}/{nameof(AnalyticsPluginSettingsViewModel)}/{nameof(AnalyticsSystemReportViewModel)}");
        }

        /// <summary>
        /// Creates a fresh privacy tutorial. When it is launched from a suggestion, the tutorial is
        /// set up for that before it is shown.
        /// </summary>
        private void DisplayPrivacyTutorialView(bool isStandAlone = false, bool isLaunchedFromSuggestion = false)
        {
            _Logger.Info($"DisplayPrivacyTutorialView");
            var tutorialVM = IoC.GetInstance(typeof(PrivacyTutorialViewModel), null) as PrivacyTutorialViewModel;
            if (isLaunchedFromSuggestion)
            {
                tutorialVM.SetPropertiesForSuggestionLaunch();
            }
            TutorialView = tutorialVM;
            NotifyOfPropertyChange(()=>TutorialView);
        }

        /// <summary>
        /// Creates a fresh presence detection tutorial and shows it as the tutorial overlay.
        /// </summary>
        private void DisplayProximitySensorTutorialView(bool isStandAlone = false)
        {
            _Logger.Info($"DisplayProximitySensorTutorialView");
            var tutorialVM = IoC.GetInstance(typeof(PresenceDetectionTutorialViewModel), null) as PresenceDetectionTutorialViewModel;
            TutorialView = tutorialVM;
            NotifyOfPropertyChange(() => TutorialView);
        }

        private void DisplayPrivacySafeScreenTutorialView(bool isStandAlone = false, bool isLaunchedFromSuggestion = false)
        {
            _Logger.Info($"DisplayPrivacySafeScreenTutorialView");
            var tutorialVM = IoC.GetInstance(typeof(PrivacySafeScreenTutorialViewModel), null) as PrivacySafeScreenTutorialViewModel;
            if (isLaunchedFromSuggestion)
            {
                tutorialVM.SetPropertiesForSuggestionLaunch();
            }
            TutorialView = tutorialVM;
            NotifyOfPropertyChange(() => TutorialView);
        }

        /// <summary>
        /// Removes the delivered toast with this tag, in the group used here, from the app's
        /// notification history. Any exception is swallowed.
        /// </summary>
        private void WithdrawToast(string toastFriendlyName)
        {
            _Logger.Info($"WithdrawToast from UI, friendlyName: {toastFriendlyName}");

            try
            {
                DesktopNotificationManager.History.Remove(toastFriendlyName, "ralveza");
            }
            catch { }
        }

        /// <summary>
        /// Restores a minimized or hidden window first, then activates it. Turning Topmost on and
        /// then off raises the window above others without leaving it pinned.
        /// </summary>
        private void BringToForeground()
        {
            Window window = System.Windows.Application.Current.MainWindow;
            if (window.WindowState == WindowState.Minimized || window.Visibility == Visibility.Hidden)
            {
                window.Show();
                window.WindowState = WindowState.Normal;
            }

            // According to some sources these steps gurantee that an app will be brought to foreground.
            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
             window.Focus();
        }

        /// <summary>
        /// Lets the borderless window be dragged. DragMove throws InvalidOperationException unless
        /// the left button is down, hence the button-state check and the catch.
        /// </summary>
        public void AppViewMove(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    Window app = (Window)sender;
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        app.DragMove();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public void AppLocationChanged(object sender, EventArgs e)
        {
            // Resizing is deferred by 250 ms through EventDelayHelper rather than run on every
            // location change.
            EventDelayHelper.DelayEvent(ResizeWindowBasedOnCurrentScreen, TimeSpan.FromMilliseconds(250));
        }

        /// <summary>
        /// Runs on mouse presses at window level. It sends a HandleGlobalPreviewMouseDn message
        /// when the audio settings view is the shown content. It hides the options menu when the
        /// pointer is not over it.
        /// </summary>
        public void AppHideOptionsMenu(object sender, EventArgs e)
        {
            var view = sender as ShellView;

            var activePluginType = view?.ActiveItem?.Content?.GetType();
            if (activePluginType == typeof(AudioPluginSettingsView))
            {
                _eventAggregator?.PublishOnUIThread(new HandleGlobalPreviewMouseDn());
            }

            // Comparing with false handles nulls. A missing view or menu gives null, which is not
            // equal to false, so the menu is left as it is.
            if (false == view?.OptionsMenu?.IsMouseOver)
            {
                HideOptionsMenu();
            }
        }

        public void UiOverlay_ExitClick(object sender, EventArgs e)
        {
            _Logger.Info("Overlay Exit clicked, App Closing");
            CloseApp();
        }

        /// <summary>
        /// Opens the dependent-software link, then goes to the dashboard, whose navigation puts the
        /// mode back to Normal unless the shell is headless.
        /// </summary>
        public void UiOverlay_GoToDependentSoftwareClick(object sender, EventArgs e)
        {
            Process.Start(Resources.DependentSoftware_Link);
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(DashboardViewModel), false);
        }
        
        /// <summary>
        /// Moving focus to an element with no Tag, or to nothing, closes the menu; elements that
        /// carry a Tag keep it open.
        /// </summary>
        public void OptionsMenu_LostFocus()
        {
            var elem = FocusManager.GetFocusedElement(this.GetView() as DependencyObject) as FrameworkElement;
            if(elem?.Tag == null)
            {
                HideOptionsMenu();
            }
        }

        /// <summary>
        /// Returns the view of a view model that supports activation and is view-aware, otherwise
        /// null.
        /// </summary>
        private object GetWindowFromViewModel(object obj)
        {
            if (!(obj is IActivate))
            {
                return null;
            }

            IViewAware viewAware = obj as IViewAware;
            if (viewAware != null)
            {
                return viewAware.GetView();
            }

            return null;
        }

        /// <summary>
        /// Returns the Windows Forms screen for the given point.
        /// </summary>
        public static System.Windows.Forms.Screen GetCurrentScreen(System.Drawing.Point pt)
        {
            return System.Windows.Forms.Screen.FromPoint(pt);
        }
        
        /// <summary>
        /// The current screen is not consulted: the bound size is set to the fixed ideal values,
        /// and any exception is ignored.
        /// </summary>
        private void ResizeWindowBasedOnCurrentScreen()
        {
            try
            {
                WindowHeight = IdealHeight;
                WindowWidth = IdealWidth;
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Moves to the next report while the index is below the count minus one, then navigates
        /// again so the report page is rebuilt for the new index. For example, with 3 reports,
        /// index 2 stops here.
        /// </summary>
        public void NextReportButton_Click(object sender, EventArgs e)
        {
            _Logger.Info("<-- NextReport Button clicked");
            if (SelectedAnalyticsSystemReportIndex < (AnalyticsSystemReportReportCount - 1))
            {
                SelectedAnalyticsSystemReportIndex = SelectedAnalyticsSystemReportIndex + 1;
                DisplaySystemAnalysisReportView();
            }
        }

        /// <summary>
        /// Index 0 is the lower bound; above it, the previous report is shown the same way.
        /// </summary>
        public void PreviousReportButton_Click(object sender, EventArgs e)
        {
            _Logger.Info("<-- PreviousReport Button clicked");
            if (SelectedAnalyticsSystemReportIndex > 0)
            {
                SelectedAnalyticsSystemReportIndex = SelectedAnalyticsSystemReportIndex - 1;
                DisplaySystemAnalysisReportView();
            }
        }

        /// <summary>
        /// <see cref="IActiveItemNavigationService"/>
        /// </summary>
        /// <param name="type">the <see cref="Type"/> to navigate to</param>
        /// <param name="backPassthrough"></param>
        /// <returns></returns>
        public bool NavigateTo(Type type, bool backPassthrough)
        {
            // Navigation runs in this order. An inactive shell fails, and the analytics redirect
            // takes priority. The same page type is a no-op, and the current page type is pushed
            // unless backPassthrough is true. A new instance then comes from IoC, reaching the
            // dashboard empties history and the old item is closed. Finally the header flags are
            // set and the new page is activated.
            if (!this.IsActive)
                return false;

            // see if we intercept this navigation
            if (CheckIfNeedRedirect(type))
                return true;

            // determine if the active item is null, and try to do the normal thing if so
            if (ActiveItem != null)
            {
                // bail early if we are already on this one
                if (ActiveItem.GetType() == type)
                {
                    return true;
                }

                // don't bother pushing the current one on if they don't want to
                if (!backPassthrough)
                {
                    // With backPassthrough true the current page is not recorded, so GoBack skips
                    // over it.
                    _ScreenStack.Push(ActiveItem.GetType());
                }
            }

            // instantiate the new item
            BaseViewModel newItem = IoC.GetInstance(type, null) as BaseViewModel;
            // A type that IoC cannot build leaves the current page in place, although its type has
            // already been pushed above.
            if (null == newItem)
            {
                return false;
            }

            // make sure if the new item is the Dashboard, that we clear our stack
            if (newItem is DashboardViewModel)
            {
                // The dashboard is the root, so reaching it drops all history. GoBack from the
                // dashboard then only resets the mode.
                _ScreenStack.Clear();
            }

            // in a normal Screen, we could just call "Items.Clear" (as DeactivateItem(null, true) does, but that was
            // causing a usability deficit in the app as it was blanking out the target screen before setting it back to the item we wanted,
            // so to work around that...
            if (this.Items.Count > 0)
            {
                DeactivateItem(this.Items[0], true);
            }

            // update the new item's properties
            UpdateCommonHeaderProperty(newItem);
            // Header flags are applied before this mode reset. HeadlessMode is kept across
            // navigation; any other mode is replaced by Normal, except the locked unrecoverable
            // state.
            if (DoUiRunningMode != UiRunningMode.HeadlessMode)
            {
                DoUiRunningMode = UiRunningMode.Normal;
            }
                

            // activate the new item
            ActivateItem(newItem);
            // The caption brush depends on the active page, so it is raised again after
            // activation.
            NotifyOfPropertyChange("CaptionBarBackground");
            return true;
        }

        /// <summary>
        /// <see cref="IActiveItemNavigationService"/>
        /// </summary>
        /// <returns></returns>
        public bool GoBack()
        {
            // Goes back one step. On the dashboard it only resets the mode, and with empty history
            // it creates a new dashboard. Otherwise it pops the last pushed type, applies the
            // analytics redirect and activates a fresh instance of that type. A redirected type is
            // still consumed from the stack.
            if (!this.IsActive)
                return false;

            // Back from the dashboard stays on it, so the back button there only clears a
            // non-locked overlay.
            if (ActiveItem.GetType() == typeof(DashboardViewModel))
            {
                DoUiRunningMode = UiRunningMode.Normal;
                return true;
            }

            // reinstantiate "Dashboard" if our stack is empty
            if (_ScreenStack.Count == 0)
            {
                // instantiate the new item
                BaseViewModel newItem = IoC.GetInstance(typeof(DashboardViewModel), null) as BaseViewModel;

                // update the new item's properties
                UpdateCommonHeaderProperty(newItem);
                DoUiRunningMode = UiRunningMode.Normal;
                // activate the new item
                ActivateItem(newItem);
                return true;
            }

            // pop off the stack
            Type type = _ScreenStack.Pop();

            // see if we intercept this navigation
            if (CheckIfNeedRedirect(type))
                return true;
            
            // instantiate the new item
            BaseViewModel item = IoC.GetInstance(type, null) as BaseViewModel;

            // update the new item's properties
            UpdateCommonHeaderProperty(item);
            // The mode is reset to Normal without the HeadlessMode check that NavigateTo makes.
            DoUiRunningMode = UiRunningMode.Normal;
            // activate the new item
            ActivateItem(item);
            NotifyOfPropertyChange("CaptionBarBackground");
            return true;
        }

        /// <summary>
        /// <see cref="IActiveItemNavigationService"/>
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool GoBackTo(Type type)
        {
            // Unwinds history to the requested type. Entries above it are discarded and the
            // matching entry is consumed. If the type is not in history, the whole stack is
            // emptied and a fresh instance is still created.
            if (!this.IsActive)
                return false;

            // See if we intecept this navigation
            if (CheckIfNeedRedirect(type))
                return true;

            BaseViewModel item = null;
            if (_ScreenStack.Count > 0)
            {
                // Example, with the stack listed top first as Report, Settings, Dashboard and the
                // target Settings. Report is popped, then Settings matches, is built and is
                // popped. Dashboard is left for a later GoBack.
                while (_ScreenStack.Count > 0)
                {
                    var stackitem = _ScreenStack.Peek();
                    if (stackitem == type)
                    {
                        item = IoC.GetInstance(type, null) as BaseViewModel;
                        if (null != item)
                        {
                            _ScreenStack.Pop();
                            break;
                        }
                    }
                    _ScreenStack.Pop();
                }
            }
            // Reached when history was empty, when the type was not in it, or when IoC could not
            // build it at its stack position.
            if (null == item)
            {
                item = IoC.GetInstance(type, null) as BaseViewModel;
            }

            // update the new item's properties
            UpdateCommonHeaderProperty(item);
            DoUiRunningMode = UiRunningMode.Normal;
            // activate the new item
            ActivateItem(item);
            NotifyOfPropertyChange("CaptionBarBackground");
            return true;
        }

        /// <summary>
        /// <see cref="IActiveItemNavigationService"/>
        /// </summary>
        /// <param name="deepLinkPath"></param>
        /// <returns></returns>
        public bool NavigateByDeepLink(string deepLinkPath)
        {
            // clear our stack (well, don't re-initialize the stack as some sources also hold a reference to this same stack instance)
            _ScreenStack.Clear();

            // Each path segment is resolved as a type in RalveZa.UI.ViewModels and pushed in
            // order, so the last segment ends on top. For example,
            // DashboardViewModel/NetworkPluginSettingsViewModel opens the network settings page
            // and leaves the dashboard as its back target.
            string[] sections = deepLinkPath.Split('/');
            foreach (string s in sections)
            {
                try
                {
                    _ScreenStack.Push(Type.GetType("RalveZa.UI.ViewModels." + s));
                }
                catch (Exception)
                {
                }
            }

            // work with "Dashboard" always on stack as current View
            // this may be overkill, but Pop()/Peek throws InvalidOperationException when empty
            if (_ScreenStack.Count > 0)
            {
                // Popping the last segment makes it the current page, and the analytics redirect
                // applies here too. The remaining segments become the back history.
                Type type = _ScreenStack.Pop();

                // see if we intercept this navigation
                if (CheckIfNeedRedirect(type))
                    return true;

                // instantiate the new item
                BaseViewModel item = IoC.GetInstance(type, null) as BaseViewModel;

                // update the new item's properties
                UpdateCommonHeaderProperty(item);
                DoUiRunningMode = UiRunningMode.Normal;
                // activate the new item
                ActivateItem(item);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the analytics settings page is intercepted. An Unavailable dependency shows the
        /// missing-software overlay, and Initializing shows the wait overlay. In both cases callers
        /// treat the navigation as handled and the current page stays. Any other status or page
        /// type goes ahead.
        /// </summary>
        private bool CheckIfNeedRedirect(Type type)
        {
            if (type == typeof(AnalyticsPluginSettingsViewModel))
            {
                DdvStatus status = AnalyticsService.GetDdvStatus();
                if (status == DdvStatus.Unavailable)
                {
                    DisplayUiMissingDependentSoftwareOverlay();
                    return true;
                }
                else if(status == DdvStatus.Initializing)
                {
                    DisplayUiWaitDDVInitializingOverlay();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the header, back button, window options and caption flags for the page about to be
        /// activated, after closing the options menu. Each group sets only the flags it lists, so
        /// unlisted flags keep the previous page's values. An unknown page type changes nothing but
        /// the menu.
        /// </summary>
        private void UpdateCommonHeaderProperty(BaseViewModel instance)
        {
            IsMenuVisible = false;

            switch (instance)
            {
                case AppPerformancePluginSettingsViewModel _:
                case AudioPluginSettingsViewModel _:
                case AnalyticsPluginSettingsViewModel _:
                case NetworkPluginSettingsViewModel _:
                case ProximitySensorPluginSettingsViewModel _:
                case SmartPowerPluginSettingsViewModel _:
                    // Plugin settings pages get the full header with a back button, the window
                    // options and the active caption bar.
                    IsMainHeaderVisible = true;
                    IsMainHeaderLogoVisible = false;
                    IsMainHeaderBackVisible = true;
                    IsSystemReportCountVisible = false;
                    IsGoBackHeaderVisible = false;
                    IsWindowOptionsVisible = true;
                    IsOptionsToggleVisible = true;
                    CaptionBarActive = true;
                    break;
                case AboutViewModel _:
                case AppPerformanceSelectViewModel _:
                case AppPerfDeleteConfirmationViewModel _:
                case AppPerfScoreViewModel _:
                case AnalyticsWorkloadReportViewModel _:
                case AnalyticsSystemAnalysisConfigureViewModel _:
                case AnalyticsWorkloadAnalysisConfigureViewModel _:                
                case BetaDisclaimerViewModel _:
                case BetaFeaturesViewModel _:
                    // Secondary pages keep the back button but hide the window options and use the
                    // inactive caption. IsOptionsToggleVisible is not set here.
                    IsMainHeaderVisible = true;
                    IsMainHeaderLogoVisible = false;
                    IsMainHeaderBackVisible = true;
                    IsWindowOptionsVisible = false;
                    IsSystemReportCountVisible = false;
                    IsGoBackHeaderVisible = false;
                    CaptionBarActive = false;
                    break;
                case AnalyticsSystemReportViewModel _:
                    // The system report page swaps the main header for the logo and the go-back
                    // header with the report counter. It raises the count again because the count
                    // is computed on each read.
                    IsMainHeaderVisible = false;
                    IsMainHeaderLogoVisible = true;
                    IsMainHeaderBackVisible = false;
                    IsWindowOptionsVisible = false;
                    IsSystemReportCountVisible = true;
                    IsGoBackHeaderVisible = true;
                    // Only this case sets IsInSystemReportPage, and it sets it to true; no case in
                    // this method sets it back to false.
                    IsInSystemReportPage = true;
                    NotifyOfPropertyChange("AnalyticsSystemReportReportCount");
                    break;
                case PreferencesViewModel _:
                case PerformanceFeedViewModel _:
                    IsMainHeaderVisible = true;
                    IsMainHeaderLogoVisible = false;
                    IsMainHeaderBackVisible = true;
                    IsGoBackHeaderVisible = false;
                    IsOptionsToggleVisible = false;
                    CaptionBarActive = false;
                    break;
                case AppPerformanceRebootRequiredViewModel _:
                    // The reboot-required page shows the logo with the go-back header. The caption
                    // and options-toggle flags keep their previous values.
                    IsMainHeaderVisible = false;
                    IsMainHeaderLogoVisible = true;
                    IsMainHeaderBackVisible = false;
                    IsWindowOptionsVisible = false;
                    IsGoBackHeaderVisible = true;
                    break;
                case DashboardViewModel _ :
                    // The dashboard asks for the generic wait overlay. This takes effect only if
                    // the mode is Normal at this point.
                    DisplayUiWaitOverlay(UiWaitMode.GenericWait);
                    IsMainHeaderVisible = true;
                    IsMainHeaderLogoVisible = true;
                    IsMainHeaderBackVisible = false;
                    IsWindowOptionsVisible = true;
                    IsOptionsToggleVisible = true;
                    IsSystemReportCountVisible = false;
                    IsGoBackHeaderVisible = false;
                    CaptionBarActive = false;
                    break;
                case PrivacyNoticeViewModel _ :
                    // The privacy notice hides only the logo, the back button and the options
                    // toggle; the other flags carry over.
                    IsMainHeaderLogoVisible = false;
                    IsMainHeaderBackVisible = false;
                    IsOptionsToggleVisible = false;
                    break;
            }
        }

        /// <summary>
        /// A settings-change message lists view model types. The first type that exactly matches
        /// the active page is reloaded and the loop stops, since only one page is active. Other
        /// message types are ignored, and any failure is logged.
        /// </summary>
        public void Handle(ClientAnnunciatorMessage message)
        {
            try
            {
                switch (message.ClientAnnunciatorMessageType)
                {
                    case ClientAnnunciatorMessageType.SettingsChangedMessage:
                        foreach (Type viewModelType in message.ViewModelTypeList)
                        {
                            if (ReloadViewModelIfItIsCurrentActive(viewModelType))
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to get view for message.", ex);
            }
        }

        /// <summary>
        /// The setter raises no change notice, so every assignment in this class is followed by
        /// NotifyOfPropertyChange.
        /// </summary>
        public bool UpdateAvailableVisibility
        {
            get { return _updateAvailableVisibility; }
            set { _updateAvailableVisibility = value; }
        }
        
        /// <summary>
        /// Defers installation through the update plugin, hides the prompt, and enables again the
        /// main grid and the onboarding host that OnActivate disabled.
        /// </summary>
        public void MaybeLater_Click(object sender, RoutedEventArgs e)
        {
            _updatePlugin.IsDeferredInstallation(true);
            UpdateAvailableVisibility = false;
            _mainGrid.IsEnabled = true;
            _onBoarding.IsEnabled = true;
            NotifyOfPropertyChange(() => UpdateAvailableVisibility);
        }
        /// <summary>
        /// Enables the page again, then starts the download and install. On success the app closes.
        /// On a false result the generic error is shown, only from Normal mode, and the prompt is
        /// hidden. An exception is logged and also hides the prompt.
        /// </summary>
        public void UpdateAndRelaunch_Click(object sender, RoutedEventArgs e)
        {
            _mainGrid.IsEnabled = true;
            _onBoarding.IsEnabled = true;
            try
            {
                if(_updatePlugin.StartDownloadandInstallUpdate())
                {
                    CloseApp();
                }
                else
                {
                    DisplayGenericErrorMessage();
                    UpdateAvailableVisibility = false;
                    NotifyOfPropertyChange(() => UpdateAvailableVisibility);
                }
            }
            catch (Exception ex)
            {
                _Logger.Info("Error while upgrading to new version.", ex);
                UpdateAvailableVisibility = false;
                NotifyOfPropertyChange(() => UpdateAvailableVisibility);
            }
        }
        /// <summary>
        /// The prompt appears only when an update is available, UpdateState is not false and the
        /// app is not headless. The constructor calls this only in Normal mode.
        /// </summary>
        public void DisplayUpdateUi()
        {
            bool isUpdateAvailable	 = _updatePlugin.IsUpdateAvailable;
            bool updateState = _updatePlugin.UpdateState;
            if (isUpdateAvailable && updateState != false && !CheckHeadlessMode())
            {
                UpdateAvailableVisibility = true;
            }
            else
            {
                UpdateAvailableVisibility = false;
            }
            NotifyOfPropertyChange(() => UpdateAvailableVisibility);
        }
    }
}
