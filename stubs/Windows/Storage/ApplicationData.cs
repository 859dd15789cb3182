// Stand-in for WinRT Windows.Storage.ApplicationData (needs package identity): the app's local settings,
// kept in %LOCALAPPDATA%\RalveZa\LocalSettings.xml and written on each change so they survive a restart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Windows.Storage
{
    /// <summary>
    /// How <see cref="ApplicationDataContainer.CreateContainer"/> treats a missing container.
    /// </summary>
    public enum ApplicationDataCreateDisposition
    {
        /// <summary>Creates the container if it does not exist.</summary>
        Always
    }

    /// <summary>
    /// The app's data stores.
    /// </summary>
    public sealed class ApplicationData
    {
        private static readonly Lazy<ApplicationData> _Current = new Lazy<ApplicationData>(() => new ApplicationData());

        private ApplicationData()
        {
            LocalSettings = new LocalSettingsFile(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalveZa", "LocalSettings.xml")).Root;
        }

        /// <summary>
        /// Gets the app's data.
        /// </summary>
        public static ApplicationData Current => _Current.Value;

        /// <summary>
        /// Gets the root container of the local settings.
        /// </summary>
        public ApplicationDataContainer LocalSettings { get; }
    }

    /// <summary>
    /// A settings container: values and child containers.
    /// </summary>
    public sealed class ApplicationDataContainer
    {
        private readonly LocalSettingsFile _File;
        internal readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, ApplicationDataContainer> _Containers = new Dictionary<string, ApplicationDataContainer>();

        internal ApplicationDataContainer(LocalSettingsFile file)
        {
            _File = file;
            Values = new ApplicationDataContainerSettings(this, file);
            Containers = new ReadOnlyDictionary<string, ApplicationDataContainer>(_Containers);
        }

        /// <summary>
        /// Gets the values of this container; reading a missing name gives null.
        /// </summary>
        public IDictionary<string, object> Values { get; }

        /// <summary>
        /// Gets the child containers by name.
        /// </summary>
        public IReadOnlyDictionary<string, ApplicationDataContainer> Containers { get; }

        /// <summary>
        /// Gets the child container <paramref name="name"/>, creating it if it does not exist.
        /// </summary>
        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            lock (_File.Sync)
            {
                if (!_Containers.TryGetValue(name, out var container))
                {
                    container = new ApplicationDataContainer(_File);
                    _Containers.Add(name, container);
                    _File.Save();
                }
                return container;
            }
        }
    }

    /// <summary>
    /// The values of a container; each change is written to the settings file.
    /// </summary>
    internal sealed class ApplicationDataContainerSettings : IDictionary<string, object>
    {
        private readonly ApplicationDataContainer _Container;
        private readonly LocalSettingsFile _File;

        internal ApplicationDataContainerSettings(ApplicationDataContainer container, LocalSettingsFile file)
        {
            _Container = container;
            _File = file;
        }

        public object this[string key]
        {
            get
            {
                lock (_File.Sync)
                {
                    return _Container._Values.TryGetValue(key, out var value) ? value : null;
                }
            }
            set
            {
                lock (_File.Sync)
                {
                    if (value == null)
                    {
                        _Container._Values.Remove(key);
                    }
                    else
                    {
                        // No length or size check is made here, whereas WinRT limits a setting's
                        // name to 255 characters and its value to 8K bytes.
                        LocalSettingsFile.CheckSupported(value);
                        _Container._Values[key] = value;
                    }
                    _File.Save();
                }
            }
        }

        public ICollection<string> Keys
        {
            get { lock (_File.Sync) { return _Container._Values.Keys.ToList(); } }
        }

        public ICollection<object> Values
        {
            get { lock (_File.Sync) { return _Container._Values.Values.ToList(); } }
        }

        public int Count
        {
            get { lock (_File.Sync) { return _Container._Values.Count; } }
        }

        public bool IsReadOnly => false;

        public void Add(string key, object value)
        {
            lock (_File.Sync)
            {
                LocalSettingsFile.CheckSupported(value);
                _Container._Values.Add(key, value);
                _File.Save();
            }
        }

        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);

        public bool Remove(string key)
        {
            lock (_File.Sync)
            {
                bool removed = _Container._Values.Remove(key);
                if (removed)
                {
                    _File.Save();
                }
                return removed;
            }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            lock (_File.Sync)
            {
                return Contains(item) && Remove(item.Key);
            }
        }

        public void Clear()
        {
            lock (_File.Sync)
            {
                _Container._Values.Clear();
                _File.Save();
            }
        }

        public bool ContainsKey(string key)
        {
            lock (_File.Sync) { return _Container._Values.ContainsKey(key); }
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            lock (_File.Sync) { return ((ICollection<KeyValuePair<string, object>>)_Container._Values).Contains(item); }
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (_File.Sync) { return _Container._Values.TryGetValue(key, out value); }
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            lock (_File.Sync) { ((ICollection<KeyValuePair<string, object>>)_Container._Values).CopyTo(array, arrayIndex); }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            lock (_File.Sync) { return _Container._Values.ToList().GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The settings file: loads the container tree once and saves the whole tree after each change.
    /// A value is kept with its type (a <see cref="TypeCode"/>) so it reads back as the type it was stored with.
    /// </summary>
    internal sealed class LocalSettingsFile
    {
        private readonly string _Path;

        internal LocalSettingsFile(string path)
        {
            _Path = path;
            Root = new ApplicationDataContainer(this);
            if (File.Exists(_Path))
            {
                Read(Root, XDocument.Load(_Path, LoadOptions.PreserveWhitespace).Root);
            }
        }

        internal object Sync { get; } = new object();

        internal ApplicationDataContainer Root { get; }

        internal static void CheckSupported(object value)
        {
            TypeCode typeCode = Convert.GetTypeCode(value);
            // Only values whose TypeCode is a simple type are accepted (numbers, bool, char,
            // string, DateTime); any other value throws here. WinRT local settings also store
            // types such as Guid, TimeSpan, DateTimeOffset, Point, Size, Rect, arrays and
            // ApplicationDataCompositeValue.
            if (typeCode == TypeCode.Object || typeCode == TypeCode.DBNull || typeCode == TypeCode.Empty)
            {
                throw new ArgumentException($"Data of type {value?.GetType()} is not supported in the local settings.");
            }
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_Path));
            new XDocument(Write(new XElement("container"), Root)).Save(_Path, SaveOptions.DisableFormatting);
        }

        private void Read(ApplicationDataContainer container, XElement element)
        {
            foreach (XElement value in element.Elements("value"))
            {
                var typeCode = (TypeCode)Enum.Parse(typeof(TypeCode), (string)value.Attribute("type"));
                container._Values[(string)value.Attribute("name")] = typeCode == TypeCode.DateTime
                    ? DateTime.Parse(value.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : Convert.ChangeType(value.Value, typeCode, CultureInfo.InvariantCulture);
            }
            foreach (XElement child in element.Elements("container"))
            {
                var childContainer = new ApplicationDataContainer(this);
                container._Containers[(string)child.Attribute("name")] = childContainer;
                Read(childContainer, child);
            }
        }

        private static XElement Write(XElement element, ApplicationDataContainer container)
        {
            foreach (var value in container._Values)
            {
                element.Add(new XElement("value",
                    new XAttribute("name", value.Key),
                    new XAttribute("type", Convert.GetTypeCode(value.Value)),
                    Format(value.Value)));
            }
            foreach (var child in container._Containers)
            {
                element.Add(Write(new XElement("container", new XAttribute("name", child.Key)), child.Value));
            }
            return element;
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case double number:
                    return number.ToString("R", CultureInfo.InvariantCulture);
                case float number:
                    return number.ToString("R", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
