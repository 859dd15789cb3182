/*
 * Builds the list of feature plugins shown to the user and keeps it in a static field, so that
 * GetPlugin can look one up by type later. GetActivatedPlugins rebuilds the list from scratch on
 * each call under a shared lock, and GetPlugin reads the most recent list under the same lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;

namespace RalveZa.UI.Services
{
    public class PluginService : IPluginService
    {
        private static readonly object _plugInsLock = new object();

        private static ObservableCollection<Plugin> _plugins;

        /// <summary>
        ///     Gets the plugins enabled for the system
        /// </summary>
        /// <returns>The plugins enabled</returns>
        public ObservableCollection<Plugin> GetActivatedPlugins()
        {
            lock (_plugInsLock)
            {
                // A new collection replaces the previous one, so a plugin that stops being
                // available disappears on the next call; the order of the checks below is the
                // order of the list.
                _plugins = new ObservableCollection<Plugin>();

                var appPerformancePlugin = new AppPerformancePlugin();
                if (appPerformancePlugin.IsAvailable)
                {
                    _plugins.Add(appPerformancePlugin);
                }

                var audioPlugin = new AudioPlugin();
                // The audio plugin is listed when its driver package is missing, even if it is not
                // otherwise available.
                if (audioPlugin.IsDriverNotFound || audioPlugin.IsAvailable)
                {
                    _plugins.Add(audioPlugin);
                }

                var proximityPlugin = new ProximitySensorPlugin();
                if (proximityPlugin.IsAvailable)
                {
                    _plugins.Add(proximityPlugin);
                }

                var smartPowerPlugin = new SmartPowerPlugin();
                if (smartPowerPlugin.IsAvailable)
                {
                    _plugins.Add(smartPowerPlugin);
                }

                var analyticsPlugin = new AnalyticsPlugin();
                // Analytics additionally requires PlatformHelper.IsPrecisionModel() to return
                // true.
                if (PlatformHelper.IsPrecisionModel() && analyticsPlugin.IsAvailable)
               {
                    _plugins.Add(analyticsPlugin);
                }

                var networkPlugin = new NetworkPlugin();
                if (networkPlugin.IsAvailable)
                {
                    _plugins.Add(networkPlugin);
                }

                return _plugins;
            }
        }

        public T GetPlugin<T>() where T : Plugin
        {
            // T must derive from Plugin; Plugin is not a subclass of itself, so
            // GetPlugin<Plugin>() throws.
            if (!typeof(T).IsSubclassOf(typeof(Plugin)))
                throw new Exception(typeof(T) + " is not a subclass of type Plugin.");

            lock (_plugInsLock)
            {
                // Matches the exact runtime type, so a plugin whose class derives from T is not
                // returned, and the result is null when no such plugin was activated. Relies on
                // GetActivatedPlugins having run, since _plugins starts null.
                return (T)_plugins.FirstOrDefault(p => p.GetType() == typeof(T));
            }
        }
    }
}
