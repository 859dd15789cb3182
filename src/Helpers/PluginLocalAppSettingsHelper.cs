using Torritix.Asimov.Logger;
using System;
using Windows.Storage;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Reads and writes the plug-ins' values in the application's local settings.
    /// </summary>
    public static class PluginLocalAppSettingsHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PluginLocalAppSettingsHelper));

        /// <summary>
        /// Gets a local app setting.
        /// </summary>
        /// <param name="key">The name of the setting.</param>
        /// <returns>The value of the setting, or null if it is not set.</returns>
        public static object GetLocalAppSetting(string key)
        {
            // A failed read is logged and returned as null, the same as an unset key.
            try
            {
                return ApplicationData.Current.LocalSettings.Values[key];
            }
            catch (Exception e)
            {
                _Logger.Error($"Failed to get local app setting {key}", e);
            }

            return null;
        }

        /// <summary>
        /// Sets a local app setting.
        /// </summary>
        /// <param name="key">The name of the setting.</param>
        /// <param name="value">The value to set.</param>
        public static void SetLocalAppSetting(string key, object value)
        {
            // A failed write is only logged; the caller gets no sign of it.
            try
            {
                ApplicationData.Current.LocalSettings.Values[key] = value;
            }
            catch (Exception e)
            {
                _Logger.Error($"Failed to set local app setting {key}", e);
            }
        }
    }
}
