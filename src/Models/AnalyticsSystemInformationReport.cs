/*
 * Holds the summary of a system analysis report: the report's start and end times, total and idle
 * hours, model and OS version, plus accessibility strings built from them. ReportDuration is
 * derived from the two times. Its change notification is raised from either time setter once both
 * times are present.
 */
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Strings;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Text;
using System.Windows;
using Windows.UI.Notifications;

namespace RalveZa.UI.Models
{
    public class AnalyticsSystemInformationReport : PropertyChangedBase
    {
        private DateTime? _reportBeginTime;
        public DateTime? ReportBeginTime
        {
            get { return _reportBeginTime; }
            set
            {
                this.SetProperty(ref _reportBeginTime, value);
                // Clearing a time to null raises no ReportDuration notification.
                if (_reportBeginTime.HasValue && _reportEndTime.HasValue)
                {
                    NotifyOfPropertyChange(() => ReportDuration);
                }
            }
        }
        private DateTime? _reportEndTime;
        public DateTime? ReportEndTime
        {
            get { return _reportEndTime; }
            set
            {
                this.SetProperty(ref _reportEndTime, value);
                if (_reportBeginTime.HasValue && _reportEndTime.HasValue)
                {
                    NotifyOfPropertyChange(() => ReportDuration);
                }
            }
        }
        /// <summary>
        /// Null when either time is missing; negative when the end precedes the start.
        /// </summary>
        public TimeSpan? ReportDuration
        {
            get
            {
                return _reportEndTime - _reportBeginTime;
            }
        }

        private double _durationTotalHours;
        public double DurationTotalHours
        {
            get { return _durationTotalHours; }
            set { this.SetProperty(ref _durationTotalHours, value); }
        }
        private double _idleTime;
        public double IdleTime
        {
            get { return _idleTime; }
            set { this.SetProperty(ref _idleTime, value); }
        }

        private string _model;
        public string Model
        {
            get { return _model; }
            set { this.SetProperty(ref _model, value); }
        }
        private string _osVersion;
        public string OsVersion
        {
            get { return _osVersion; }
            set { this.SetProperty(ref _osVersion, value); }
        }

        /// <summary>
        /// Fills three tokens in turn. The duration hours take up to two decimals, so 2.5 hours
        /// gives 2.5 and 3 gives 3. The start and end times then use the short time pattern, all in
        /// the current culture.
        /// </summary>
        public string A11yDuration => TokenHelper.ReplaceToken(TokenHelper.ReplaceToken(TokenHelper.ReplaceToken(Resources.ResourceManager.GetString("A11y_Analytics_SystemReport_Duration", Resources.Culture), "{%value%}", ReportDuration?.TotalHours.ToString("0.##")), "{%start_time%}", ReportBeginTime?.ToString("t")), "{%end_time%}", ReportEndTime?.ToString("t"));
        /// <summary>
        /// IdleTime uses the same 0.## format, so 1.256 shows as 1.26.
        /// </summary>
        public string A11yIdleTime => TokenHelper.ReplaceToken(Resources.ResourceManager.GetString("A11y_Analytics_SystemReport_IdleTime", Resources.Culture), "{%value%}", IdleTime.ToString("0.##"));
    }
}
