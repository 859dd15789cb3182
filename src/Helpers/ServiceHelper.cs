using System;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// This class includes some helper functions for service monitor.
    /// </summary>
    public static class ServiceHelper
    {
        //Delegate
        public delegate void ServiceStopEventHandler();

        /// <summary>
        /// Gets if a service is available.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public static bool IsServiceAvailable(string serviceName)
        {
            try
            {
                // Creating the controller does not look the service up. Reading ServiceName does,
                // and an unknown name throws, which gives false here.
                using (var controller = new ServiceController(serviceName))
                {
                    return !string.IsNullOrEmpty(controller.ServiceName);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gets if a service is started.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public static bool IsServiceRunning(string serviceName)
        {
            // Any error, including an unknown service, reads as not running.
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    if (ServiceControllerStatus.Running == controller.Status)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gets if a service is stopped or being stopped.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param> 
        public static bool IsServiceStoppedOrStopping(string serviceName)
        {
            // An unknown service also gives false here, not "stopped".
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    if (ServiceControllerStatus.StopPending == controller.Status ||
                        ServiceControllerStatus.Stopped == controller.Status)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Waits asynchronously until a Windows service is running or the timeout elapses.
        /// </summary>
        /// <param name="serviceName">The name of the Windows service to monitor.</param>
        /// <param name="timeout">The maximum amount of time to wait for the service to start.</param>
        /// <returns>A task that represents the asynchronous monitoring operation.</returns>
        public static Task MonitorServiceStartAsync(string serviceName, TimeSpan timeout)
        {
            // The task completes both when Running is reached and on timeout, because the
            // TimeoutException is swallowed. Check IsServiceRunning afterwards to tell which.
            return Task.Run(() =>
            {
                try
                {
                    using (var controller = new ServiceController(serviceName))
                    {
                        controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Monitors the state of a Windows service asynchronously and performs a specific action 
        /// when the service is in a stop pending state and when it is stopped.
        /// </summary>
        /// <param name="serviceName">The name of the Windows service to monitor.</param>
        /// <param name="handler">The action to perform when the service is stop pending or stopped.</param>
        public static void MonitorServiceStop(string serviceName, ServiceStopEventHandler handler)
        {
            // The two tasks run independently, so the handler can run twice on thread-pool
            // threads: once on StopPending and again on Stopped. If the service is already
            // stopped, both call it at once.
            Task.Run(() =>
            {
                using (var controller = new ServiceController(serviceName))
                {
                    // Polls every 250 ms. Refresh is needed because Status is cached by the
                    // controller.
                    while (controller.Status != ServiceControllerStatus.StopPending && controller.Status != ServiceControllerStatus.Stopped)
                    {
                        System.Threading.Thread.Sleep(250);
                        controller.Refresh();
                    }
                }

                handler();
            });
            Task.Run(() =>
            {
                using (var controller = new ServiceController(serviceName))
                {
                    // No timeout is given, so this task waits for as long as the service keeps
                    // running.
                    controller.WaitForStatus(ServiceControllerStatus.Stopped);
                }

                handler();
            });
         }
    }
}
