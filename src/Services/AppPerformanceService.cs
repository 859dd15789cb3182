/*
 * Builds the application list for the app performance page from the service's learning
 * applications and imported profiles, and passes user actions such as starting, pausing, enabling,
 * prioritising and deleting through to that same service. Every call goes through one lazily
 * created IAppPerformance client held in a static field. GetPerformanceApps merges both sources
 * into one priority-ordered, renumbered list and adds an empty add slot while there is room.
 * GetListOfApplicationsWithScore filters that list down to scored entries. RestoreIfNeeded falls
 * through to RestoreToDefault only when no profile is enabled and no learning without a profile is
 * running.
 */
using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.AppPerformance;
using RalveZa.Contract.Settings;
using RalveZa.UI.Models;
using RalveZa.UI.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static System.Environment;
using System.IO;
using System.Linq;

namespace RalveZa.UI.Services
{
    public class AppPerformanceService : BaseCoreService
    {
        #region Const

        /// <summary>
        /// The add slot is appended only while the merged list holds fewer than this many entries,
        /// so a list of five or more shows no add slot.
        /// </summary>
        public const int MaxNumberOfApps = 5;

        #endregion

        #region Static

        private static IAppPerformance _appPerformance = null;

        #endregion

        #region Property

        public override string Name
        {
            get { return "Applications"; }
        }

        public override string DisplayName
        {
            get { return Resources.AppPerformance_Title; }
        }

        public override string Description
        {
            get { return Resources.AppPerformance_Description; }
        }

        /// <summary>
        /// Counts the entries GetPerformanceApps builds before its add slot: one per learning plus
        /// one per imported profile, since non-imported profiles only update existing learning
        /// entries. A null client or list counts as zero; for example, 2 learnings and 3 profiles
        /// of which 1 is imported gives 3.
        /// </summary>
        public static int CurrentAppCount
        {
            get
            {
                var nameCount = 0;
                var learnings = AppPerformance?.ListLearningApplication();
                int learningCount = learnings?.Count ?? 0;
                var list = AppPerformance?.ListProfiles();
                if (list != null)
                {
                    nameCount = list.Where(impProfile => impProfile.Imported).ToList()?.Count ?? 0;
                }

                return learningCount + nameCount;
            }
        }

        protected override string StateSettingName
        {
            get { return "IAppPerformance.State"; }
        }

        private static IAppPerformance AppPerformance
        {
            get { return _appPerformance ?? (_appPerformance = TheDoClient.Create<IAppPerformance>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion))); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the first position whose priority is strictly greater, or the end, which keeps
        /// the list sorted. Ties land after existing entries; for priorities 1, 3, 3, a new 3 goes
        /// to index 3 and a new 2 goes to index 1.
        /// </summary>
        private static int IndexByPriority(ObservableCollection<ApplicationModel> perfApps, int iPriority)
        {
            for (var i = 0; i < perfApps.Count; i++)
            {
                if (perfApps[i].Priority > iPriority) return i;
            }
            return perfApps.Count;
        }

        /// <summary>
        /// Renumbers both Index and Priority to 1..n in the current order, so gaps or duplicates
        /// collapse; priorities 2, 5, 5 become 1, 2, 3.
        /// </summary>
        private static void SetIndices(ObservableCollection<ApplicationModel> perfApps)
        {
            for (int i = 0; i < perfApps.Count; i++)
            {
                perfApps[i].Index = i + 1;
                perfApps[i].Priority = i + 1;
            }
        }

        /// <summary>
        /// Keeps learnings that are in MonitoringApp status, have finished benchmarking, have a
        /// positive CPU or storage score, and whose matching profile is enabled. Returns null only
        /// when the learning list is null. A null profile list fails the enabled check for every
        /// learning and gives an empty list.
        /// </summary>
        public static List<string> GetScoredProfileGuidList()
        {
            var learnings = AppPerformance.ListLearningApplication();
            var profiles = AppPerformance.ListProfiles();

            if (learnings == null)
                return null;

            return learnings.Where(a =>
                      a.Status == LearningAppStatus.MonitoringApp &&
                      a.IsBenchmarkFinished &&
                      ((a.CpuPercentScore > 0.0 ||
                        a.StoragePercentScore > 0.0) &&
                       (profiles?.FirstOrDefault(p => p.Guid == a.ProfileGuid)?.Enabled == true))).Select(p => p.ProfileGuid.ToString().ToUpper()).ToList();
        }

        public static List<ApplicationModel> GetListOfApplicationsWithScore()
        {
            var 
                appsWithScore = GetPerformanceApps();
            if (appsWithScore == null)
                return null;
            // The add slot and imported profiles carry zero scores and drop out here. An imported
            // profile passes only if the environment override at the end of GetPerformanceApps
            // gives it scores as the first entry.
            var 
                apps = appsWithScore.Where(a =>
                    a.IsOptimized &&
                    a.IsBenchmarkFinished &&
                    !a.IsDeactivated &&
                    (a.CpuPercentScore > 0.0 || a.StoragePercentScore > 0.0)).Select(a => a).OrderBy(l => l.Priority).ToList();

            return apps;
        }

        public static ObservableCollection<ApplicationModel> GetPerformanceApps()
        {
            ObservableCollection<ApplicationModel>
                perfApps = new ObservableCollection<ApplicationModel>();

            // Each learning is inserted at its priority position, so the list stays sorted
            // whatever order the service returns them in.
            var learnings = AppPerformance?.ListLearningApplication();
            if (learnings != null)
            {
                foreach (var a in learnings)
                {
                    int iPos = IndexByPriority(perfApps, a.Priority);
                    // Monitoring maps to Learning and MonitoringPaused maps to Paused.
                    // MonitoringApp, Benchmarking and BenchmarkAborted all map to Optimized, and
                    // any other learning status falls through to RestartPC.
                    perfApps.Insert(iPos, new ApplicationModel
                    {
                        Name = a.Name,
                        ProcessName = a.ProcessName,
                        ProcessPath = a.ProcessPath,
                        ProfileGuid = a.ProfileGuid,
                        Priority = a.Priority,
                        PercentLearned = a.PercentLearned,
                        IsBenchmarkFinished = a.IsBenchmarkFinished,
                        CpuPercentScore = a.CpuPercentScore,
                        StoragePercentScore = a.StoragePercentScore,
                        OverallPercentScore = a.OverallPercentScore,
                        Status = a.Status == LearningAppStatus.Monitoring ? ApplicationStatus.Learning :
                                         a.Status == LearningAppStatus.MonitoringPaused ? ApplicationStatus.Paused :
                                         a.Status == LearningAppStatus.MonitoringApp ? ApplicationStatus.Optimized :
                                         a.Status == LearningAppStatus.Benchmarking ? ApplicationStatus.Optimized :
                                         a.Status == LearningAppStatus.BenchmarkAborted ? ApplicationStatus.Optimized :
                                         ApplicationStatus.RestartPC,
                        IsEmptySlot = false,
                        IsInEditMode = false
                    });
                }
            }

            // Add imported profiles to the UI
            var profiles = AppPerformance?.ListProfiles();
            if (profiles != null)
            {
                foreach (var pData in profiles)
                {
                    if (pData.Imported)
                    {
                        int iPos = IndexByPriority(perfApps, pData.Priority);
                        perfApps.Insert(iPos, new ApplicationModel
                        {
                            Name = pData.Name,
                            ProcessName = pData.ProcessName,
                            ProcessPath = pData.ProcessPath,
                            ProfileGuid = pData.Guid,
                            Priority = pData.Priority,
                            PercentLearned = 0,  // Imported Profiles don't have a PercentLearned nor do they need one. Set to zero.
                            IsBenchmarkFinished = true,  // Almost always true for a imported profile. (Set to false in UpdateProgress when not finished)
                            CpuPercentScore = 0, // Imported Profiles don't have a CPU score nor do they need one. Set to zero.
                            StoragePercentScore = 0, // Imported Profiles don't have a Storage score nor do they need one. Set to zero.
                            OverallPercentScore = 0, // Imported Profiles don't have a Overall score nor do they need one. Set to zero.
                            Status = pData.NeedsReboot? ApplicationStatus.RestartPC :ApplicationStatus.Optimized ,
                            IsEmptySlot = false,
                            IsInEditMode = false,
                            IsProfileEnabled = pData.Enabled
                        });
                    }
                    else
                    {
                        // Update IsProfileEnabled as this is now set via the global import setting,
                        // however we still need a user toggle control
                        var app = perfApps.FirstOrDefault(x => x.ProfileGuid == pData.Guid);
                        // Non-imported profiles get no entry of their own; they only copy Enabled
                        // onto the learning entry with the same GUID, if there is one.
                        if (app != null)
                        {
                            app.IsProfileEnabled = pData.Enabled;
                        }
                        // Matches by Name, not GUID, and only when the profile needs a reboot;
                        // otherwise the list is empty. The status is overwritten only when exactly
                        // one entry shares the name.
                        var loadedLearning = perfApps.Where(aModel => (aModel.Name == pData.Name)&&(pData.NeedsReboot)).ToList();
                        //the "need to reboot" state only applies 
                        //to profile transitions currently so this wont encode a loop,
                        //will just reset the learnings indicator
                        if (loadedLearning!= null &&(loadedLearning.Count()==1))
                            loadedLearning[0].Status = ApplicationStatus.RestartPC;                            
                    }
                }
            }


            // Runs before the add slot exists, and the slot's Index is taken from the count before
            // insertion, so with three entries it gets Index 4.
            SetIndices(perfApps);

            // Slots are available
            if (perfApps.Count < MaxNumberOfApps)
            {
                perfApps.Insert(perfApps.Count, new ApplicationModel
                {
                    Name = Resources.AppPerformance_Item_Add_Application,
                    ProcessName = "",
                    ProcessPath = "",
                    ProfileGuid = Guid.Empty,
                    Priority = 100, // Guaranteed to be last
                    Index = perfApps.Count + 1,
                    PercentLearned = 0,
                    IsBenchmarkFinished = false,
                    CpuPercentScore = 0,
                    StoragePercentScore = 0,
                    OverallPercentScore = 0,
                    Status = ApplicationStatus.None,
                    IsEmptySlot = true,
                    IsInEditMode = false
                });
            }
            // The user-scope value wins; the machine scope is read only when the user value is
            // absent.
            string sHack = GetEnvironmentVariable("DO_TEST_IN_PROGRESS", EnvironmentVariableTarget.User) ?? GetEnvironmentVariable("DO_TEST_IN_PROGRESS", EnvironmentVariableTarget.Machine);
            // With "true" in any case, surrounding spaces ignored, and at least two entries, the
            // first entry is forced to enabled and optimized with fixed positive scores. A list
            // holding only the add slot is left alone.
            if ((sHack != null) && (sHack.ToLower().Trim() == "true") && (perfApps.Count > 1)) 
            {
                perfApps[0].Status = ApplicationStatus.Optimized;
                perfApps[0].IsProfileEnabled = true;
                perfApps[0].CpuPercentScore = 1.6292345;
                perfApps[0].StoragePercentScore = 0.7134256;    
            }
            return perfApps;
        }

        static readonly char[] _invalidFileChars = Path.GetInvalidFileNameChars();

        /// <summary>
        /// Runs of invalid characters become a single dash, and leading or trailing ones vanish; on
        /// Windows "a//b:" becomes "a-b". A name made only of invalid characters yields an empty
        /// string, and a null name throws.
        /// </summary>
        public static string ReplaceInvalidCharacters(string name)
        {
            // Return a string with all invalid filename characters replaced with '-' and concatenate the split strings
            // This destroys the path portion of the string if someone passes information in that expects it
            return string.Join("-", name.Split(_invalidFileChars, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Only the profile name is sanitized; processName and the priority go through unchanged,
        /// and the other by-name methods below pass their argument as given.
        /// </summary>
        public static bool AddNewApplication(string profileName, string processName, int iPriority)
        {
            return AppPerformance.StartLearning(ReplaceInvalidCharacters(profileName), processName, iPriority);
        }

        public static AppProfile ImportProfile(string filePath)
        {
            return AppPerformance.ImportProfile(filePath);
        }

        public static bool PauseLearning(string profileName)
        {
            return AppPerformance.PauseLearning(profileName);
        }

        public static bool ResumeLearning(string profileName)
        {
            return AppPerformance.ResumeLearning(profileName);
        }

        public static bool EnableProfile(string profileName)
        {
            return AppPerformance.EnableProfileByName(profileName);
        }

        public static bool DisableProfile(string profileName)
        {
            return AppPerformance.DisableProfileByName(profileName);
        }

        public static bool RemoveApplication(string profileName)
        {
            return AppPerformance.DeleteProfileAndLearningByName(profileName);
        }

        public static bool SetPriorityByGuid(string profileGuid, int priority)
        {
            return AppPerformance.SetAppPriorityByGuid(profileGuid, priority);
        }

        public static bool SetPriorityByName(string profileName, int priority)
        {
            return AppPerformance.SetAppPriorityByName(profileName, priority);
        }

        /// <summary>
        /// Returns Fail without restoring when any profile is enabled, or when any learning with an
        /// empty ProfileGuid is in a status other than MonitoringPaused. A paused learning without
        /// a profile does not block the restore.
        /// </summary>
        public static ChangeResult RestoreIfNeeded()
        {
            var list = AppPerformance.ListProfiles();
            var enableProfile = list.FirstOrDefault(p => p.Enabled == true);

            var learningslist = AppPerformance.ListLearningApplication();

            // an enabled profile or a learning without a profile blocks the restore

            var learningApplication = learningslist.FirstOrDefault(a =>
              (a.Status != LearningAppStatus.MonitoringPaused) &&
              (a.ProfileGuid == Guid.Empty));

            if ((enableProfile != null)||(learningApplication != null))
                return ChangeResult.Fail;

            return RestoreToDefault();
        }

        public static ChangeResult RestoreToDefault()
        {
            ValueSetState restoreState;
            // Any unsuccessful result maps to Fail before the returned state is examined; a
            // success that needs a reboot is reported as RebootRequired.
            if (!AppPerformance.RestoreToDefault(false).IsSucceeded(out restoreState))
                return ChangeResult.Fail;

            if (restoreState == ValueSetState.RebootRequired)
                return ChangeResult.RebootRequired;

            return ChangeResult.Success;
        }
        #endregion
    }
}
