/*
 * Holds one battery's report figures and turns them into text and chart data for the analytics
 * view. The hour properties are nullable, and the A11y properties build screen-reader strings from
 * them on each read, picking a singular or plural hour label. Localized titles come from the
 * Resources manager using Resources.Culture. CalcBatteryPieData must run before PieBatteryData is
 * read, since the getter only returns what that method last built.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Caliburn.Micro;
using RalveZa.UI.Strings;
using RalveZa.UI.UserControls;
using RalveZa.UI.Helpers;

namespace RalveZa.UI.Models
{
    /// <summary>
    /// BatteryReportModel
    /// </summary>
    public class AnalysisBatteryReport : PropertyChangedBase
    {
        public string Description { get; set; }
        public DateTime ManufactureDate { get; set; }
        public string SerialNumber { get; set; }
        public string Chemistry { get; set; }
        public string Name { get; set; }
        public string ManufacturerName { get; set; }
        public double? HoursOnActive { get; set; }
        public double? HoursOnTotal { get; set; }
        public double? HoursOnIdle { get; set; }
        public double? HoursOnAC  { get; set; }
        public double? HoursOnBattery { get; set; }
        public double? RemainingServiceLife { get; set; }

        /// <summary>
        /// Stays null until CalcBatteryPieData gets past its check, and keeps its last contents
        /// when a later call returns early.
        /// </summary>
        private ObservableCollection<DataSegment> _pieBatteryData;

        public string A11yActiveTimeTitle => Resources.ResourceManager.GetString("Analytics_Battery_ActiveTime", Resources.Culture);

        public string A11yActiveTime
        {
            get
            {
                // This is a lifted comparison: 1 or 0.5 gives the singular label and 2 gives the
                // plural. Null compares false, so it also takes the plural label, with an empty
                // number in front.
                bool isMulti = !(HoursOnActive <= 1);
                return $"{HoursOnActive} {(isMulti ? Resources.ResourceManager.GetString("A11y_Analytics_Hours", Resources.Culture) : Resources.ResourceManager.GetString("A11y_Analytics_Hour", Resources.Culture))}";
            }
        }

        public string A11yIdleTimeTitle => Resources.ResourceManager.GetString("Analytics_Battery_IdleTime", Resources.Culture);

        public string A11yIdleTime
        {
            get
            {
                // Same singular and plural rule as A11yActiveTime, applied to HoursOnIdle.
                bool isMulti = !(HoursOnIdle <= 1);
                return $"{HoursOnIdle} {(isMulti ? Resources.ResourceManager.GetString("A11y_Analytics_Hours", Resources.Culture) : Resources.ResourceManager.GetString("A11y_Analytics_Hour", Resources.Culture))}";
            }
        }
        
        /// <summary>
        /// Inserts HoursOnTotal, formatted with Resources.Culture, into the localized template at
        /// the {%value%} token.
        /// </summary>
        public string A11yTotalHours => TokenHelper.ReplaceToken(Resources.ResourceManager.GetString("A11y_Analytics_Total_Hour", Resources.Culture), "{%value%}", HoursOnTotal?.ToString(Resources.Culture));

        /// <summary>Gets or sets the pie battery data.</summary>
        /// <value>The pie battery data.</value>
        public ObservableCollection<DataSegment> PieBatteryData
        {
            get { return _pieBatteryData; }
            set {  }
        }

        /// <summary>
        /// Builds a two-segment pie of active versus idle hours; HoursOnTotal only gates the work
        /// and is not itself charted. Example: total 10, active 6 and idle 4 yield segments of 6
        /// and 4.
        /// </summary>
        public void CalcBatteryPieData()
        {
            // Calculate metrics
            if (!(HoursOnTotal > 0) || !HoursOnActive.HasValue || !HoursOnIdle.HasValue)
            {
                // Returns early when the total is null, zero or negative, or when the active or
                // idle value is missing. The casts below rely on this check to avoid an
                // InvalidOperationException.
                return;
            }

            this._pieBatteryData = new ObservableCollection<DataSegment>();
            this._pieBatteryData.Add(new DataSegment
            {
                Name = Resources.ResourceManager.GetString("Analytics_Battery_ActiveTime", Resources.Culture),
                Value = (double)this.HoursOnActive,
                Color = (Color)ColorConverter.ConvertFromString("#EFFF87"),
                Unit = Strings.Resources.ResourceManager.GetString("Analytics_Battery_HR", Resources.Culture)
            });

            // This value literally IS the idle time amount, so no need to assume it.
            this._pieBatteryData.Add(new DataSegment
            {
                Name = Resources.ResourceManager.GetString("Analytics_Battery_IdleTime", Resources.Culture),
                Value = (double)this.HoursOnIdle,
                Color = (Color)ColorConverter.ConvertFromString("#333333"),
                Unit = Strings.Resources.ResourceManager.GetString("Analytics_Battery_HR", Resources.Culture)
            });
        }
    }
}
