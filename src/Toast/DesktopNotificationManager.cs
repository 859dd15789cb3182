using Torritix.Asimov.Logger;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Windows.UI.Notifications;

namespace RalveZa.UI.Toast
{
    /// <summary>
    /// Connects the desktop application to the Windows toast notifications:
    /// registers the COM activator Windows calls when a toast is clicked, and gives access to the shown toasts.
    /// </summary>
    public static class DesktopNotificationManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DesktopNotificationManager));

        /// <summary>
        /// The launch argument Windows passes when it starts the application to deliver a toast activation.
        /// </summary>
        private const string ToastActivatedLaunchArg = "-ToastActivated";

        /// <summary>
        /// Gets the history of the application's toasts in the action center.
        /// </summary>
        public static ToastNotificationHistory History => ToastNotificationManager.History;

        /// <summary>
        /// Registers the activator class with COM, so Windows calls it when a toast of the application is clicked,
        /// and writes the COM server key that starts the application with <see cref="ToastActivatedLaunchArg"/> when it is not running.
        /// </summary>
        /// <typeparam name="T">The COM-visible activator class; its [Guid] is the toast activator CLSID.</typeparam>
        public static void RegisterActivator<T>() where T : INotificationActivationCallback, new()
        {
            try
            {
                string exePath = Process.GetCurrentProcess().MainModule.FileName;
                // The doubled braces put the GUID of T in braces, so the key path is the CLSID
                // that Windows looks up for the activator. Writing under the current user needs no
                // elevation.
                using (var key = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Classes\CLSID\{{{typeof(T).GUID}}}\LocalServer32"))
                {
                    // The unnamed default value is the command line COM runs to start the server.
                    // The path is quoted so that spaces in it do not split the command.
                    key.SetValue(null, $"\"{exePath}\" {ToastActivatedLaunchArg}");
                }

                // With MultipleUse one class object serves every activation while the process
                // runs. LocalServer makes it reachable from other processes.
                new RegistrationServices().RegisterTypeForComClients(typeof(T), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
                _Logger.Info($"Toast activator {typeof(T).GUID} registered");
            }
            catch (Exception e)
            {
                // Failure is only logged; the application keeps running without a registered
                // activator.
                _Logger.Error("Failed to register the toast activator", e);
            }
        }
    }
}
