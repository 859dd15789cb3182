using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Audio;
using RalveZa.Contract.Network;
using RalveZa.Contract.Settings;
using RalveZa.UI.Models;
using RalveZa.UI.Strings;
using System;
using System.Collections.Generic;
using static RalveZa.Contract.Network.INetwork;

namespace RalveZa.UI.Services
{
    /// <summary>
    /// Instance properties wrap INetwork settings. Static methods wrap INetwork calls, logging
    /// failures and mapping them to null or false.
    /// </summary>
    public class NetworkService : BaseCoreService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(NetworkService));
        private static INetwork _network = null;

        private static INetwork Network => _network ?? (_network = TheDoClient.Create<INetwork>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion)));
        public override string Name => "Network";
        public override string DisplayName => Resources.Network_Title;

        protected override string StateSettingName => "INetwork.State";

        #region  Automatic Network Switching
        /// <summary>
        /// Enables or disables auto switching of access points upon start up.
        /// In addition, the system will maintain the AutoSwitchEnabled setting
        /// such that on subsequent system startup, the runtime can could restore the
        /// setting to its last value.  When disabled, the system will not continue to
        /// check for better access points within range of a configured SSID.
        /// Credentials for a SSID used to automatically switch network should not 
        /// change by the user once connected.
        /// </summary>
        public bool AutoSwitchEnable
        {
            get
            {
                try
                {
                    // Any read failure, including a value that is not a bool, is logged and
                    // reported as false.
                    return (bool)GetSettingValue("INetwork.AutoSwitch");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: AutoSwitchEnable get failed", e);
                    return false;
                }
            }

            set
            {
                try
                {
                    // The returned Result is not inspected, so a failed set raises no error here.
                    SetSettingValue("INetwork.AutoSwitch", value);
                }
                catch (Exception e)
                {
                    _Logger.Error("Set AutoSwitch Setting Value Failed", e);
                }
            }
        }
        public bool AutomaticNetworkSwitchingLocked
        {
            get
            {
                try
                {
                    // A read failure reports the setting as unlocked.
                    return GetSettingLocked("INetwork.AutoSwitch");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: AutomaticNetworkSwitchingLocked get failed", e);
                    return false;
                }
            }
        }
        #endregion

        #region Optimize Network Traffic

        /// <summary>
        /// Get current state of OptimizeTrafficEnable
        /// Setting this property will enable/disable the optimize traffic functionality.
        /// When enable the optimize traffic functionality, RalveZa will controls the network interface of configured network and is dynamically
        /// routing traffic to the configured networks in the order specified by RalveZa system's service based on congestion.  When disabled,
        /// the system will set the network interface to connect to optimal network as specified by AutoSwitchEnable settings. 
        /// The default for optimizeTrafficEnable is 1.
        /// </summary>
        public bool OptimizeTrafficEnable
        {
            get
            {
                // Unlike AutoSwitchEnable, read exceptions propagate to the caller.
                return (bool)GetSettingValue("INetwork.OptimizeTraffic");
            }

            set
            {
                try
                {
                    SetSettingValue("INetwork.OptimizeTraffic", value);
                }
                catch (Exception e)
                {
                    _Logger.Error("Set OptimizeTraffic Setting Value Failed", e);
                }
            }
        }
        public bool OptimizeNetworkTrafficLocked
        {
            get
            {
                try
                {
                    return GetSettingLocked("INetwork.OptimizeTraffic");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: OptimizeNetworkTrafficLocked get failed", e);
                    return false;
                }
            }
        }

        #endregion

        #region Conference Bandwidth Performance Enable

        /// <summary>
        /// Get ConferenceBandwidthPerformance Enable.  Returns state of ConferenceBandwidthPerformance.
        /// True indicates enabled and false indicates disabled.
        /// 
        /// To enable, disable Conference Bandwidth Performance.
        /// Enabling this setting will give priority to keeping the same access point by temporarily giving up the traffic priorities
        /// when moving into a geographic area where you are close to the coverage area of two access points.
        /// </summary>
        public bool ConferenceBandwidthPerformanceEnable
        {
            get
            {
                // Read exceptions propagate to the caller, as with OptimizeTrafficEnable.
                return (bool)GetSettingValue("INetwork.ConferenceBandwidthPerformance");
            }

            set
            {
                try
                {
                    SetSettingValue("INetwork.ConferenceBandwidthPerformance", value);
                }
                catch (Exception e)
                {
                    _Logger.Error("Set ConferenceBandwidthPerformance Setting Value Failed", e);
                }
            }
        }
        public bool ConferenceBandwidthLocked
        {
            get
            {
                try
                {
                    return GetSettingLocked("INetwork.ConferenceBandwidthPerformance");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: ConferenceBandwidthLocked get failed", e);
                    return false;
                }
            }
        }

        #endregion
        #region Network SSID methods

        public static List<string> GetNetworkSSIDOutOfRangeList()
        {
            try
            {
                // Null either when there is no client or when the call fails; the two cases look
                // the same to callers.
                return Network?.GetNetworkSSIDOutOfRangeList();
            }
            catch (Exception e)
            {
                _Logger.Error("GetNetworkSSIDOutOfRangeList Failed", e);
                return null; 
            }
        }

        public static List<string> GetNetworkSSIDPreferredList()
        {
            try
            {
                return Network?.GetNetworkSSIDPreferredList();
            }
            catch (Exception e)
            {
                _Logger.Error("GetNetworkSSIDPreferredList Failed", e);
                return null;
            }
        }

        public static List<string> GetNetworkSSIDWithinRangeList()
        {
            try
            {
                return Network?.GetNetworkSSIDWithinRangeList();
            }
            catch (Exception e)
            {
                _Logger.Error("GetNetworkSSIDWithinRangeList Failed", e);
                return null;
            }
        }

        public static List<TrafficType> GetNetworkTrafficPriority()
        {
            try
            {
                return Network?.GetNetworkTrafficPriority();
            }
            catch (Exception e)
            {
                _Logger.Error("GetNetworkTrafficPriority Failed", e);
                return null;
            }
        }

        public static string GetNetworkWiFiDiags()
        {
            try
            {
                return Network?.GetNetworkWiFiDiags();
            }
            catch (Exception e)
            {
                _Logger.Error("GetNetworkWiFiDiags Failed", e);
                return null;
            }
        }

        public static bool SetNetworkSSIDPreferredList(List<string> preferredSSIDList)
        {
            try
            {
                // False when there is no client.
                return Network?.SetNetworkSSIDPreferredList(preferredSSIDList) ?? false;
            }
            catch (Exception e)
            {
                _Logger.Error("SetNetworkSSIDPreferredList Failed", e);
                return false;
            }
        }

        /// <summary>
        /// Set NetworkTraffic Priority
        /// </summary>
        /// <param name="trafficTypeOrderedList">TrafficType list: param must be the same size as TrafficType array</param>
        public static bool SetNetworkTrafficPriority(List<TrafficType> trafficTypeOrderedList)
        {

            // Returns true even with no client; only an exception gives false.
            try
            {
                Network?.SetNetworkTrafficPriority(trafficTypeOrderedList);
            }
            catch (Exception e)
            {
                _Logger.Error("SetNetworkTrafficPriority Failed", e);
                return false;
            }
            return true;
        }

        #endregion

        #region Get Network Gain
        public static APSwitchGainInfo GetAPSwitchGainInfo()
        {
            // This zero-gain value is returned only when the call throws. With no client the
            // result is null.
            var result = new APSwitchGainInfo() { GainPercentage = 0 };

            try
            {
                result = Network?.GetAPSwitchGainInfo();
            }
            catch (Exception e)
            {
                _Logger.Error("GetAPSwitchGainInfo Failed", e);
                return result;
            }

            return result;
        }
        #endregion
    }
}
