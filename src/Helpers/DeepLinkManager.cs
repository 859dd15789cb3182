/*
 * Maps a deep link id to a fixed custom-scheme URI and asks the operating system to open that URI
 * through Process.Start. The dictionary is filled once per instance and never changed, so the only
 * ids that launch anything are the six toast action names and the four literal keys. Several ids
 * share a target, for example BatteryBoostAgentNotFound, BatteryBoostWeeklyCalibration and
 * UpdateLaunchRalveZa all open the onboarding URI.
 */
namespace RalveZa.UI.Helpers
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using RalveZa.Contract.Toast;

    /// <summary>
    /// This class handles to launch the specific page.
    /// </summary>
    public class DeepLinkManager : IDeepLinkManager
    {
        /// <summary>
        /// This method launch the specfic page corresponding to the provided DeeplinkId if exsits.
        /// </summary>
        /// <param name="deepLinkId">Deep link Id</param>
        /// <returns>True if it launched page successfully,otherwise false.</returns>
        public bool LaunchIfExisted(string deepLinkId)
        {
            string deepLinkUrl;

            // The lookup uses the default comparer, so ids are matched case-sensitively, and a
            // null id makes the dictionary throw ArgumentNullException instead of returning false.
            if (!_DeepLinkDictionary.TryGetValue(deepLinkId, out deepLinkUrl))
            {
                // Unknown ids launch nothing and report false, so callers can fall back to other
                // handling.
                return false;
            }

            // The URI is passed as the file name to start, and disposing the Process object only
            // releases its handle, not whatever the URI opened.
            using (var process = new Process { StartInfo = new ProcessStartInfo(deepLinkUrl) })
            {
                // The result is Process.Start's own return value, so true means a new process
                // resource was started for the URI.
                return process.Start();
            }
        }

        /// <summary>
        /// Dictionary of DeepLinkId and its corresponding URL.
        /// </summary>
        private readonly Dictionary<string, string> _DeepLinkDictionary = new Dictionary<string, string>()
        {
            { GenericToastAction.ProximityExternalMonitor.ToString(), "ralveza.ui://toasthandler/navigate/proximityExternalMonitorToastInvoke" },
            { GenericToastAction.NetworkAnalysisComplete.ToString(), "ralveza.ui://toasthandler/navigate/analysisWorkloadCompleteToastInvoke" },
            { GenericToastAction.AnalysisComplete.ToString(), "ralveza.ui://toasthandler/navigate/analysisSystemCompleteToastInvoke" },
            { GenericToastAction.BatteryBoostAgentNotFound.ToString(), "ralveza.ui://toasthandler/navigate/onBoardingNotCompleteToastInvoke" },
            { GenericToastAction.BatteryBoostWeeklyCalibration.ToString(), "ralveza.ui://toasthandler/navigate/onBoardingNotCompleteToastInvoke" },
            { GenericToastAction.ProximityWalkAwayLock.ToString(), "ralveza.ui://toasthandler/navigate/proximityWalkAwayLockToastInvoke" },
            { "PrivacyDiscoverabilityFindOutMore",                          "ralveza.ui://toasthandler/navigate/privacyTutorialToastInvoke" },
            { "PrivacySafeScreenDiscoverabilityFindOutMore",                "ralveza.ui://toasthandler/navigate/privacySafeScreenTutorialToastInvoke" },
            { "LaunchNetworkSettingPage",                                   "ralveza.ui://toasthandler/navigate/networkBetterScoringToastInvoke" },
            { "UpdateLaunchRalveZa",                                  "ralveza.ui://toasthandler/navigate/onBoardingNotCompleteToastInvoke" }
        };
    }
}
