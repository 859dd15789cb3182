// Stand-in for the RalveZa service: the one in-process state behind every contract proxy, seeded at first use from
// ServiceSeed.xml beside the program (or the file named by the RALVEZA_SEED environment variable); what the service is
// told is saved to %LOCALAPPDATA%\RalveZa\ServiceState.xml and loaded over the seed at the next start.
namespace RalveZa.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using RalveZa.Contract;
    using RalveZa.Contract.Analytics;
    using RalveZa.Contract.AppPerformance;
    using RalveZa.Contract.ClientAnnunciator;
    using RalveZa.Contract.Common;
    using RalveZa.Contract.Network;
    using RalveZa.Contract.Settings;
    using RalveZa.Contract.Toast;

    internal sealed class ServiceState
    {
        #region Seeded state

        public class Setting
        {
            public string Name;
            public Type Type;
            public object Value;
            public object SeedValue;
            public bool Locked;
            public DependencyFailCode? DependencyFailure;
        }

        public readonly Dictionary<string, Setting> Settings = new Dictionary<string, Setting>(StringComparer.Ordinal);
        public readonly Dictionary<string, PluginStateInfo> PluginStates = new Dictionary<string, PluginStateInfo>();

        public string[] AudioFeatures = new string[0];

        public List<string> PreferredNetworks = new List<string>();
        public List<string> NetworksWithinRange = new List<string>();
        public List<string> NetworksOutOfRange = new List<string>();
        public List<TrafficType> TrafficPriority = new List<TrafficType>();
        public string WiFiDiags;
        public double APSwitchGainPercentage;

        public bool CvfPlatform;
        public bool ProximityOnboardingComplete;
        public bool CameraOrMicrophonePrivacySupported;
        public bool SafeScreenSupported;

        public bool UpdateAvailable;
        public bool DeferredInstallation;

        public string[] BetaFeatures = new string[0];
        public bool GuiOnboardingComplete;

        public List<LearningApp> LearningApps = new List<LearningApp>();
        public List<AppProfile> Profiles = new List<AppProfile>();
        public bool OptimizationApplied;

        public DdvStatus DdvStatus = DdvStatus.Unavailable;
        public WorkloadAnalysisInfo Workload = new WorkloadAnalysisInfo();
        public bool WorkloadRunning;
        public string WorkloadReport;
        public string WorkloadSample;
        public SystemAnalysisInfo SystemAnalysis = new SystemAnalysisInfo();
        public bool SystemAnalysisRunning;
        public SystemInformation SystemInformation = new SystemInformation();
        public ProcessorInformation ProcessorInformation = new ProcessorInformation();
        public List<SystemReport> SystemReports = new List<SystemReport>();
        public List<string> SystemReportSamples = new List<string>();

        public List<ToastNotificationModel> Toasts = new List<ToastNotificationModel>();
        public HashSet<Guid> SentToasts = new HashSet<Guid>();

        #endregion

        #region Runtime state

        public readonly Dictionary<string, Timer> Timers = new Dictionary<string, Timer>();
        public readonly Dictionary<string, DateTime> KeptTimers = new Dictionary<string, DateTime>();
        public bool? WalkAwayLockBeforeSnooze;

        private readonly Dictionary<int, IMessageListener> _Listeners = new Dictionary<int, IMessageListener>();
        private readonly Dictionary<int, ConnectionContext> _Connections = new Dictionary<int, ConnectionContext>();
        private int _LastClientId;

        #endregion

        private static readonly object _Sync = new object();
        private static ServiceState _Current;

        /// <summary>
        /// The service state; lock it while reading or changing it.
        /// </summary>
        public static ServiceState Current
        {
            get
            {
                lock (_Sync)
                {
                    if (_Current == null)
                    {
                        _Current = Load(SeedPath);
                        InProcessService.ArmTimers(_Current);
                    }
                    return _Current;
                }
            }
        }

        public static string SeedPath => Environment.GetEnvironmentVariable("RALVEZA_SEED") is string path && path.Length > 0
            ? path
            : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceSeed.xml");

        /// <summary>
        /// The folder of the saved state and of the reports the stand-in writes.
        /// </summary>
        public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalveZa");

        private static string StatePath => Path.Combine(DataFolder, "ServiceState.xml");

        #region Listeners

        public ConnectionContext Register(IMessageListener listener)
        {
            lock (_Listeners)
            {
                var context = new ConnectionContext(++_LastClientId);
                _Listeners[context.ClientId] = listener;
                _Connections[context.ClientId] = context;
                return context;
            }
        }

        public void Unregister(IMessageListener listener)
        {
            lock (_Listeners)
            {
                foreach (var id in _Listeners.Where(pair => pair.Value == listener).Select(pair => pair.Key).ToList())
                {
                    _Listeners.Remove(id);
                    _Connections[id].IsOpen = false;
                    _Connections.Remove(id);
                }
            }
        }

        /// <summary>
        /// Sends a SettingsChangedMessage per contract to every registered listener, on a pool thread as a service callback arrives.
        /// </summary>
        public void NotifySettingsChanged(IEnumerable<string> changedNames)
        {
            List<IMessageListener> listeners;
            lock (_Listeners)
            {
                listeners = _Listeners.Values.ToList();
            }

            foreach (var group in changedNames.Distinct().GroupBy(name => name.Split('.')[0]))
            {
                // A change of "IX.Group.Id.Status" is also a change of "IX.Group" and "IX.Group.Id".
                var names = group.SelectMany(name =>
                {
                    var parts = name.Split('.');
                    return Enumerable.Range(2, Math.Max(0, parts.Length - 1)).Select(count => string.Join(".", parts.Take(count)));
                }).Distinct().Select(name => new SettingsName(name)).ToList();
                var message = new SettingsChangedMessage(new MessageSource(group.Key), names);
                Trace.TraceInformation($"RalveZa service: {group.Key} settings changed: {string.Join(", ", names)}");
                foreach (var listener in listeners)
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            listener.Receive(message);
                        }
                        catch (Exception e)
                        {
                            Trace.TraceWarning($"RalveZa service: a listener failed on {group.Key} settings changed: {e}");
                        }
                    });
                }
            }
        }

        #endregion

        #region Seed

        private static ServiceState Load(string seedPath)
        {
            var state = new ServiceState();
            if (!File.Exists(seedPath))
            {
                Trace.TraceWarning($"RalveZa service: no seed file at {seedPath}; starting with no settings.");
                return state;
            }

            Trace.TraceInformation($"RalveZa service: seeding from {seedPath}");
            var root = XDocument.Load(seedPath).Root;
            var seedFolder = Path.GetDirectoryName(Path.GetFullPath(seedPath));
            string FullPath(string path) => string.IsNullOrEmpty(path) ? path : Path.GetFullPath(Path.Combine(seedFolder, path));
            List<string> Items(XElement parent, string name) => parent?.Elements(name).Select(item => item.Value.Trim()).ToList() ?? new List<string>();

            foreach (var e in root.Elements("Settings").Elements("Setting"))
            {
                var setting = new Setting
                {
                    Name = (string)e.Attribute("Name"),
                    Type = ResolveType((string)e.Attribute("Type") ?? "String"),
                    Locked = (bool?)e.Attribute("Locked") ?? false,
                    DependencyFailure = e.Attribute("DependencyFailure") is XAttribute failure ? (DependencyFailCode?)ConvertText(failure.Value, typeof(DependencyFailCode)) : null
                };
                setting.Value = setting.SeedValue = ConvertText((string)e.Attribute("Value") ?? "", setting.Type);
                state.Settings[setting.Name] = setting;
            }

            foreach (var e in root.Elements("Plugins").Elements("Plugin"))
            {
                var failCode = (string)e.Attribute("FailCode");
                var info = string.IsNullOrEmpty(failCode)
                    ? new PluginStateInfo()
                    : new DependencyFailurePluginStateInfo { FailCode = (DependencyFailCode)ConvertText(failCode, typeof(DependencyFailCode)) };
                info.State = (PluginState)ConvertText((string)e.Attribute("State"), typeof(PluginState));
                state.PluginStates[(string)e.Attribute("Contract")] = info;
            }

            var audio = root.Element("Audio");
            state.AudioFeatures = Items(audio, "SupportedFeature").ToArray();

            var network = root.Element("Network");
            state.PreferredNetworks = Items(network, "Preferred");
            state.NetworksWithinRange = Items(network, "WithinRange");
            state.NetworksOutOfRange = Items(network, "OutOfRange");
            state.TrafficPriority = Items(network, "TrafficPriority").Select(item => (TrafficType)ConvertText(item, typeof(TrafficType))).ToList();
            state.WiFiDiags = (string)network?.Element("WiFiDiags");
            state.APSwitchGainPercentage = (double?)network?.Attribute("APSwitchGainPercentage") ?? 0;

            state.CvfPlatform = (bool?)root.Element("ProximitySensor")?.Attribute("CVFPlatform") ?? false;
            state.CameraOrMicrophonePrivacySupported = (bool?)root.Element("Privacy")?.Attribute("CameraOrMicrophonePrivacySupported") ?? false;
            state.SafeScreenSupported = (bool?)root.Element("Privacy")?.Attribute("SafeScreenSupported") ?? false;
            state.UpdateAvailable = (bool?)root.Element("Update")?.Attribute("Available") ?? false;
            state.BetaFeatures = Items(root.Element("RalveZaConfiguration"), "BetaFeature").ToArray();

            var appPerformance = root.Element("AppPerformance");
            state.LearningApps = appPerformance?.Elements("LearningApp").Select(Read<LearningApp>).ToList() ?? state.LearningApps;
            state.Profiles = appPerformance?.Elements("AppProfile").Select(Read<AppProfile>).ToList() ?? state.Profiles;
            state.OptimizationApplied = state.Profiles.Any(profile => profile.Enabled);

            var analytics = root.Element("Analytics");
            if (analytics != null)
            {
                state.DdvStatus = (DdvStatus)ConvertText((string)analytics.Attribute("DdvStatus") ?? "Unavailable", typeof(DdvStatus));
                state.WorkloadRunning = (bool?)analytics.Element("WorkloadAnalysisInfo")?.Attribute("Running") ?? false;
                state.Workload = Read<WorkloadAnalysisInfo>(analytics.Element("WorkloadAnalysisInfo"));
                state.WorkloadReport = state.WorkloadSample = FullPath((string)analytics.Element("WorkloadReport")?.Attribute("FilePath"));
                state.SystemAnalysisRunning = (bool?)analytics.Element("SystemAnalysisInfo")?.Attribute("Running") ?? false;
                state.SystemAnalysis = Read<SystemAnalysisInfo>(analytics.Element("SystemAnalysisInfo"));
                state.SystemInformation = Read<SystemInformation>(analytics.Element("SystemInformation"));
                state.SystemReports = analytics.Elements("SystemReport").Select(Read<SystemReport>).ToList();
                state.SystemReports.ForEach(report => report.FilePath = FullPath(report.FilePath));
                state.SystemReportSamples = state.SystemReports.Select(report => report.FilePath).ToList();
            }

            WritePerformanceFeed(root.Element("PerformanceFeed"));
            if (File.Exists(StatePath))
            {
                Trace.TraceInformation($"RalveZa service: loading the saved state {StatePath}");
                state.Restore(XDocument.Load(StatePath).Root);
            }
            return state;
        }

        /// <summary>
        /// Writes the seed's feed entries, one JSON object per line, as the service's performance feed log
        /// (%ProgramData%\Torritix\RalveZa\PerformanceFeed.log) when there is no log yet.
        /// </summary>
        public static void WritePerformanceFeed(XElement feed)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "RalveZa", "PerformanceFeed.log");
            if (feed == null || File.Exists(path))
            {
                return;
            }

            string Json(string text) => "\"" + string.Concat(text.Select(c => c == '"' || c == '\\' ? "\\" + c : c < ' ' ? $"\\u{(int)c:x4}" : c.ToString())) + "\"";
            string Map(XElement entry, string name) => "{" + string.Join(",", entry.Elements(name).Select(e => Json((string)e.Attribute("Key")) + ":" + Json((string)e.Attribute("Value")))) + "}";
            var lines = feed.Elements("Entry").Select(entry => "{" + string.Join(",", entry.Attributes().Select(a => Json(a.Name.LocalName) + ":" + Json(a.Value))
                .Concat(new[] { "Data", "DataType", "DataFormatter" }.Select(name => Json(name) + ":" + Map(entry, name)))) + "}").ToList();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path, lines);
                Trace.TraceInformation($"RalveZa service: wrote {lines.Count} performance feed entries to {path}");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Trace.TraceWarning($"RalveZa service: cannot write the performance feed {path}: {e.Message}");
            }
        }

        private static Type ResolveType(string name)
        {
            return Type.GetType("System." + name)
                ?? typeof(ServiceState).Assembly.GetTypes().FirstOrDefault(type => type.IsPublic && type.Name == name)
                ?? throw new InvalidDataException($"Unknown setting type {name} in the seed file.");
        }

        /// <summary>
        /// Converts seed text (invariant culture) to <paramref name="type"/>.
        /// </summary>
        public static object ConvertText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text.Trim());
            }
            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Makes a <typeparamref name="T"/> whose properties are the element's attributes of the same names.
        /// </summary>
        private static T Read<T>(XElement e) where T : new()
        {
            var item = new T();
            foreach (var attribute in e?.Attributes() ?? Enumerable.Empty<XAttribute>())
            {
                var property = typeof(T).GetProperty(attribute.Name.LocalName);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(item, ConvertText(attribute.Value, property.PropertyType));
                }
                else if (attribute.Name.LocalName != "Running")
                {
                    Trace.TraceWarning($"RalveZa service: seed attribute {attribute.Name} of {e.Name} is not a property of {typeof(T).Name}.");
                }
            }
            return item;
        }

        #endregion

        #region Saved state

        /// <summary>
        /// Writes what the service was told (changed setting values, lists, runs, sent toasts and kept timers) to the state file.
        /// Call it with the state locked.
        /// </summary>
        public void Save()
        {
            var root = new XElement("ServiceState",
                new XAttribute("UpdateAvailable", UpdateAvailable),
                new XAttribute("OptimizationApplied", OptimizationApplied),
                WalkAwayLockBeforeSnooze.HasValue ? new XAttribute("WalkAwayLockBeforeSnooze", WalkAwayLockBeforeSnooze.Value) : null,
                Settings.Values.Where(setting => !Equals(setting.Value, setting.SeedValue)).Select(setting => new XElement("Setting", new XAttribute("Name", setting.Name), new XAttribute("Value", ToText(setting.Value)))),
                PreferredNetworks.Select(network => new XElement("PreferredNetwork", network)),
                TrafficPriority.Select(type => new XElement("TrafficPriority", type)),
                LearningApps.Select(app => Write("LearningApp", app)),
                Profiles.Select(profile => Write("AppProfile", profile)),
                Write("WorkloadAnalysisInfo", Workload, new XAttribute("Running", WorkloadRunning)),
                new XElement("WorkloadReport", WorkloadReport == null ? null : new XAttribute("FilePath", WorkloadReport)),
                Write("SystemAnalysisInfo", SystemAnalysis, new XAttribute("Running", SystemAnalysisRunning)),
                SystemReports.Select(report => Write("SystemReport", report)),
                SentToasts.Select(id => new XElement("SentToast", id)),
                KeptTimers.Select(timer => new XElement("Timer", new XAttribute("Name", timer.Key), new XAttribute("Due", ToText(timer.Value)))));
            try
            {
                Directory.CreateDirectory(DataFolder);
                root.Save(StatePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Trace.TraceWarning($"RalveZa service: cannot save the state {StatePath}: {e.Message}");
            }
        }

        /// <summary>
        /// Reads back what <see cref="Save"/> wrote, over the seeded state.
        /// </summary>
        private void Restore(XElement root)
        {
            foreach (var e in root.Elements("Setting"))
            {
                if (Settings.TryGetValue((string)e.Attribute("Name"), out var setting))
                {
                    setting.Value = ConvertText((string)e.Attribute("Value"), setting.Type);
                }
            }

            UpdateAvailable = (bool)root.Attribute("UpdateAvailable");
            OptimizationApplied = (bool)root.Attribute("OptimizationApplied");
            WalkAwayLockBeforeSnooze = (bool?)root.Attribute("WalkAwayLockBeforeSnooze");
            PreferredNetworks = root.Elements("PreferredNetwork").Select(e => e.Value).ToList();
            TrafficPriority = root.Elements("TrafficPriority").Select(e => (TrafficType)ConvertText(e.Value, typeof(TrafficType))).ToList();
            LearningApps = root.Elements("LearningApp").Select(Read<LearningApp>).ToList();
            Profiles = root.Elements("AppProfile").Select(Read<AppProfile>).ToList();
            Workload = Read<WorkloadAnalysisInfo>(root.Element("WorkloadAnalysisInfo"));
            WorkloadRunning = (bool)root.Element("WorkloadAnalysisInfo").Attribute("Running");
            WorkloadReport = (string)root.Element("WorkloadReport").Attribute("FilePath");
            SystemAnalysis = Read<SystemAnalysisInfo>(root.Element("SystemAnalysisInfo"));
            SystemAnalysisRunning = (bool)root.Element("SystemAnalysisInfo").Attribute("Running");
            SystemReports = root.Elements("SystemReport").Select(Read<SystemReport>).ToList();
            SentToasts = new HashSet<Guid>(root.Elements("SentToast").Select(e => Guid.Parse(e.Value)));
            foreach (var e in root.Elements("Timer"))
            {
                KeptTimers[(string)e.Attribute("Name")] = (DateTime)ConvertText((string)e.Attribute("Due"), typeof(DateTime));
            }
        }

        /// <summary>
        /// An element whose attributes are the item's properties that differ from a new item's (as <see cref="Read{T}"/> reads them).
        /// </summary>
        private static XElement Write<T>(string name, T item, params object[] more) where T : new()
        {
            var blank = new T();
            return new XElement(name, typeof(T).GetProperties()
                .Where(property => property.CanWrite && !Equals(property.GetValue(item), property.GetValue(blank)))
                .Select(property => new XAttribute(property.Name, ToText(property.GetValue(item)))), more);
        }

        /// <summary>
        /// Seed text (invariant culture; times as yyyy-MM-ddTHH:mm:ss) of a value, as <see cref="ConvertText"/> reads it.
        /// </summary>
        private static string ToText(object value) => value is DateTime time ? time.ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);

        #endregion

        #region Timers

        /// <summary>
        /// Calls <paramref name="fire"/> at <paramref name="due"/> (at once when that is past) in place of the timer of the same
        /// name; a kept timer's due time is saved with the state. Call it with the state locked.
        /// </summary>
        public void Arm(string name, DateTime due, bool kept, Action fire)
        {
            Disarm(name);
            if (kept)
            {
                KeptTimers[name] = due;
            }

            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (this)
                {
                    if (!Timers.TryGetValue(name, out var current) || current != timer)
                    {
                        return;
                    }
                    Disarm(name);
                }
                fire();
            }, null, TimeSpan.FromTicks(Math.Max(0, (due - DateTime.Now).Ticks)), Timeout.InfiniteTimeSpan);
            Timers[name] = timer;
        }

        public void Disarm(string name)
        {
            if (Timers.TryGetValue(name, out var timer))
            {
                timer.Dispose();
                Timers.Remove(name);
            }
            KeptTimers.Remove(name);
        }

        #endregion

        /// <summary>
        /// A copy of a contract data object, as the service hands out copies of its state.
        /// </summary>
        public static T Copy<T>(T item) where T : class
        {
            return item == null ? null : (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, null);
        }
    }
}
