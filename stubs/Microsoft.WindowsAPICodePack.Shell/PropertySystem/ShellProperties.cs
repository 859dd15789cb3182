// Stand-in for the Windows API Code Pack property system (the Windows shell property store): the properties of a
// shell item, reached as Properties.System.<Group>.<Name> and read from the item's values by canonical name.
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>
    /// The properties of a shell item.
    /// </summary>
    public class ShellProperties
    {
        internal ShellProperties(IDictionary<string, object> values)
        {
            System = new ShellSystemProperties(values);
        }

        /// <summary>
        /// Gets the properties of the "System" namespace.
        /// </summary>
        public ShellSystemProperties System { get; }
    }

    /// <summary>
    /// The "System.*" properties.
    /// </summary>
    public class ShellSystemProperties
    {
        internal ShellSystemProperties(IDictionary<string, object> values)
        {
            Link = new ShellLinkProperties(values);
            AppUserModel = new ShellAppUserModelProperties(values);
        }

        /// <summary>
        /// Gets the "System.Link.*" properties.
        /// </summary>
        public ShellLinkProperties Link { get; }

        /// <summary>
        /// Gets the "System.AppUserModel.*" properties.
        /// </summary>
        public ShellAppUserModelProperties AppUserModel { get; }
    }

    /// <summary>
    /// The "System.Link.*" properties.
    /// </summary>
    public class ShellLinkProperties
    {
        internal ShellLinkProperties(IDictionary<string, object> values)
        {
            TargetParsingPath = new ShellProperty<string>("System.Link.TargetParsingPath", values);
        }

        /// <summary>
        /// Gets the parsing path of the link target.
        /// </summary>
        public ShellProperty<string> TargetParsingPath { get; }
    }

    /// <summary>
    /// The "System.AppUserModel.*" properties.
    /// </summary>
    public class ShellAppUserModelProperties
    {
        internal ShellAppUserModelProperties(IDictionary<string, object> values)
        {
            ID = new ShellProperty<string>("System.AppUserModel.ID", values);
        }

        /// <summary>
        /// Gets the AppUserModelID.
        /// </summary>
        public ShellProperty<string> ID { get; }
    }

    /// <summary>
    /// A typed property of a shell item.
    /// </summary>
    public class ShellProperty<T>
    {
        private readonly string _CanonicalName;
        private readonly IDictionary<string, object> _Values;

        internal ShellProperty(string canonicalName, IDictionary<string, object> values)
        {
            _CanonicalName = canonicalName;
            _Values = values;
        }

        /// <summary>
        /// Gets the value of the property, or the default of <typeparamref name="T"/> when the item has none.
        /// </summary>
        public T Value => _Values.TryGetValue(_CanonicalName, out object value) ? (T)value : default(T);
    }
}
