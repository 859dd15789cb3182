using System;
using System.Linq;

namespace RalveZa.UI
{
    public static class Constants
    {
        #region Top Menu bar strings

        /// <summary>
        /// Enables caption bar.
        /// </summary>
        public const string EnableCaptionBar = "EnableCaptionBar";

        /// <summary>
        /// Disables caption bar.
        /// </summary>
        public const string DisableCaptionBar = "DisableCaptionBar";

        /// <summary>
        /// Displays generic ui error on overlay.
        /// </summary>
        public const string DisplayGenericUiError = "DisplayGenericUiErrorOverlay";

        /// <summary>
        /// Close the app.
        /// </summary>
        public const string CloseApp = "CloseApp";

        /// <summary>
        /// Minimize the app.
        /// </summary>
        public const string MinimizeApp = "MinimizeApp";

        /// <summary>
        /// Bring the app to foreground.
        /// </summary>
        public const string BringToForeground = "BringToForeground";
        #endregion

        // DDV Index messages

        #region DDV Index messages

        /// <summary>
        /// Show Learn/Optimize message with info icon
        /// </summary>
        public const string AppPerfLearnOptimizeInfo = "AppPerfLearnOptimizeInfo";

        /// <summary>
        /// Indicates App performance data.
        /// </summary>
        public const string AppPerformanceDataChanged = "AppPerformanceDataChanged";

        /// <summary>
        /// Indicates Analytics data.
        /// </summary>
        public const string AnalyticsDataChanged = "AnalyticsDataChanged";

        /// <summary>
        /// Indicates snooze is expired.
        /// </summary>
        public const string SnoozeTimerExpired = "SnoozeTimerExpired";

        /// <summary>
        /// To start wait while mfu is refreshing.
        /// </summary>
        public const string StartWaitMfu = "StartWaitMfu";

        /// <summary>
        /// To start wait while perf app is loading.
        /// </summary>
        public const string StartWaitPerfAppLoad = "StartWaitPerfAppLoad";

        /// <summary>
        /// To start wait.
        /// </summary>
        public const string StartWaitGeneric = "StartWaitGeneric";

        /// <summary>
        /// To stop wait.
        /// </summary>
        public const string StopWait = "StopWait";


        /// <summary>
        /// Displays onboarding.
        /// </summary>
        public const string DisplayOnboarding = "DisplayOnboarding";

        /// <summary>
        /// Close onboarding.
        /// </summary>
        public const string CloseOnboarding = "CloseOnboarding";

        /// <summary>
        /// Close onboarding and app
        /// </summary>
        public const string CloseOnboardingAndApp = "CloseOnboardingAndApp";

        /// <summary>
        /// Close privacy notice.
        /// </summary>
        public const string ClosePrivacyNotice = "ClosePrivacyNotice";

        /// <summary>
        /// Overlay message for iuas service missing.
        /// </summary>
        public const string IuasServiceMissingMsg = "IuasServiceMissingMsg";

        /// <summary>
        /// Overlay message for generic error.
        /// </summary>
        public const string GenericErrorMsg = "GenericErrorMsg";

        /// <summary>
        /// Proximity external monitor clicked.
        /// </summary>
        public const string GoToProximityExternalScreenSetting = "GoToProximityExternalScreenSetting";

        /// <summary>
        /// Proximity walk away lock clicked.
        /// </summary>
        public const string GoToProximityWalkAwayLockSetting = "GoToProximityWalkAwayLockSetting";

        /// <summary>
        /// Workload analysis report config.
        /// </summary>
        public const string DisplayWorkloadAnalysisConfigureView = "DisplayWorkloadAnalysisConfigureView";

        /// <summary>
        /// Workload analysis report view.
        /// </summary>
        public const string DisplayWorkloadAnalysisReportView = "DisplayWorkloadAnalysisReportView";

        /// <summary>
        /// System analysis report view.
        /// </summary>
        public const string DisplaySystemAnalysisReportView = "DisplaySystemAnalysisReportView";

        /// <summary>
        /// Invoke navigation to privacy tutouriral view.
        /// </summary>
        public const string DisplayPrivacyTutorialView = "DisplayPrivacyTutorialView";

        /// <summary>
        /// Invoke navigation to privacy tutouriral view from suggestion.
        /// </summary>
        public const string DisplayPrivacyTutorialViewFromSuggestion = "DisplayPrivacyTutorialViewFromSuggestion";

        /// <summary>
        /// Invoke navigation to privacy safe screen tutouriral view.
        /// </summary>
        public const string DisplayPrivacySafeScreenTutorialView = "DisplayPrivacySafeScreenTutorialView";

        /// <summary>
        /// Invoke navigation to privacy safe screen tutouriral view from suggestion.
        /// </summary>
        public const string DisplayPrivacySafeScreenTutorialViewFromSuggestion = "DisplayPrivacySafeScreenTutorialViewFromSuggestion";

        /// <summary>
        /// Invoke navigation to proxsensor tutouriral view.
        /// </summary>
        public const string DisplayProximitySensorTutorialView = "DisplayProximitySensorTutorialView";

        /// <summary>
        /// Invoke navigation to network settings page.
        /// </summary>
        public const string DisplayNetworkSettingPage = "DisplayNetworkSettingPage";

        /// <summary>
        /// Display next analytics system report.
        /// </summary>
        public const string NextAnalyticsSystemReport = "NextAnalyticsSystemReport";

        /// <summary>
        /// Display previous analytics system report.
        /// </summary>
        public const string PreviousAnalyticsSystemReport = "PreviousAnalyticsSystemReport";

        /// <summary>
        /// Indicates whether user clicks close button while in tutourial view.
        /// </summary>
        public const string CloseTutorialView = "CloseTutorialView";

        /// <summary>
        /// Indicates whether user clicks presence detection on secondary screen success notification.
        /// </summary>
        public const string PresenceDetectionSecondaryScreen = "PresenceDetectionSecondaryScreen";

        #endregion

        #region ETW Tag & Data
        /// <summary>
        /// Constant eventtag session for application level.
        /// </summary>
        public const string EventTagAppSession = "AppSession";

        /// <summary>
        /// Constant Eventdata for started state of application.
        /// </summary>
        public const string EventDataAppStarted = "Started";

        /// <summary>
        /// Constant Eventdata for closed state of application.
        /// </summary>
        public const string EventDataAppClosed = "Closed";
        #endregion

        #region Plugin Names
        /// <summary>
        /// Plugin name for Applications.
        /// </summary>
        public const string ApplicationsPlugin = "Applications";

        /// <summary>
        /// Plugin name for Audio.
        /// </summary>
        public const string AudioPlugin = "Audio";

        /// <summary>
        /// Plugin name for Power.
        /// </summary>
        public const string PowerPlugin = "Power";

        /// <summary>
        /// Plugin name for Proximity Sensor.
        /// </summary>
        public const string ProximitySensorPlugin = "Proximity Sensor";

        /// <summary>
        /// Plugin name for Telemetry.
        /// </summary>
        public const string TelemetryPlugin = "Telemetry";

        /// <summary>
        /// Plugin name for Analytics.
        /// </summary>
        public const string AnalyticsPlugin = "Analytics";

        /// <summary>
        /// Plugin name for Network.
        /// </summary>
        public const string NetworkPlugin = "Network";

        /// <summary>
        /// Plugin name for Privacy.
        /// </summary>
        public const string PrivacyPlugin = "Privacy";

        /// <summary>
        /// Plugin name for Update.
        /// </summary>
        public const string UpdatePlugin = "Update";
        #endregion

        /// <summary>
        /// Default tooltip text when Actionable Insights are available.
        /// </summary>
        public const string DefaultApplicationInsightsTooltipText = "Actionable Insights Available. Go to plugin settings to know more.";

        #region Plugin Persisted States

        /// <summary>
        /// The app performance state.
        /// </summary>
        public const string AppPerformanceState = "IAppPerformance.State";

        /// <summary>
        /// The audio state.
        /// </summary>
        public const string AudioState = "IAudio.State";

        /// <summary>
        /// The dynamic charge state.
        /// </summary>
        public const string DynamicChargeState = "IDynamicCharge.State";

        /// <summary>
        /// The battery extender state.
        /// </summary>
        public const string BatteryExtenderState = "IBatteryExtender.State";

        /// <summary>
        /// The proximity sensor state.
        /// </summary>
        public const string ProximitySensorState = "IProximitySensor.State";

        /// <summary>
        /// The telemetry state.
        /// </summary>
        public const string TelemetryState = "ITelemetry.State";
        
        /// <summary>
        /// The analytics state.
        /// </summary>
        public const string AnalyticsState = "IAnalytics.State";

        /// <summary>
        /// The network state.
        /// </summary>
        public const string NetworkState = "INetwork.State";

        /// <summary>
        /// The update state.
        /// </summary>
        public const string UpdateState = "IUpdate.State";

        #endregion

        #region Registry Locations

        /// <summary>
        /// registry location of configPolicy.
        /// </summary>
        public const string RalveZaConfigPolicyRegistryLoc = @"SOFTWARE\TORRITIX\RalveZa\ConfigPolicy";

        /// <summary>
        /// setting for headless mode.
        /// </summary>
        public const string HeadlessRegistrySetting = "HeadlessMode";

        /// <summary>
        /// setting for skipping proximity.
        /// </summary>
        public const string SkipProximityRegistrySetting = "SkipProximity";

        /// <summary>
        /// Name of the optimizer service.
        /// </summary>
        public const string DoServiceName = "RalveZa";
        #endregion

        #region DDV settings
        /// <summary>
        /// Registry Setting for First launch.
        /// </summary>
        public const string FirstLaunch = "FirstLaunch";

        /// <summary>
        /// Registry setting for launch version.
        /// </summary>
        public const string LaunchVersion = "LaunchVersion";

        /// <summary>
        /// Registry setting for privacy consent given.
        /// </summary>
        public const string PrivacyConsentGiven = "PrivacyConsentGiven";

        /// <summary>
        /// Registry setting for privacy consent first launched.
        /// </summary>
        public const string PrivacyConsentFirstLaunched = "PrivacyConsentFirstLaunched";

        /// <summary>
        /// Registry setting for learn optimize use count.
        /// </summary>
        public const string LearnOptimizeUseCount = "LearnOptimizeUseCount";

        /// <summary>
        /// Registry setting for save as directory.
        /// </summary>
        public const string SaveAsDirectory = "SaveAsDirectory";

        /// <summary>
        /// Registry setting for launch count.
        /// </summary>
        public const string LaunchCount = "LaunchCount";

        /// <summary>
        /// Registry setting for feedback given.
        /// </summary>
        public const string FeedbackGiven = "FeedbackGiven";

        /// <summary>
        /// Registry setting for beta disclaimer.
        /// </summary>
        public const string BetaDisclaimer = "BetaDisclaimer";

        /// <summary>
        /// Registry Setting for user touched wal.
        /// </summary>
        public const string UserTouchedWal = "UserTouchedWal";
        #endregion

        #region Proximity Sensor
        /// <summary>
        /// Walk away lock setting.
        /// </summary>
        public const string WalkAwayLock = "IProximitySensor.WalkAwayLock";

        /// <summary>
        /// Walk away lock timer setting.
        /// </summary>
        public const string WalkAwayLockTimer = "IProximitySensor.WalkAwayLockTimer";

        /// <summary>
        /// Wake on approach setting.
        /// </summary>
        public const string WakeOnApproach = "IProximitySensor.WakeOnApproach";

        /// <summary>
        /// Enable with external monitor setting.
        /// </summary>
        public const string EnableWithExternalMonitor = "IProximitySensor.EnableWithExternalMonitor";

        /// <summary>
        /// Snooze timer setting.
        /// </summary>
        public const string SnoozeTimer = "IProximitySensor.SnoozeTimer";

        /// <summary>
        /// Camera based detection setting.
        /// </summary>
        public const string CameraBasedDetection = "IProximitySensor.CameraBasedDetection";
        #endregion

        #region Audio - persisted settings
        /// <summary>
        /// audio 3D feature.
        /// </summary>
        public const string Audio3D = "IAudio.Audio3D";

        /// <summary>
        /// environment - Quiet room, Office Noise, Multiple Voices.
        /// </summary>
        public const string AudioEnvironment = "IAudio.Environment";

        /// <summary>
        /// NXOS feature.
        /// </summary>
        public const string AudioIsNxosEnabled = "IAudio.IsNXOSEnabled";

        /// <summary>
        /// Headset jack notification.
        /// </summary>
        public const string AudioJackNotification = "IAudio.JackNotification";

        /// <summary>
        /// Automute feature.
        /// </summary>
        public const string AudioAutoMute = "IAudio.AutoMute";

        /// <summary>
        /// Automute featurename.
        /// </summary>
        public const string AudioAutoMuteFeatureName = "AutoMute";

        /// <summary>
        /// driver not found.
        /// </summary>
        public const string AudioIsDriverNotFound = "IAudio.IsDriverNotFound";
        #endregion

        #region Applications Feed ID
        /// <summary>
        /// Feed ID for welcome message.
        /// </summary>
        public const string PerformanceFeedWelcomeCategoryId = "PerfFeed_Welcome_Title";

        /// <summary>
        /// Feed ID for Applications.
        /// </summary>
        public const string PerformanceFeedApplicationCategoryId = "PerfFeed_Feature_Title_Applications";

        /// <summary>
        /// Feed ID for ProximitySensor.
        /// </summary>
        public const string PerformanceFeedProximityCategoryId = "PerfFeed_Feature_Title_ProximitySensor";

        /// <summary>
        /// Feed ID for Audio.
        /// </summary>
        public const string PerformanceFeedAudioCategoryId = "PerfFeed_Feature_Title_Audio";

        /// <summary>
        /// Feed ID for Power.
        /// </summary>
        public const string PerformanceFeedPowerCategoryId = "PerfFeed_Feature_Title_Power";
        #endregion

        #region Privacy - persisted settings
        /// <summary>
        /// PRivacy feature.
        /// </summary>
        public const string PrivacyEnablePrivacyNotifications = "IPrivacy.EnablePrivacyNotifications";
        #endregion

        #region Network - persisted settings
        /// <summary>
        /// Network feature.
        /// </summary>
        public const string NetworkAutoSwitch = "INetwork.AutoSwitch";

        /// <summary>
        /// Network feature.
        /// </summary>
        public const string NetworkOptimizeTraffic = "INetwork.OptimizeTraffic";

        /// <summary>
        /// Network feature.
        /// </summary>
        public const string NetworkConferenceBandwidthPerformance = "INetwork.ConferenceBandwidthPerformance";

        /// <summary>
        /// Show new feature indicator.
        /// </summary>
        public const string DisplayNetworkNewFeatureIndicator = "DisplayNewFeatureIndicator";
        #endregion

        #region Performance Feed Pattern
        /// <summary>
        /// Default feed token name.
        /// </summary>
        public const string DefaultToken = "{%value%}";

        /// <summary>
        /// Non zero timestamp key name for the read handle.
        /// </summary>
        public const string PerformanceFeedReadTimestampKey = "PerformanceFeedReadTimestampKey";

        /// <summary>
        /// Pattern for audio URL.
        /// </summary>
        public const string PerformanceFeedAudioUrlLinkPattern = "^https:\\/\\/www\\.vendor\\.example\\/support\\/home\\/en\\-US\\/product\\-support\\/servicetag\\/[\\w]+\\/drivers\\?ref=ralveza$";

        /// <summary>
        /// Default download  link for audio driver.
        /// </summary>
        public const string PerformanceFeedAudioUrlDownloadLink = "https://www.vendor.example/support/home/en-US/product-support/servicetag/{%serviceTag%}/drivers?ref=ralveza";
        #endregion

        #region Toast Bypass Token
        /// <summary>
        /// Invoke string for proximity walk away lock toast.
        /// </summary>
        public const string ProximityWalkAwayLockToastInvoke = "ralveza.ui://toasthandler/navigate/proximityWalkAwayLockToastInvoke";

        /// <summary>
        /// Invoke string for proximity external monitor toast.
        /// </summary>
        public const string ProximityExternalMonitorToastInvoke = "ralveza.ui://toasthandler/navigate/proximityExternalMonitorToastInvoke";

        /// <summary>
        /// Invoke string for workload analysis toast.
        /// </summary>
        public const string AnalysisWorkloadCompleteToastInvoke = "ralveza.ui://toasthandler/navigate/analysisWorkloadCompleteToastInvoke";

        /// <summary>
        /// Invoke string for system analysis toast.
        /// </summary>
        public const string AnalysisSystemCompleteToastInvoke = "ralveza.ui://toasthandler/navigate/analysisSystemCompleteToastInvoke";

        /// <summary>
        /// Invoke string for intial launch toast notification.
        /// </summary>
        public const string OnBoardingNotCompleteToastInvoke = "ralveza.ui://toasthandler/navigate/onBoardingNotCompleteToastInvoke";

        /// <summary>
        /// Invoke string for privacy tutorial toast notification.
        /// </summary>
        public const string PrivacyTutorialToastInvoke = "ralveza.ui://toasthandler/navigate/privacyTutorialToastInvoke";

        /// <summary>
        /// Invoke string for privacy safe screen tutorial toast notification.
        /// </summary>
        public const string PrivacySafeScreenTutorialToastInvoke = "ralveza.ui://toasthandler/navigate/privacySafeScreenTutorialToastInvoke";

        /// <summary>
        /// Invoke string for network better scoring toast notification.
        /// </summary>
        public const string NetworkBetterScoringToastInvoke = "ralveza.ui://toasthandler/navigate/networkBetterScoringToastInvoke";

        #endregion

        #region Toast registration constants
        /// <summary>
        /// Toast group name for the do toasts.
        /// </summary>
        public const string ToastGroupName = "ralveza";

        /// <summary>
        /// Toast friendly name for analysis workload complete.
        /// </summary>
        public const string AnalysisWorkloadCompleteToastFriendlyName = "AnalysisWorkloadComplete";

        /// <summary>
        /// Toast friendly name for supportassist initial analysis complete.
        /// </summary>
        public const string SystemAnalysisCompleteToastFriendlyName = "SystemAnalysisComplete";

        /// <summary>
        /// Toast friendly name OnBoarding is not completed.
        /// </summary>
        public const string OnBoardingNotCompleteToastFriendlyName = "OnBoardingNotComplete";

        /// <summary>
        /// UI has launched toast.
        /// </summary>
        public const string UiHasLaunched = "UiHasLaunched";

        /// <summary>
        /// Enable Global Notification.
        /// </summary>
        public const string ToastEnableGlobalNotification = "IToast.GlobalNotification";

        /// <summary>
        /// Discoverability Notification.
        /// </summary>
        public const string DiscoverabilityToastFriendlyName = "DiscoverabilityNotification";

        #endregion

        #region SA

        /// <summary>
        /// GUID used to discover unique SA IDs.
        /// </summary>
        public const string RalveZaProductGUID = "{4EA9855C-3339-4AE3-977B-6DF8A369469D}";

        #endregion

        #region Dashboard Button Id's

        /// <summary>
        /// Identifies the id of Applications Setting button.
        /// </summary>
        public const string ApplicationSettingButtonId = "Plugin_Dashbaord_BtnApplicationSettings";

        /// <summary>
        /// Identifies the id of Audio Settings button.
        /// </summary>
        public const string AudioSettingsButtonId = "Plugin_Dashbaord_BtnAudioSettings";

        /// <summary>
        /// Identifies the id of Proximity Sensor Settings button.
        /// </summary>
        public const string ProximitySensorSettingsButtonId = "Plugin_Dashbaord_BtnProximitySensorSettings";

        /// <summary>
        /// Identifies the id of Power Settings button.
        /// </summary>
        public const string PowerSettingsButtonId = "Plugin_Dashbaord_BtnPowerSettings";

        /// <summary>
        /// Identifies the id of Analytics Settings button.
        /// </summary>
        public const string AnalyticsSettingsButtonId = "Plugin_Dashbaord_BtnAnalyticsSettings";

        /// <summary>
        /// Identifies the id of Network Settings button.
        /// </summary>
        public const string NetworkSettingsButtonId = "Plugin_Dashbaord_BtnNetworkSettings";

        #endregion

        #region Relevant Tutorials

        /// <summary>
        /// Prefix for settings navigation property for analytics Plugin.  
        /// </summary>
        public const string AnalyticsTutorialPrefix = "Analytics";

        /// <summary>
        /// Prefix for settings navigation property for applications Plugin.
        /// </summary>
        public const string ApplicationTutorialPrefix = "Application";

        /// <summary>
        /// Prefix for settings navigation property for audio Plugin.
        /// </summary>
        public const string AudioTutorialPrefix = "Audio";

        /// <summary>
        /// Prefix for settings navigation property for network Plugin.
        /// </summary>
        public const string NetworkTutorialPrefix = "Network";

        /// <summary>
        /// Prefix for settings navigation property for privacy safe screen.
        /// </summary>
        public const string PrivacySafeScreenPrefix = "PrivacySafeScreen";

        /// <summary>
        /// Prefix for settings navigation property for privacy Plugin.
        /// </summary>
        public const string PrivacyTutorialPrefix = "Privacy";

        /// <summary>
        /// Prefix for settings navigation property for presence detection.
        /// </summary>
        public const string PresenceDetectionPrefix = "PresenceDetection";

        /// <summary>
        /// Prefix for settings navigation property for power Plugin.
        /// </summary>
        public const string PowerTutorialPrefix = "Power";

        #endregion

        #region Identify Beta Mode

        /// <summary>
        /// Used as an registry setting value to showcase the experimental features in the UI
        /// </summary>
        public const string RalveZaConfigurationBetaFeatures = "IRalveZaConfiguration.BetaFeatures";
        #endregion

        /// <summary>
        /// Used to showcase the MaximumSuggestion on dashboard
        /// </summary>
        public const int MaxNoOfSuggestionsOnDashboard = 4;

        /// <summary>
        /// Identify the Suggestion Close Button 
        /// </summary>
        public const string SuggestionButtonIdentification = "CloseButton";
    }

}
