// Stand-in for the RalveZa service's feature contracts (Audio, Network, ProximitySensor, Privacy, Update, Telemetry,
// RalveZaConfiguration, AppPerformance), written from RalveZa.UI's callers.
namespace RalveZa.Contract.Audio
{
    public interface IAudio
    {
        string[] GetAudioSupportedFeaturesList();
    }
}

namespace RalveZa.Contract.Network
{
    using System.Collections.Generic;

    public interface INetwork
    {
        List<string> GetNetworkSSIDOutOfRangeList();

        List<string> GetNetworkSSIDPreferredList();

        List<string> GetNetworkSSIDWithinRangeList();

        List<TrafficType> GetNetworkTrafficPriority();

        string GetNetworkWiFiDiags();

        bool SetNetworkSSIDPreferredList(List<string> preferredList);

        bool SetNetworkTrafficPriority(List<TrafficType> orderedList);

        APSwitchGainInfo GetAPSwitchGainInfo();
    }

    public enum TrafficType
    {
        ConferenceApplications,
        StreamingServices,
        CloudApplications
    }

    public class APSwitchGainInfo
    {
        public double GainPercentage { get; set; }
    }
}

namespace RalveZa.Contract.ProximitySensor
{
    public interface IProximitySensor
    {
        void SetOnboardingCompletionStatus(bool completed);

        bool IsCVFPlatform();
    }
}

namespace RalveZa.Contract.Privacy
{
    public interface IPrivacy
    {
        bool IsCameraOrMicrophonePrivacySupported();

        bool IsSafeScreenSupported();
    }
}

namespace RalveZa.Contract.Update
{
    public interface IUpdate
    {
        bool StartDownloadAndInstallUpdate();

        bool IsUpdateAvailable();

        void SetDeferredInstallation(bool deferred);
    }
}

namespace RalveZa.Contract.Telemetry
{
    using System.Collections.Generic;

    public interface ITelemetry
    {
        void Send(TelemetryEvent telemetryEvent);

        void SendConfigPolicyEvent();
    }

    public class EventTag
    {
        public EventTag(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public class EventValue
    {
        public EventValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    public abstract class TelemetryEvent
    {
        protected TelemetryEvent(EventTag tag)
        {
            Tag = tag;
        }

        public EventTag Tag { get; }
    }

    public class ScalarEvent : TelemetryEvent
    {
        public ScalarEvent(EventTag tag, EventValue value) : base(tag)
        {
            Value = value;
        }

        public EventValue Value { get; }

        public override string ToString() => $"{Tag}={Value}";
    }

    public class ComplexEvent : TelemetryEvent
    {
        public ComplexEvent(EventTag tag, List<KeyValuePair<string, string>> values) : base(tag)
        {
            Values = values;
        }

        public List<KeyValuePair<string, string>> Values { get; }

        public override string ToString() => $"{Tag}: {string.Join("; ", Values)}";
    }
}

namespace RalveZa.Contract.RalveZaConfiguration
{
    public interface IRalveZaConfiguration
    {
        string[] RetrieveBetaFeaturesList();

        void StartSSBTimer(string type, string id, int durationSeconds, bool overwrite);

        void SetGUIOnboardingComplete(bool completed);
    }

    /// <summary>
    /// Suggestions; each name is a segment of "IRalveZaConfiguration.Suggestions.&lt;Id&gt;.Status".
    /// </summary>
    public enum SuggestionId
    {
        AppPerformance,
        AppPerformanceDragReorderDiscovery,
        AppPerformanceSelect,
        AppPerformanceWarmup,
        Audio,
        AutomaticNetworkSwitching,
        CameraBasedDetection,
        DO_Suggest_Audio,
        Ddv,
        HotWarning_Sensors,
        Network_Priorities,
        Network_SwitchToControl,
        OptimizeNetworkTraffic,
        PresenceImprovementsFTUE,
        Privacy_PrivacySettings,
        Privacy_SafeScreen,
        ReliabilityPromo,
        SuggestOptimalWiFiConnection,
        SuggestPresenceDetectionOnPrimaryScreen,
        SuggestPresenceDetectionSecondaryScreen,
        SuggestPrivacyCameraMicrophone,
        SuggestPrivacySafeScreen,
        WalkAwayLockOSTilt
    }

    /// <summary>
    /// Sticky banners; each name is a segment of "IRalveZaConfiguration.StickyBanners.&lt;Id&gt;.Status".
    /// </summary>
    public enum StickyBannerId
    {
        AppPerformanceApplicationsSelection,
        AppPerformanceAppsSelectionNotDetected,
        CVF,
        Non_CVF,
        PDLockedIndication,
        Presence,
        Update3ConfigFile,
        UseCameraBasedDetection
    }

    public enum DisplayableElementStatus
    {
        None,
        New,
        Viewed,
        Enabled,
        Disabled,
        Hidden,
        Displayed,
        NotDisplayed,
        Dismissed,
        ShouldShow,
        ClosedByUser,
        ON,
        OFF,
        STICKY_CLOSED
    }
}

namespace RalveZa.Contract.AppPerformance
{
    using System;
    using System.Collections.Generic;

    public interface IAppPerformance
    {
        List<LearningApp> ListLearningApplication();

        List<AppProfile> ListProfiles();

        bool StartLearning(string profileName, string processName, int priority);

        AppProfile ImportProfile(string filePath);

        bool PauseLearning(string profileName);

        bool ResumeLearning(string profileName);

        bool EnableProfileByName(string profileName);

        bool DisableProfileByName(string profileName);

        bool DeleteProfileAndLearningByName(string profileName);

        bool SetAppPriorityByGuid(string profileGuid, int priority);

        bool SetAppPriorityByName(string profileName, int priority);

        Result RestoreToDefault(bool force);
    }

    public enum LearningAppStatus
    {
        Monitoring,
        MonitoringPaused,
        MonitoringApp,
        Benchmarking,
        BenchmarkAborted,
        RebootPending
    }

    /// <summary>
    /// An application the service is learning (or has learnt).
    /// </summary>
    public class LearningApp
    {
        public string Name { get; set; }

        public string ProcessName { get; set; }

        public string ProcessPath { get; set; }

        public Guid ProfileGuid { get; set; }

        public int Priority { get; set; }

        public double PercentLearned { get; set; }

        public bool IsBenchmarkFinished { get; set; }

        public double CpuPercentScore { get; set; }

        public double StoragePercentScore { get; set; }

        public double OverallPercentScore { get; set; }

        public LearningAppStatus Status { get; set; }
    }

    /// <summary>
    /// An optimisation profile (learnt or imported).
    /// </summary>
    public class AppProfile
    {
        public string Name { get; set; }

        public string ProcessName { get; set; }

        public string ProcessPath { get; set; }

        public Guid Guid { get; set; }

        public int Priority { get; set; }

        public bool Imported { get; set; }

        public bool Enabled { get; set; }

        public bool NeedsReboot { get; set; }
    }
}
