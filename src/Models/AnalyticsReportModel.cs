/*
 * View model for one analytics report entry: its type, texts, timing, progress and run status.
 * Setters for stored values go through SetProperty. Setters whose values feed derived text also
 * notify the derived property: RemainingSeconds refreshes RunningRemainingDescription, LastReport
 * refreshes LastReportRanDescription, and IsEnabled refreshes ListHeaderOpacity.
 */
using Caliburn.Micro;
using System;
using RalveZa.UI.Strings;
using RalveZa.UI.UserControls;
using System.Windows;
using System.Globalization;
using System.Resources;
using RalveZa.UI.Helpers;

namespace RalveZa.UI.Models
{
    public class AnalyticsReportModel : PropertyChangedBase
    {
        public enum ReportType
        {
            /// <summary>
            /// Values are explicit, so the numbers stay fixed if members are reordered.
            /// </summary>
            WorkloadAnalysis = 0,
            SystemAnalysis = 1,
            SystemDiagnostics = 2
        }

        public ReportType Type { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string ExecutionDescription { get; set; }
        public string RunningDescription { get; set; }
        public string RunningRemainingDescription
        {
            // Calculate remaining minutes from remaining seconds
            get
            {
                // Anything under a minute, including zero or negative values, shows the fixed
                // less-than-a-minute text.
                if (_remainingSeconds < 60)
                {
                    return Resources.Analytics_LessOneMinuteRemaining;
                }
                // Rounds up to whole minutes: 61 seconds gives 61/60.0 ≈ 1.02, shown as 2, and 120
                // gives exactly 2.
                return TokenHelper.ReplaceToken(Resources.Analytics_ReportTimeRemaining, "{%remainingTime%}", $"{(int)Math.Ceiling(_remainingSeconds/60.0)}");
            }
        }

        public string LastReportRanDescription
        {
            // Uses the short date pattern of CurrentCulture rather than Resources.Culture; if
            // LastReport was never set, this formats DateTime's default value.
            get => TokenHelper.ReplaceToken(Resources.Analytics_LastReportRan, "{%Time%}", _lastReport.ToString("d", CultureInfo.CurrentCulture));
        }

        public DateTime StartTime { get; set; }
        public int DurationHours { get; set; }
        private int _remainingSeconds;
        public int RemainingSeconds
        {
            get
            {
                return _remainingSeconds;
            }
            set
            {
                this.SetProperty(ref _remainingSeconds, value);
                // RunningRemainingDescription is computed from _remainingSeconds, so it has to be
                // re-announced here.
                NotifyOfPropertyChange(() => RunningRemainingDescription);
            }
        }
        private double _runningProgressPercent;
        public double RunningProgressPercent
        {
            get
            {
                return _runningProgressPercent;
            }
            set
            {
                this.SetProperty(ref _runningProgressPercent, value);
            }
        }

        private DateTime _lastReport;
        public DateTime LastReport
        {
            get
            {
                return _lastReport;
            }
            set
            {
                this.SetProperty(ref _lastReport, value);
                NotifyOfPropertyChange(() => LastReportRanDescription);
            }
        }

        public enum Status
        {
            /// <summary>
            /// Idle_NoReport is the first member, so a new model starts in that status.
            /// </summary>
            Idle_NoReport,
            Running,
            Idle_HasReport
        }
        private Status _status;
        public Status CurrentStatus
        {
            get
            {
                return _status;
            }
            set
            {
                this.SetProperty(ref _status, value);
            }
        }

        public uint ReportCount { get; set; }

        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                this.SetProperty(ref _IsEnabled, value);
                NotifyOfPropertyChange(() => ListHeaderOpacity);
            }
        }

        public bool IsExternal { get; set; }

        public double ListHeaderOpacity
        {
            get
            {
                // Disabled entries are drawn at 40 percent opacity.
                return IsEnabled ? 1 : 0.4;
            }
        }
    }
}
