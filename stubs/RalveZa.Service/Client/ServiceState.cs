// Stand-in for the RalveZa service: the one in-process state behind every contract proxy, seeded at first use from
// ServiceSeed.xml beside the program (or the file named by the RALVEZA_SEED environment variable).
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
        public ValueSetState RestoreState;

        public DdvStatus DdvStatus = DdvStatus.Unavailable;
        public WorkloadAnalysisInfo Workload = new WorkloadAnalysisInfo();
        public bool WorkloadRunning;
        public string WorkloadReport;
        public SystemAnalysisInfo SystemAnalysis = new SystemAnalysisInfo();
        public bool SystemAnalysisRunning;
        public SystemInformation SystemInformation = new SystemInformation();
        public ProcessorInformation ProcessorInformation = new ProcessorInformation();
        public List<SystemReport> SystemReports = new List<SystemReport>();

        public List<ToastNotificationModel> Toasts = new List<ToastNotificationModel>();

        #endregion

        #region Runtime state

        public readonly Dictionary<string, Timer> Timers = new Dictionary<string, Timer>();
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
                    return _Current ?? (_Current = Load(SeedPath));
                }
            }
        }

        public static string SeedPath => Environment.GetEnvironmentVariable("RALVEZA_SEED") is string path && path.Length > 0
            ? path
            : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceSeed.xml");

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
                setting.Value = ConvertText((string)e.Attribute("Value") ?? "", setting.Type);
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
            state.RestoreState = (ValueSetState)ConvertText((string)appPerformance?.Attribute("RestoreState") ?? "Applied", typeof(ValueSetState));
            state.LearningApps = appPerformance?.Elements("LearningApp").Select(Read<LearningApp>).ToList() ?? state.LearningApps;
            state.Profiles = appPerformance?.Elements("AppProfile").Select(Read<AppProfile>).ToList() ?? state.Profiles;

            var analytics = root.Element("Analytics");
            if (analytics != null)
            {
                state.DdvStatus = (DdvStatus)ConvertText((string)analytics.Attribute("DdvStatus") ?? "Unavailable", typeof(DdvStatus));
                state.WorkloadRunning = (bool?)analytics.Element("WorkloadAnalysisInfo")?.Attribute("Running") ?? false;
                state.Workload = Read<WorkloadAnalysisInfo>(analytics.Element("WorkloadAnalysisInfo"));
                state.WorkloadReport = FullPath((string)analytics.Element("WorkloadReport")?.Attribute("FilePath"));
                state.SystemAnalysisRunning = (bool?)analytics.Element("SystemAnalysisInfo")?.Attribute("Running") ?? false;
                state.SystemAnalysis = Read<SystemAnalysisInfo>(analytics.Element("SystemAnalysisInfo"));
                state.SystemInformation = Read<SystemInformation>(analytics.Element("SystemInformation"));
                state.SystemReports = analytics.Elements("SystemReport").Select(Read<SystemReport>).ToList();
                state.SystemReports.ForEach(report => report.FilePath = FullPath(report.FilePath));
            }

            state.Toasts = root.Elements("Toasts").Elements("Toast").Select(ReadToast).ToList();
            WritePerformanceFeed(root.Element("PerformanceFeed"));
            return state;
        }

        /// <summary>
        /// Writes the seed's feed entries, one JSON object per line, as the service's performance feed log
        /// (%ProgramData%\Torritix\RalveZa\PerformanceFeed.log) when there is no log yet.
        /// </summary>
        private static void WritePerformanceFeed(XElement feed)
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

        private static ToastNotificationModel ReadToast(XElement e)
        {
            var toast = Read<ToastNotificationModel>(e);
            if (toast.Id == Guid.Empty)
            {
                toast.Id = Guid.NewGuid();
            }

            KeyValuePair<string, string> Pair(XElement item) => new KeyValuePair<string, string>((string)item.Attribute("Key"), (string)item.Attribute("Value"));
            foreach (var child in e.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "TextBox": toast.TextBoxes.Add(Read<ToastTextBoxModel>(child)); break;
                    case "Button": toast.Buttons.Add(Read<ToastButtonModel>(child)); break;
                    case "ContextMenuItem": toast.ContextMenu.Add(Read<ToastContextMenuItemModel>(child)); break;
                    case "Data": (toast.NotificationData ?? (toast.NotificationData = new List<KeyValuePair<string, string>>())).Add(Pair(child)); break;
                    case "Token": toast.WordingTokenDictionary.Add(Pair(child)); break;
                    case "Dropdown":
                        var dropdown = Read<ToastDropdownModel>(child);
                        dropdown.DropdownItems.AddRange(child.Elements("Item").Select(Read<ToastDropdownItemModel>));
                        toast.Dropdowns.Add(dropdown);
                        break;
                    default: toast.VisualChildren.Add(ReadVisual(child)); break;
                }
            }
            return toast;
        }

        private static object ReadVisual(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "Text": return Read<ToastAdaptiveText>(e);
                case "Image": return Read<ToastAdaptiveImage>(e);
                case "ProgressBar": return Read<ToastAdaptiveProgressBar>(e);
                case "Group":
                    var group = new ToastAdaptiveGroup();
                    foreach (var s in e.Elements("Subgroup"))
                    {
                        var subgroup = Read<ToastAdaptiveSubgroup>(s);
                        subgroup.Children.AddRange(s.Elements().Select(ReadVisual));
                        group.Children.Add(subgroup);
                    }
                    return group;
                default: throw new InvalidDataException($"Unknown toast element {e.Name} in the seed file.");
            }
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
