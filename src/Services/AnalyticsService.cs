/*
 * Exposes the analytics plugin's workload and system analysis operations to the UI as static
 * methods on a core service. Every call goes through one lazily created IAnalytics proxy held in a
 * static field, so all instances and callers share it. Queries pass results through and substitute
 * a fallback when the proxy is null. Start and stop calls turn exceptions into a logged false
 * result.
 */
using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Analytics;
using RalveZa.Contract.Audio;
using RalveZa.UI.Strings;
using System;
using System.Collections.Generic;

namespace RalveZa.UI.Services
{
    public class AnalyticsService : BaseCoreService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsService));
        private static IAnalytics _analytics = null;

        /// <summary>
        /// The proxy is created on first access with this application's client name and version,
        /// then reused; Create is not called again once the field holds a proxy.
        /// </summary>
        private static IAnalytics Analytics => _analytics ?? (_analytics = TheDoClient.Create<IAnalytics>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion)));
        public override string Name => "Analytics";
        public override string DisplayName => Resources.Analytics_Title;
        public override string Description => Resources.Analytics_Description;
        protected override string StateSettingName => "IAnalytics.State";

        #region Workload

        /// <summary>
        /// Get WorkloadAnalysisInfo
        /// </summary>
        public static WorkloadAnalysisInfo GetWorkloadAnalysisInfo()
        {
            // Falls back to the type's default value when no proxy exists. Exceptions from the
            // plugin are not caught here and reach the caller.
            return Analytics?.GetWorkloadAnalysisInfo() ?? default(WorkloadAnalysisInfo);
        }

        /// <summary>
        /// start workload analysis
        /// </summary>
        public static bool StartWorkLoadAnalysisReport(uint hour)
        {
            // True only means no exception was raised. When the proxy is null, the call is skipped
            // and the method still returns true.
            try
            {
                Analytics?.StartWorkloadAnalysis(hour);

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString() ?? "");
                // Failures are logged with the full exception text and reported to the caller as
                // false instead of being thrown.
                return false;
            }
        }

        /// <summary>
        /// Stop WorkloadAnalysis
        /// </summary>
        public static bool StopWorkLoadAnalysisReport()
        {

            try
            {
                Analytics?.StopWorkloadAnalysis();

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString() ?? "");
                return false;
            }
        }

        /// <summary>
        /// IsWorkloadAnalysisRunning
        /// </summary>
        public static bool IsWorkloadAnalysisRunning()
        {
            // A missing proxy reads as not running. Unlike IsSystemAnalysisRunning, exceptions are
            // not caught here.
            return Analytics?.IsWorkloadAnalysisRunning() ?? false;
        }

        /// <summary>
        /// Get DDV Status
        /// </summary>
        public static DdvStatus GetDdvStatus()
        {
            // Without a proxy, this reports DdvStatus.NotAcceptedByUser rather than the type's
            // default value.
            return Analytics?.GetDdvStatus() ?? DdvStatus.NotAcceptedByUser;
        }

        /// <summary>
        /// Get All Processor Information 
        /// </summary>
        public static ProcessorInformation GetAllProcessorInformation()
        {
            return Analytics?.GetAllProcessorInformation() ?? default(ProcessorInformation);
        }

        /// <summary>
        /// Get System Information
        /// </summary>
        public static SystemInformation GetSystemInformation()
        {
            return Analytics?.GetSystemInformation() ?? default(SystemInformation);
        }

        /// <summary>
        /// Get workload Report
        /// </summary>
        public static string GetWorkloadReport()
        {
            // Returns null when no proxy exists, because reference results get no fallback here.
            return Analytics?.GetWorkloadReport();
        }

        #endregion
        #region System

        /// <summary>
        /// Get System Reports
        /// </summary>
        public static List<SystemReport> GetSystemReports()
        {
            // Gives null rather than an empty list when no proxy exists.
            return Analytics?.GetSystemReports();
        }

        /// <summary>
        /// Get the latest system information change
        /// </summary>
        public static SystemAnalysisInfo GetSystemAnalysisInfo()
        {
            return Analytics?.GetSystemAnalysisInfo() ?? default(SystemAnalysisInfo);
        }

        /// <summary>
        /// Start System report
        /// </summary>
        public static bool StartSystemAnalysisReport(uint frequency, uint reportCount)
        {
            try
            {
                // frequency and reportCount are passed through unchanged, and no range check is
                // made on this side.
                Analytics?.StartSystemAnalysis(frequency, reportCount);

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString() ?? "");
                return false;
            }
        }

        /// <summary>
        /// Stop System report
        /// </summary>
        public static bool StopSystemAnalysis()
        {

            try
            {
                Analytics?.StopSystemAnalysis();

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString() ?? "");
                return false;
            }
        }


        /// <summary>
        /// IsSystemAnalysisRunning
        /// </summary>
        public static bool IsSystemAnalysisRunning()
        {
            bool res;
            try
            {
                // Both a missing proxy and a thrown exception give false, so callers cannot tell
                // an error apart from analysis that is not running.
                res = Analytics?.IsSystemAnalysisRunning() ?? false;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex.ToString() ?? "");
                return false;
            }
            return res;
        }




        #endregion

    }
}
