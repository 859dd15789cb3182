using System.Collections.ObjectModel;
using RalveZa.UI.Models;

namespace RalveZa.UI.Services
{
    /// <summary>
    /// Defines the plugin service contract.
    /// </summary>
    public interface IPluginService
    {
        /// <summary>
        /// Returns a plugin of type T.
        /// </summary>
        /// <typeparam name="T">Type of plugin.</typeparam>
        /// <returns>Plugin instance.</returns>
        T GetPlugin<T>() where T : Plugin;

        /// <summary>
        /// Gets the activated plugins.
        /// </summary>
        /// <returns>Collection of Plugin.</returns>
        ObservableCollection<Plugin> GetActivatedPlugins();
    }
}
