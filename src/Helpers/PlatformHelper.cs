using Torritix.Asimov.Logger;
using System;
using System.Linq;
using System.Management;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides information about the platform (the PC) the application runs on.
    /// </summary>
    public static class PlatformHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PlatformHelper));

        private static string _SystemModel;
        private static string _ServiceTag;

        /// <summary>
        /// Gets whether the PC is a Precision model.
        /// </summary>
        /// <returns>True if the system model name holds "Precision".</returns>
        public static bool IsPrecisionModel()
        {
            // A model that cannot be read counts as not Precision. The match ignores case and may
            // be anywhere in the name.
            return (GetSystemModel() ?? string.Empty).IndexOf("Precision", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Gets the system model name of the PC (Win32_ComputerSystem.Model).
        /// </summary>
        /// <returns>The model name, or null if it cannot be read.</returns>
        public static string GetSystemModel()
        {
            // Only a non-null result is cached. After a failed read the next call queries WMI
            // again.
            return _SystemModel ?? (_SystemModel = GetWmiProperty("Win32_ComputerSystem", "Model"));
        }

        /// <summary>
        /// Gets the service tag of the PC (Win32_BIOS.SerialNumber).
        /// </summary>
        /// <returns>The service tag, or null if it cannot be read.</returns>
        public static string GetServiceTag()
        {
            return _ServiceTag ?? (_ServiceTag = GetWmiProperty("Win32_BIOS", "SerialNumber"));
        }

        private static string GetWmiProperty(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}"))
                {
                    // Only the first instance returned is used. With no instances the loop ends
                    // and the result is null.
                    foreach (ManagementObject item in searcher.Get().Cast<ManagementObject>())
                    {
                        return Convert.ToString(item.GetPropertyValue(property))?.Trim();
                    }
                }
            }
            catch (Exception e)
            {
                // WMI failures are logged and reported as null rather than thrown.
                _Logger.Error($"Failed to read {wmiClass}.{property}", e);
            }

            return null;
        }
    }
}
