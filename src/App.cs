/*
 * Starts the WPF client as a single instance, routes launch arguments from toast notifications and
 * URI activations, and keeps UI errors from ending the process. Main creates the single-instance
 * guard and a named cross-process event, sets the UI culture, builds the bootstrapper and runs the
 * app. OnStartup then asks the guard how to proceed. The continuing instance records which toast
 * opened it, hands other URIs to a path handler, brings its window forward whenever the named
 * event is signalled, and starts the service in the background. An instance the guard reports as
 * FirstInstanceActivated signals that event when it has no arguments, then shuts down. Arguments
 * that arrive later through the guard's ArgumentsReady event go through the same URI handler.
 */
namespace RalveZa.UI {
    using Caliburn.Micro;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Services;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Windows.Globalization;
    using Windows.Storage;
    using Windows.System.UserProfile;
    using Torritix.Asimov.Logger;

    public partial class App : Application {

        /// <summary>
        /// Client name sent with the version in the ClientInfo when the service proxy is created.
        /// </summary>
        public static readonly string RalveZaClientName = "ralveza";
        //Set UI version
        public static readonly Version CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// Passed with _UniqueAppAwareId to SingleInstance, which decides in OnStartup whether this
        /// process continues.
        /// </summary>
        private const string _UniqueMutex = "9f23515e-5617-4585-8828-e5c228d36ee6";
        private const string _UniqueAppAwareId = "73685224-ef20-4f75-8a46-f81b82b79667";
        /// <summary>
        /// Name of the system-wide event, so every process that opens it gets the same kernel
        /// object.
        /// </summary>
        private const string _UniqueEventName = "995C83FA-6FD3-414F-8EE3-0A5EDD372097";
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne in the foreground thread and the event goes
        /// back to unsignalled.
        /// </summary>
        private static EventWaitHandle uiEventWaitHandle;
        private static Bootstrapper bootstrapper;
        private static ILog _Logger = LogManager.GetLogger(typeof(App));
        /// <summary>
        /// Every toast and URI argument must start with this prefix, compared without regard to
        /// case, before it is handled.
        /// </summary>
        private const string _ToastProtocol = @"ralveza.ui://toasthandler";
        /// <summary>
        /// Created in Main and disposed when Run returns, so it lives for the whole app run.
        /// </summary>
        private static SingleInstance _SingleInstance;

        /// <summary>
        /// At most one of these toast flags is set, by the first matching prefix in OnStartup; all
        /// stay false for other launches.
        /// </summary>
        public bool ProximityExternalMonitorToastInvoke { get; set; } = false;
        public bool AnalysisWorkloadCompleteToastInvoke { get; set; } = false;
        public bool AnalysisSystemCompleteToastInvoke { get; set; } = false;
        public bool OnBoardingNotCompleteToastInvoke { get; set; } = false;
        public bool PrivacyTutorialToastInvoke { get; set; } = false;
        public bool PrivacySafeScreenTutorialToastInvoke { get; set; } = false;
        public bool NetworkBetterScoringToastInvoke { get; set; } = false;
        public bool ProximityWalkAwayLockEnablementAwarenessToastInvoke { get; set; } = false;

        /// <summary>
        /// True when the first argument is not a known toast path but contains "-ToastActivated",
        /// meaning the toast was clicked in the action center.
        /// </summary>
        public bool IsUiFirstInstanceTriggeredByActionCenter { get; private set; } = false;

        public bool ScrollDownToSpecialUseCases { get; set; } = false;

        /// <summary>
        /// Per-user local settings of the packaged app; CheckHeadlessMode caches values here.
        /// </summary>
        public static ApplicationDataContainer LocalSettings => ApplicationData.Current.LocalSettings;

		/// <summary>
		/// WPF needs a single-threaded apartment on the thread that runs the application.
		/// </summary>
		[STAThread]
        public static void Main() {
            try {
                using (_SingleInstance = new SingleInstance(_UniqueMutex, _UniqueAppAwareId)) {
                    uiEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, _UniqueEventName);
                    App app = new App();

                    // Assigned on the main thread before Run, so the dispatcher thread uses this
                    // culture for resource lookups.
                    Thread.CurrentThread.CurrentUICulture = GetUICultureFromPreferredLanguages();
                    bootstrapper = new Bootstrapper();

                    app.InitializeComponent();
                    app.DispatcherUnhandledException += Application_DispatcherUnhandledException;
                    app.Exit += Application_Exit;

                    app.Run();
                }
            } catch (Exception e) {
                _Logger.Error("Unable to run the application", e);
                Current?.Shutdown();
            }
        }
        /// <summary>
        /// Application.OnStartup raises the Startup event, so the bootstrapper's OnStartup runs
        /// only when this method reaches base.OnStartup. Every path that calls Shutdown and returns
        /// early skips it, and no root view is shown.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e) {
            StartupResult doOnceResult = _SingleInstance.Startup(e.Args);

            if (StartupResult.ContinueStartup == doOnceResult) {
                //initial _Logger
                Log.Configure();
                
                // Register ti trigger ToastNotificationActivator when actioncenter based on the launch argument
                Toast.DesktopNotificationManager.RegisterActivator<Toast.ToastNotificationActivator>();
                // Subscribed before any argument is parsed, so arguments delivered later are
                // handled by this instance.
                _SingleInstance.ArgumentsReady += ArgumentsReadyHandler;

                if (e.Args.Length != 0) {
                    if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/proximityExternalMonitorToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        ProximityExternalMonitorToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/analysisWorkloadCompleteToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AnalysisWorkloadCompleteToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/analysisSystemCompleteToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        AnalysisSystemCompleteToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/onBoardingNotCompleteToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        OnBoardingNotCompleteToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/privacyTutorialToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        PrivacyTutorialToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/privacySafeScreenTutorialToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        PrivacySafeScreenTutorialToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/networkBetterScoringToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        NetworkBetterScoringToastInvoke = true;
                    } else if (e.Args[0].IndexOf($"{_ToastProtocol}/navigate/proximityWalkAwayLockToastInvoke", StringComparison.InvariantCultureIgnoreCase) == 0) {
                        ProximityWalkAwayLockEnablementAwarenessToastInvoke = true;
                    } else {
                        _Logger.Info("Prepare to parse args");
                        for (int i = 0; i < e.Args.Length; i++) {
                            _Logger.Info($"Arg[{i}]: {e.Args[i]}");
                        }
                        // Any other argument is handled as a URI. Unless it came from the action
                        // center, the process then shuts down without showing UI.
                        HandleLaunchArgument(e.Args[0]);
                        if (e.Args[0].Contains("-ToastActivated")) {
                            // When a user clicks buttons or clicks on toasts in action center
                            IsUiFirstInstanceTriggeredByActionCenter = true;
                        } else {
                            Current.Shutdown();
                            return;
                        }
                    }
                } else {
                    _Logger.Info("No launch Args");
                }

                // Create a thread waiting for ui event and bring app to the front
                new Thread(() => {
                    // WaitOne blocks until another process sets the named event. The loop runs
                    // until the process ends because the thread is a background thread.
                    while (uiEventWaitHandle.WaitOne()) {
                        BringAppToForeground();
                    }
                }) { IsBackground = true }.Start();

                // Runs on the thread pool so that a slow or failing service connection does not
                // hold up startup.
                Task.Run(() => TryActivateService());

                base.OnStartup(e);
            } else if (StartupResult.FirstInstanceActivated == doOnceResult) {
                // A request event to show UI is sent from minimizeApp
                if (e.Args.Length == 0) {
                    // A launch with no arguments asks the running window to come forward; a launch
                    // with arguments only shuts down.
                    uiEventWaitHandle.Set();
                }
                Current.Shutdown();
            } else {
                // Second instance launch via a URI protocols
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Creates a settings proxy through the "CommandRouter" client, which starts the message
        /// queue when that succeeds. A null proxy is turned into an exception, and every exception
        /// is dropped, so startup goes on whether or not the service answered.
        /// </summary>
        static void TryActivateService() {
            try {
                //Try to start message queue
                var client = new RalveZa.Client.RalveZaClient("CommandRouter", true);
                if (client.Create<RalveZa.Contract.Settings.ISettings>(new RalveZa.Contract.ClientInfo(RalveZaClientName, CurrentVersion)) == null) {
                    throw new System.Exception("ISettings is null");
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Setting Handled keeps the dispatcher running instead of ending the process. When the
        /// aggregator resolves, the shell is told by message to show its generic error overlay.
        /// </summary>
        private static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            IEventAggregator aggregator = IoC.Get<IEventAggregator>();
            if (aggregator == null) {
                //We can't do much in this case.
            } else {
                aggregator.PublishOnUIThread("DisplayGenericUiErrorOverlay");
            }
            e.Handled = true;
            _Logger.Error("DispatcherUnhandledException", e.Exception);
        }
        private static void Application_Exit(object sender, ExitEventArgs e) {
            Current?.Shutdown();
        }
        #region Event Handlers
        /// <summary>
        /// Empty or missing arguments navigate the singleton shell to the dashboard. Otherwise only
        /// the first argument is handled, like a launch URI.
        /// </summary>
        private void ArgumentsReadyHandler(object sender, Torritix.Asimov.FrameworkCore.Shell.ArgumentsReadyEventArgs e) {
            var aggregator = IoC.Get<IEventAggregator>();
            if (e.Arguments == null || e.Arguments.Length == 0) {
                _Logger.Info("No args, go to the dashboard");
                IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(ViewModels.DashboardViewModel));
                return;
            }
            if (e.Arguments.Length != 0) {
                _Logger.Info("Prepare to parse arg by activiating");
                HandleLaunchArgument(e.Arguments[0]);
            }
        }
        #endregion

        /// <summary>
        /// Called from the background wait thread; PublishOnUIThread marshals the message to the
        /// dispatcher.
        /// </summary>
        private void BringAppToForeground() {
            IEventAggregator aggregator = IoC.Get<IEventAggregator>();
            aggregator.PublishOnUIThread("BringToForeground");
        }

        private void HandleLaunchArgument(string arg) {
            _Logger.Info($"Start to handle arg: {arg}");
            if (arg.Contains("-ToastActivated")) {
                _Logger.Info($"UI is invoked by user clicks the buttons/menu items of the toasts in the action center");
                return;
            }
            if (string.IsNullOrEmpty(arg)) {
                _Logger.Error("Launch Arg is null or empty");
                return;
            }
            if (!ServiceHelper.IsServiceAvailable("RalveZa")) {
                _Logger.Error($"Service isn't available");
                return;
            }
            if (ServiceHelper.IsServiceStoppedOrStopping("RalveZa")) {
                _Logger.Error($"Service is stopped or stopping");
                return;
            }
            var uri = arg;
            var uriPathHandlerFactory = new UriPathHandlerFactory();

            var protocol = string.Empty;
            if (uri.IndexOf($@"{_ToastProtocol}", StringComparison.InvariantCultureIgnoreCase) == 0) {
                protocol = _ToastProtocol;
            }
            if (string.IsNullOrEmpty(protocol)) {
                _Logger.Error("Not able to found DO toast protocol");
                return;
            }

            // remove protocol eg., protocol://toasthandler/settings/proximityLeavingActions
            uri = uri.Substring(protocol.Length);
            _Logger.Info($"Pass to GetUriPathHandler: {uri}");

            var protocolHandler = uriPathHandlerFactory.GetUriPathHandler(uri);

            try {
                if (protocolHandler == null) {
                    _Logger.Error($"Unable to get URI Handler");
                    return;
                }

                // A handler failure, including a non-bool result, is logged rather than thrown, so
                // a bad URI cannot end startup.
                var success = (bool)protocolHandler.Handle(uri);
                _Logger.Info($"The handler processes {(success ? "success" : "failed")}");
            } catch (Exception e) {
                _Logger.Error("Unable to handle protocol", e);
            }
        }

        /// <summary>
        /// Records the running version so CheckHeadlessMode can tell when the cached headless value
        /// predates this build.
        /// </summary>
        private void SetLaunchVersionSetting() {
            try {
                App.LocalSettings.Values["LaunchVersion"] = CurrentVersion.ToString();
            }
            catch (Exception e) {
                _Logger.Error($"Unable to set LaunchVersion to {CurrentVersion}", e);
            }
        }

        public bool CheckHeadlessMode() {
            try {
                ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;

                // An absent or unparsable value leaves launchVersion null, which differs from
                // CurrentVersion and forces the refresh.
                System.Version.TryParse((string)localSettings.Values["LaunchVersion"], out var launchVersion);

                string headlessMode = localSettings.Values["HeadlessMode"] as string;
                if (launchVersion != CurrentVersion) {
                    SetLaunchVersionSetting();
                    headlessMode = null;
                }

                if (string.IsNullOrEmpty(headlessMode)) {
                    // Read from registry and save locally for quicker access
                    using (var clientKey = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\TORRITIX\RalveZa\ConfigPolicy")) {
                        if (clientKey != null) {
                            headlessMode = clientKey.GetValue("HeadlessMode") as string;
                            if (headlessMode != null) {
                                if ("true" == headlessMode.ToLower()) {
                                    localSettings.Values["HeadlessMode"] = "true";
                                    return true;
                                }
                                // Only a value present in the registry is cached; without it each
                                // call reads the registry again.
                                localSettings.Values["HeadlessMode"] = "false";
                            }
                        }
                    }
                }
                else {
                    if ("true" == headlessMode.ToLower()) {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Builds a .NET culture from the language tag of the first entry in the user's preferred
        /// language list.
        /// </summary>
        private static System.Globalization.CultureInfo GetUICultureFromPreferredLanguages() {
            var lang = new Language(GlobalizationPreferences.Languages.FirstOrDefault());
            if (lang != null) {
                return new System.Globalization.CultureInfo(lang.LanguageTag);
            }
            return new System.Globalization.CultureInfo("en-US");
        }
    }
}
