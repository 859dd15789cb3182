// Stand-in for the RalveZa service: one in-process implementation of every contract RalveZa.UI opens, working on the
// shared ServiceState. It keeps and changes state; where the real service measures or learns it returns what the seed holds.
namespace RalveZa.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Text.RegularExpressions;
    using System.Threading;
    using RalveZa.Contract;
    using RalveZa.Contract.Analytics;
    using RalveZa.Contract.AppPerformance;
    using RalveZa.Contract.Audio;
    using RalveZa.Contract.ClientAnnunciator;
    using RalveZa.Contract.Fault;
    using RalveZa.Contract.Network;
    using RalveZa.Contract.Privacy;
    using RalveZa.Contract.ProximitySensor;
    using RalveZa.Contract.RalveZaConfiguration;
    using RalveZa.Contract.Settings;
    using RalveZa.Contract.Telemetry;
    using RalveZa.Contract.Toast;
    using RalveZa.Contract.Update;

    internal class InProcessService : IContract, ISettings, IAudio, INetwork, IProximitySensor, IPrivacy, IUpdate, ITelemetry,
        IRalveZaConfiguration, IAppPerformance, IAnalytics, IToast, IClientAnnunciator
    {
        private const string SnoozeTimerSetting = "IProximitySensor.SnoozeTimer";
        private const string WalkAwayLockSetting = "IProximitySensor.WalkAwayLock";

        private readonly string _Contract;

        public InProcessService(string contract)
        {
            _Contract = contract;
        }

        private static ServiceState State => ServiceState.Current;

        private static void Log(string text) => Trace.TraceInformation("RalveZa service: " + text);

        #region IContract

        public PluginStateInfo GetPluginState()
        {
            lock (State)
            {
                return State.PluginStates.TryGetValue(_Contract, out var info) ? ServiceState.Copy(info) : new PluginStateInfo { State = PluginState.Enabled };
            }
        }

        #endregion

        #region ISettings

        public object GetValue(SettingsName name)
        {
            lock (State)
            {
                var setting = FindSetting(name.Name);
                if (setting.DependencyFailure.HasValue)
                {
                    throw new FaultException<DependencyFailurePluginStateDetail>(
                        new DependencyFailurePluginStateDetail { FailCode = setting.DependencyFailure.Value, State = PluginState.EnabledButDependencyFailed },
                        $"{name} is not available: {setting.DependencyFailure.Value}");
                }
                return setting.Value;
            }
        }

        public Result SetValue(SettingsName name, object value)
        {
            var changed = new List<string>();
            Result result;
            lock (State)
            {
                if (!State.Settings.TryGetValue(name.Name, out var setting))
                {
                    return SettingsChangeResult.Fail(FailCode.NotFound, new DisplayableValue<string>($"No setting {name}."));
                }
                if (setting.Locked)
                {
                    return SettingsChangeResult.Fail(FailCode.Locked, new DisplayableValue<string>($"{name} is locked."));
                }

                object newValue;
                try
                {
                    newValue = setting.Type.IsInstanceOfType(value) ? value : ServiceState.ConvertText(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), setting.Type);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
                {
                    return SettingsChangeResult.Fail(FailCode.InvalidValue, new DisplayableValue<string>($"{value} is not a {setting.Type.Name} for {name}."));
                }

                Store(setting, newValue, changed);
                if (setting.Name == SnoozeTimerSetting)
                {
                    Snooze((int)newValue, changed);
                }
                result = SettingsChangeResult.Success();
            }

            if (changed.Count > 0)
            {
                State.NotifySettingsChanged(changed);
            }
            return result;
        }

        public SettingsItem GetItem(SettingsName name)
        {
            lock (State)
            {
                return State.Settings.TryGetValue(name.Name, out var setting) ? ToItem(setting) : null;
            }
        }

        public IList<SettingsItem> GetItemList(string pattern)
        {
            var regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$");
            lock (State)
            {
                return State.Settings.Values.Where(setting => regex.IsMatch(setting.Name)).Select(ToItem).ToList();
            }
        }

        private static ServiceState.Setting FindSetting(string name)
        {
            if (name == null || !State.Settings.TryGetValue(name, out var setting))
            {
                throw new FaultException($"No setting {name}.");
            }
            return setting;
        }

        private static SettingsItem ToItem(ServiceState.Setting setting) => new SettingsItem
        {
            Name = new SettingsName(setting.Name),
            Value = new DisplayableValue<object>(setting.Value),
            Metadata = new SettingsMetadata { IsLocked = setting.Locked }
        };

        private static void Store(ServiceState.Setting setting, object value, List<string> changed)
        {
            if (!Equals(setting.Value, value))
            {
                Log($"{setting.Name} = {value}");
                setting.Value = value;
                changed.Add(setting.Name);
            }
        }

        /// <summary>
        /// Snoozing for some minutes turns the walk-away lock off until the snooze ends (0 ends it now).
        /// </summary>
        private static void Snooze(int minutes, List<string> changed)
        {
            if (State.Timers.TryGetValue(SnoozeTimerSetting, out var running))
            {
                running.Dispose();
                State.Timers.Remove(SnoozeTimerSetting);
            }
            if (!State.Settings.TryGetValue(WalkAwayLockSetting, out var walkAwayLock))
            {
                return;
            }

            if (minutes > 0)
            {
                State.WalkAwayLockBeforeSnooze = State.WalkAwayLockBeforeSnooze ?? (bool)walkAwayLock.Value;
                Store(walkAwayLock, false, changed);
                State.Timers[SnoozeTimerSetting] = new Timer(_ =>
                {
                    var expired = new List<string>();
                    lock (State)
                    {
                        Store(State.Settings[SnoozeTimerSetting], 0, expired);
                        Snooze(0, expired);
                    }
                    State.NotifySettingsChanged(expired);
                }, null, TimeSpan.FromMinutes(minutes), Timeout.InfiniteTimeSpan);
            }
            else if (State.WalkAwayLockBeforeSnooze.HasValue)
            {
                Store(walkAwayLock, State.WalkAwayLockBeforeSnooze.Value, changed);
                State.WalkAwayLockBeforeSnooze = null;
            }
        }

        #endregion

        #region IAudio

        public string[] GetAudioSupportedFeaturesList()
        {
            lock (State)
            {
                return State.AudioFeatures.ToArray();
            }
        }

        #endregion

        #region INetwork

        public List<string> GetNetworkSSIDOutOfRangeList()
        {
            lock (State)
            {
                return State.NetworksOutOfRange.ToList();
            }
        }

        public List<string> GetNetworkSSIDPreferredList()
        {
            lock (State)
            {
                return State.PreferredNetworks.ToList();
            }
        }

        public List<string> GetNetworkSSIDWithinRangeList()
        {
            lock (State)
            {
                return State.NetworksWithinRange.ToList();
            }
        }

        public List<TrafficType> GetNetworkTrafficPriority()
        {
            lock (State)
            {
                return State.TrafficPriority.ToList();
            }
        }

        public string GetNetworkWiFiDiags()
        {
            lock (State)
            {
                return State.WiFiDiags;
            }
        }

        public bool SetNetworkSSIDPreferredList(List<string> preferredList)
        {
            lock (State)
            {
                State.PreferredNetworks = preferredList?.ToList() ?? new List<string>();
                Log("preferred networks: " + string.Join(", ", State.PreferredNetworks));
                return true;
            }
        }

        public bool SetNetworkTrafficPriority(List<TrafficType> orderedList)
        {
            lock (State)
            {
                if (orderedList == null || orderedList.Count != Enum.GetValues(typeof(TrafficType)).Length || orderedList.Distinct().Count() != orderedList.Count)
                {
                    return false;
                }
                State.TrafficPriority = orderedList.ToList();
                Log("traffic priority: " + string.Join(", ", State.TrafficPriority));
                return true;
            }
        }

        public APSwitchGainInfo GetAPSwitchGainInfo()
        {
            lock (State)
            {
                return new APSwitchGainInfo { GainPercentage = State.APSwitchGainPercentage };
            }
        }

        #endregion

        #region IProximitySensor, IPrivacy

        public void SetOnboardingCompletionStatus(bool completed)
        {
            lock (State)
            {
                State.ProximityOnboardingComplete = completed;
                Log($"proximity sensor onboarding complete: {completed}");
            }
        }

        public bool IsCVFPlatform()
        {
            lock (State)
            {
                return State.CvfPlatform;
            }
        }

        public bool IsCameraOrMicrophonePrivacySupported()
        {
            lock (State)
            {
                return State.CameraOrMicrophonePrivacySupported;
            }
        }

        public bool IsSafeScreenSupported()
        {
            lock (State)
            {
                return State.SafeScreenSupported;
            }
        }

        #endregion

        #region IUpdate

        public bool StartDownloadAndInstallUpdate()
        {
            lock (State)
            {
                if (!State.UpdateAvailable)
                {
                    return false;
                }
                Log("update download and installation started");
                State.UpdateAvailable = false;
                return true;
            }
        }

        public bool IsUpdateAvailable()
        {
            lock (State)
            {
                return State.UpdateAvailable;
            }
        }

        public void SetDeferredInstallation(bool deferred)
        {
            lock (State)
            {
                State.DeferredInstallation = deferred;
                Log($"update installation deferred: {deferred}");
            }
        }

        #endregion

        #region ITelemetry

        public void Send(TelemetryEvent telemetryEvent)
        {
            if (TelemetryConsented())
            {
                Log("telemetry event " + telemetryEvent);
            }
        }

        public void SendConfigPolicyEvent()
        {
            if (TelemetryConsented())
            {
                Log("telemetry config policy event");
            }
        }

        private static bool TelemetryConsented()
        {
            lock (State)
            {
                return State.Settings.TryGetValue("ITelemetry.State", out var setting) && setting.Value is bool consented && consented;
            }
        }

        #endregion

        #region IRalveZaConfiguration

        public string[] RetrieveBetaFeaturesList()
        {
            lock (State)
            {
                return State.BetaFeatures.ToArray();
            }
        }

        /// <summary>
        /// After <paramref name="durationSeconds"/> the element "IRalveZaConfiguration.&lt;type&gt;.&lt;id&gt;.Status" becomes ShouldShow.
        /// </summary>
        public void StartSSBTimer(string type, string id, int durationSeconds, bool overwrite)
        {
            var statusName = $"IRalveZaConfiguration.{type}.{id}.Status";
            lock (State)
            {
                if (State.Timers.TryGetValue(statusName, out var running))
                {
                    if (!overwrite)
                    {
                        return;
                    }
                    running.Dispose();
                }
                Log($"timer for {statusName}: {durationSeconds} s");
                State.Timers[statusName] = new Timer(_ =>
                {
                    var changed = new List<string>();
                    lock (State)
                    {
                        State.Timers.Remove(statusName);
                        if (State.Settings.TryGetValue(statusName, out var status))
                        {
                            Store(status, DisplayableElementStatus.ShouldShow, changed);
                        }
                    }
                    State.NotifySettingsChanged(changed);
                }, null, TimeSpan.FromSeconds(Math.Max(0, durationSeconds)), Timeout.InfiniteTimeSpan);
            }
        }

        public void SetGUIOnboardingComplete(bool completed)
        {
            lock (State)
            {
                State.GuiOnboardingComplete = completed;
                Log($"GUI onboarding complete: {completed}");
            }
        }

        #endregion

        #region IAppPerformance

        public List<LearningApp> ListLearningApplication()
        {
            lock (State)
            {
                return State.LearningApps.Select(ServiceState.Copy).ToList();
            }
        }

        public List<AppProfile> ListProfiles()
        {
            lock (State)
            {
                return State.Profiles.Select(ServiceState.Copy).ToList();
            }
        }

        public bool StartLearning(string profileName, string processName, int priority)
        {
            lock (State)
            {
                if (string.IsNullOrEmpty(profileName) || State.LearningApps.Any(app => app.Name == profileName))
                {
                    return false;
                }
                State.LearningApps.Add(new LearningApp
                {
                    Name = profileName,
                    ProcessName = Path.GetFileName(processName),
                    ProcessPath = processName,
                    Priority = priority,
                    Status = LearningAppStatus.Monitoring
                });
                Log($"learning started: {profileName} ({processName}), priority {priority}");
                return true;
            }
        }

        public AppProfile ImportProfile(string filePath)
        {
            lock (State)
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }
                var profile = new AppProfile
                {
                    Name = Path.GetFileNameWithoutExtension(filePath),
                    ProcessPath = filePath,
                    Guid = Guid.NewGuid(),
                    Priority = State.LearningApps.Count + State.Profiles.Count(p => p.Imported) + 1,
                    Imported = true,
                    Enabled = true
                };
                State.Profiles.Add(profile);
                Log($"profile imported: {profile.Name} from {filePath}");
                return ServiceState.Copy(profile);
            }
        }

        public bool PauseLearning(string profileName) => SetLearningStatus(profileName, LearningAppStatus.Monitoring, LearningAppStatus.MonitoringPaused);

        public bool ResumeLearning(string profileName) => SetLearningStatus(profileName, LearningAppStatus.MonitoringPaused, LearningAppStatus.Monitoring);

        private static bool SetLearningStatus(string profileName, LearningAppStatus from, LearningAppStatus to)
        {
            lock (State)
            {
                var app = State.LearningApps.FirstOrDefault(a => a.Name == profileName && a.Status == from);
                if (app == null)
                {
                    return false;
                }
                app.Status = to;
                Log($"learning {profileName}: {to}");
                return true;
            }
        }

        public bool EnableProfileByName(string profileName) => SetProfileEnabled(profileName, true);

        public bool DisableProfileByName(string profileName) => SetProfileEnabled(profileName, false);

        private static bool SetProfileEnabled(string profileName, bool enabled)
        {
            lock (State)
            {
                var profile = State.Profiles.FirstOrDefault(p => p.Name == profileName);
                if (profile == null)
                {
                    return false;
                }
                profile.Enabled = enabled;
                Log($"profile {profileName} enabled: {enabled}");
                return true;
            }
        }

        public bool DeleteProfileAndLearningByName(string profileName)
        {
            lock (State)
            {
                var removed = State.LearningApps.RemoveAll(a => a.Name == profileName) + State.Profiles.RemoveAll(p => p.Name == profileName);
                Log($"profile and learning {profileName} deleted: {removed > 0}");
                return removed > 0;
            }
        }

        public bool SetAppPriorityByGuid(string profileGuid, int priority)
        {
            return Guid.TryParse(profileGuid, out var guid) && SetPriority(a => a.ProfileGuid == guid, p => p.Guid == guid, priority);
        }

        public bool SetAppPriorityByName(string profileName, int priority)
        {
            return SetPriority(a => a.Name == profileName, p => p.Name == profileName, priority);
        }

        private static bool SetPriority(Func<LearningApp, bool> isApp, Func<AppProfile, bool> isProfile, int priority)
        {
            lock (State)
            {
                var apps = State.LearningApps.Where(isApp).ToList();
                var profiles = State.Profiles.Where(isProfile).ToList();
                apps.ForEach(a => a.Priority = priority);
                profiles.ForEach(p => p.Priority = priority);
                return apps.Count + profiles.Count > 0;
            }
        }

        /// <summary>
        /// Restores the system defaults; the seed says whether that needs a restart.
        /// </summary>
        public Result RestoreToDefault(bool force)
        {
            lock (State)
            {
                Log($"system defaults restored ({State.RestoreState})");
                return SettingsChangeResult.Success(State.RestoreState);
            }
        }

        #endregion

        #region IAnalytics

        public DdvStatus GetDdvStatus()
        {
            lock (State)
            {
                return State.DdvStatus;
            }
        }

        public WorkloadAnalysisInfo GetWorkloadAnalysisInfo()
        {
            lock (State)
            {
                UpdateAnalyses();
                return ServiceState.Copy(State.Workload);
            }
        }

        public void StartWorkloadAnalysis(uint durationHours)
        {
            lock (State)
            {
                State.Workload = new WorkloadAnalysisInfo { StartTime = DateTime.Now, Duration = durationHours };
                State.WorkloadRunning = true;
                Log($"workload analysis started for {durationHours} h");
            }
        }

        public void StopWorkloadAnalysis()
        {
            lock (State)
            {
                State.WorkloadRunning = false;
                Log("workload analysis stopped");
            }
        }

        public bool IsWorkloadAnalysisRunning()
        {
            lock (State)
            {
                UpdateAnalyses();
                return State.WorkloadRunning;
            }
        }

        public string GetWorkloadReport()
        {
            lock (State)
            {
                UpdateAnalyses();
                return State.Workload.EndTime == DateTime.MaxValue ? null : State.WorkloadReport;
            }
        }

        public SystemAnalysisInfo GetSystemAnalysisInfo()
        {
            lock (State)
            {
                UpdateAnalyses();
                return ServiceState.Copy(State.SystemAnalysis);
            }
        }

        public void StartSystemAnalysis(uint frequencyHours, uint reportCount)
        {
            lock (State)
            {
                State.SystemAnalysis = new SystemAnalysisInfo { StartTime = DateTime.Now, ReportFrequency = frequencyHours, ReportCount = reportCount };
                State.SystemAnalysisRunning = true;
                Log($"system analysis started: {reportCount} reports every {frequencyHours} h");
            }
        }

        public void StopSystemAnalysis()
        {
            lock (State)
            {
                UpdateAnalyses();
                State.SystemAnalysisRunning = false;
                Log("system analysis stopped");
            }
        }

        public bool IsSystemAnalysisRunning()
        {
            lock (State)
            {
                UpdateAnalyses();
                return State.SystemAnalysisRunning;
            }
        }

        public List<SystemReport> GetSystemReports()
        {
            lock (State)
            {
                return State.SystemReports.Select(ServiceState.Copy).ToList();
            }
        }

        public SystemInformation GetSystemInformation()
        {
            lock (State)
            {
                return ServiceState.Copy(State.SystemInformation);
            }
        }

        public ProcessorInformation GetAllProcessorInformation()
        {
            lock (State)
            {
                return ServiceState.Copy(State.ProcessorInformation);
            }
        }

        /// <summary>
        /// Ends the runs whose time is over: a finished run has an end time (its report is the seed's report).
        /// </summary>
        private static void UpdateAnalyses()
        {
            var now = DateTime.Now;
            var workload = State.Workload;
            if (State.WorkloadRunning && now >= workload.StartTime.AddHours(workload.Duration))
            {
                State.WorkloadRunning = false;
                workload.EndTime = workload.StartTime.AddHours(workload.Duration);
            }

            var system = State.SystemAnalysis;
            if (State.SystemAnalysisRunning)
            {
                var elapsedReports = system.ReportFrequency == 0 ? system.ReportCount : Math.Floor((now - system.StartTime).TotalHours / system.ReportFrequency);
                system.GeneratedReportCount = (uint)Math.Min(system.ReportCount, elapsedReports);
                if (system.GeneratedReportCount > 0)
                {
                    system.EndTime = system.StartTime.AddHours(system.ReportFrequency * system.GeneratedReportCount);
                }
                State.SystemAnalysisRunning = system.GeneratedReportCount < system.ReportCount;
            }
        }

        #endregion

        #region IToast

        public IEnumerable<ToastNotificationModel> GetList()
        {
            lock (State)
            {
                return State.Toasts.ToList();
            }
        }

        public bool RemoveAll()
        {
            lock (State)
            {
                Log($"{State.Toasts.Count} pending toasts removed");
                State.Toasts.Clear();
                return true;
            }
        }

        public bool ActionTriggered(ActionInfo actionInfo)
        {
            Log("toast action " + actionInfo);
            return actionInfo != null;
        }

        #endregion

        #region IClientAnnunciator

        public ConnectionContext RegisterClient(ClientDescriptor clientDescriptor)
        {
            var context = State.Register(clientDescriptor.Listener);
            Log($"client {context.ClientId} registered for messages");
            return context;
        }

        #endregion
    }
}
