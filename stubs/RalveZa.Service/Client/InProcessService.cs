// Stand-in for the RalveZa service: one in-process implementation of every contract RalveZa.UI opens, working on the
// shared ServiceState. It keeps, changes and saves state, runs the analyses on timers and announces their end with toasts;
// where the real service measures or learns it returns what the seed holds.
namespace RalveZa.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;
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
        private const string WorkloadTimer = "IAnalytics.WorkloadAnalysis";
        private const string SystemAnalysisTimer = "IAnalytics.SystemAnalysis";
        private const string NotifyLink = "ralveza.ui://toasthandler/notify/default";

        private readonly string _Contract;

        public InProcessService(string contract)
        {
            _Contract = contract;
        }

        private static ServiceState State => ServiceState.Current;

        private static void Log(string text) => Trace.TraceInformation("RalveZa service: " + text);

        /// <summary>
        /// Arms again the timers of a loaded state: the kept ones at their due times, and the running analyses.
        /// </summary>
        internal static void ArmTimers(ServiceState state)
        {
            lock (state)
            {
                foreach (var timer in state.KeptTimers.ToList())
                {
                    if (timer.Key == SnoozeTimerSetting)
                    {
                        ArmSnooze(timer.Value);
                    }
                    else
                    {
                        ArmStatus(timer.Key, timer.Value);
                    }
                }
                if (state.WorkloadRunning)
                {
                    state.Arm(WorkloadTimer, state.Workload.StartTime.AddHours(state.Workload.Duration), false, EndWorkloadAnalysis);
                }
                if (state.SystemAnalysisRunning)
                {
                    ArmNextSystemReport();
                }
            }
        }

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
                if (setting.Name.StartsWith("IRalveZaConfiguration.Suggestions.") && Equals(setting.Value, DisplayableElementStatus.Dismissed))
                {
                    // A suggestion the user dismissed stays dismissed.
                    return SettingsChangeResult.Success();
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
                State.Save();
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
            State.Disarm(SnoozeTimerSetting);
            if (!State.Settings.TryGetValue(WalkAwayLockSetting, out var walkAwayLock))
            {
                return;
            }

            if (minutes > 0)
            {
                State.WalkAwayLockBeforeSnooze = State.WalkAwayLockBeforeSnooze ?? (bool)walkAwayLock.Value;
                Store(walkAwayLock, false, changed);
                ArmSnooze(DateTime.Now.AddMinutes(minutes));
            }
            else if (State.WalkAwayLockBeforeSnooze.HasValue)
            {
                Store(walkAwayLock, State.WalkAwayLockBeforeSnooze.Value, changed);
                State.WalkAwayLockBeforeSnooze = null;
            }
        }

        private static void ArmSnooze(DateTime due)
        {
            State.Arm(SnoozeTimerSetting, due, true, () =>
            {
                var expired = new List<string>();
                lock (State)
                {
                    Store(State.Settings[SnoozeTimerSetting], 0, expired);
                    Snooze(0, expired);
                    State.Save();
                }
                State.NotifySettingsChanged(expired);
            });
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
                State.Save();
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
                State.Save();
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
                State.Save();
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
                if (State.Timers.ContainsKey(statusName) && !overwrite)
                {
                    return;
                }
                Log($"timer for {statusName}: {durationSeconds} s");
                ArmStatus(statusName, DateTime.Now.AddSeconds(Math.Max(0, durationSeconds)));
                State.Save();
            }
        }

        private static void ArmStatus(string statusName, DateTime due)
        {
            State.Arm(statusName, due, true, () =>
            {
                var changed = new List<string>();
                lock (State)
                {
                    if (State.Settings.TryGetValue(statusName, out var status))
                    {
                        Store(status, DisplayableElementStatus.ShouldShow, changed);
                    }
                    State.Save();
                }
                State.NotifySettingsChanged(changed);
            });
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
                State.OptimizationApplied = true;
                State.Save();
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
                State.OptimizationApplied = true;
                State.Save();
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
                State.Save();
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
                State.OptimizationApplied |= enabled;
                State.Save();
                return true;
            }
        }

        public bool DeleteProfileAndLearningByName(string profileName)
        {
            lock (State)
            {
                var removed = State.LearningApps.RemoveAll(a => a.Name == profileName) + State.Profiles.RemoveAll(p => p.Name == profileName);
                Log($"profile and learning {profileName} deleted: {removed > 0}");

                // The applications the page lists (learnings and imported profiles) keep their order, numbered 1..n.
                var order = State.LearningApps.Select(a => (a.Name, a.Priority)).Concat(State.Profiles.Where(p => p.Imported).Select(p => (p.Name, p.Priority)))
                    .OrderBy(app => app.Priority).Select(app => app.Name).Distinct().ToList();
                State.LearningApps.ForEach(a => a.Priority = order.IndexOf(a.Name) + 1);
                State.Profiles.Where(p => order.Contains(p.Name)).ToList().ForEach(p => p.Priority = order.IndexOf(p.Name) + 1);
                State.Save();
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
                State.Save();
                return apps.Count + profiles.Count > 0;
            }
        }

        /// <summary>
        /// Restores the system defaults: undoing an applied optimisation needs a restart; with none applied there is nothing to restore.
        /// </summary>
        public Result RestoreToDefault(bool force)
        {
            lock (State)
            {
                var restoreState = State.OptimizationApplied ? ValueSetState.RebootRequired : ValueSetState.Applied;
                State.OptimizationApplied = false;
                State.Save();
                Log($"system defaults restored ({restoreState})");
                return SettingsChangeResult.Success(restoreState);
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
                return ServiceState.Copy(State.Workload);
            }
        }

        public void StartWorkloadAnalysis(uint durationHours)
        {
            lock (State)
            {
                State.Workload = new WorkloadAnalysisInfo { StartTime = DateTime.Now, Duration = durationHours };
                State.WorkloadRunning = true;
                State.Arm(WorkloadTimer, State.Workload.StartTime.AddHours(durationHours), false, EndWorkloadAnalysis);
                State.Save();
                Log($"workload analysis started for {durationHours} h");
            }
        }

        public void StopWorkloadAnalysis()
        {
            lock (State)
            {
                State.WorkloadRunning = false;
                State.Disarm(WorkloadTimer);
                State.Save();
                Log("workload analysis stopped");
            }
        }

        public bool IsWorkloadAnalysisRunning()
        {
            lock (State)
            {
                return State.WorkloadRunning;
            }
        }

        public string GetWorkloadReport()
        {
            lock (State)
            {
                return State.Workload.EndTime == DateTime.MaxValue ? null : State.WorkloadReport;
            }
        }

        public SystemAnalysisInfo GetSystemAnalysisInfo()
        {
            lock (State)
            {
                return ServiceState.Copy(State.SystemAnalysis);
            }
        }

        public void StartSystemAnalysis(uint frequencyHours, uint reportCount)
        {
            lock (State)
            {
                State.SystemAnalysis = new SystemAnalysisInfo { StartTime = DateTime.Now, ReportFrequency = frequencyHours, ReportCount = reportCount };
                State.SystemAnalysisRunning = true;
                State.SystemReports.Clear();
                ArmNextSystemReport();
                State.Save();
                Log($"system analysis started: {reportCount} reports every {frequencyHours} h");
            }
        }

        public void StopSystemAnalysis()
        {
            lock (State)
            {
                State.SystemAnalysisRunning = false;
                State.Disarm(SystemAnalysisTimer);
                State.Save();
                Log("system analysis stopped");
            }
        }

        public bool IsSystemAnalysisRunning()
        {
            lock (State)
            {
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
        /// At the end of its hours the workload run ends: its report is the seed's sample with the times scaled to the run.
        /// </summary>
        private static void EndWorkloadAnalysis()
        {
            lock (State)
            {
                if (!State.WorkloadRunning)
                {
                    return;
                }
                var workload = State.Workload;
                State.WorkloadRunning = false;
                workload.EndTime = workload.StartTime.AddHours(workload.Duration);
                if (File.Exists(State.WorkloadSample))
                {
                    var report = XDocument.Load(State.WorkloadSample);
                    var times = report.Descendants().Attributes("Time").ToList();
                    var scale = workload.Duration * 60 / times.Select(time => (double)time).DefaultIfEmpty(1).Max();
                    times.ForEach(time => time.Value = XmlConvert.ToString((double)time * scale));
                    State.WorkloadReport = Path.Combine(ServiceState.DataFolder, "WorkloadReport.xml");
                    Directory.CreateDirectory(ServiceState.DataFolder);
                    report.Save(State.WorkloadReport);
                }
                Log($"workload analysis ended; report {State.WorkloadReport}");
                Announce("AnalysisWorkloadComplete", "Toast_AnalysisWorkloadComplete", GenericToastAction.NetworkAnalysisComplete);
            }
            LaunchNotify();
        }

        /// <summary>
        /// The next report of the system analysis is due one period after the last.
        /// </summary>
        private static void ArmNextSystemReport()
        {
            var system = State.SystemAnalysis;
            State.Arm(SystemAnalysisTimer, system.StartTime.AddHours(system.ReportFrequency * (system.GeneratedReportCount + 1.0)), false, () =>
            {
                bool ended;
                lock (State)
                {
                    if (!State.SystemAnalysisRunning)
                    {
                        return;
                    }
                    var report = new SystemReport
                    {
                        FilePath = State.SystemReportSamples.Count == 0 ? null : State.SystemReportSamples[(int)(system.GeneratedReportCount % State.SystemReportSamples.Count)],
                        StartTime = system.StartTime.AddHours(system.ReportFrequency * (double)system.GeneratedReportCount),
                        EndTime = system.StartTime.AddHours(system.ReportFrequency * (system.GeneratedReportCount + 1.0))
                    };
                    State.SystemReports.Add(report);
                    system.GeneratedReportCount++;
                    system.EndTime = report.EndTime;
                    ended = system.GeneratedReportCount >= system.ReportCount;
                    State.SystemAnalysisRunning = !ended;
                    Log($"system report {system.GeneratedReportCount} of {system.ReportCount}: {report.FilePath}");
                    if (ended)
                    {
                        Announce("SystemAnalysisComplete", "Toast_AnalysisSystemComplete", GenericToastAction.AnalysisComplete);
                    }
                    else
                    {
                        ArmNextSystemReport();
                    }
                    State.Save();
                }
                if (ended)
                {
                    LaunchNotify();
                }
            });
        }

        /// <summary>
        /// Queues the analytics page's refresh and the completion toast (texts from the UI's string table, a button and a body
        /// click that open the report).
        /// </summary>
        private static void Announce(string friendlyName, string textKey, GenericToastAction action)
        {
            State.Toasts.Add(new ToastNotificationModel { Id = Guid.NewGuid(), FriendlyName = "AnalyticsDataChanged", Contract = nameof(IAnalytics) });
            var toast = new ToastNotificationModel
            {
                Id = Guid.NewGuid(),
                FriendlyName = friendlyName,
                Contract = nameof(IAnalytics),
                Url = action.ToString(),
                Expiry = TimeSpan.FromDays(1)
            };
            toast.VisualChildren.Add(new ToastAdaptiveText { Text = textKey + "_Title" });
            toast.Buttons.Add(new ToastButtonModel { Id = action.ToString(), Text = textKey + "_Button", Type = ToastButtonType.Custom });
            State.Toasts.Add(toast);
        }

        /// <summary>
        /// Asks the program to fetch the toasts, as the service does: it starts the program with the notify link, which the
        /// running window receives.
        /// </summary>
        private static void LaunchNotify()
        {
            try
            {
                Process.Start(Process.GetCurrentProcess().MainModule.FileName, NotifyLink);
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is InvalidOperationException)
            {
                Trace.TraceWarning($"RalveZa service: cannot start the program with {NotifyLink}: {e.Message}");
            }
        }

        #endregion

        #region IToast

        /// <summary>
        /// The toasts waiting to be shown; none while the user turned notifications off.
        /// </summary>
        public IEnumerable<ToastNotificationModel> GetList()
        {
            lock (State)
            {
                if (State.Settings.TryGetValue("IToast.GlobalNotification", out var global) && Equals(global.Value, false))
                {
                    return new List<ToastNotificationModel>();
                }
                State.SentToasts.UnionWith(State.Toasts.Select(toast => toast.Id));
                State.Save();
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

        /// <summary>
        /// Records the user's action on a toast the service sent; refuses any other.
        /// </summary>
        public bool ActionTriggered(ActionInfo actionInfo)
        {
            lock (State)
            {
                if (actionInfo == null || !Guid.TryParse(actionInfo.ToastId, out var id) || !State.SentToasts.Contains(id))
                {
                    Log($"toast action refused: {actionInfo}");
                    return false;
                }
                Log("toast action " + actionInfo);
                return true;
            }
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
