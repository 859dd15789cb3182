/*
 * Groups the per-disk reports of a storage analysis into one bindable collection, which starts
 * empty.
 */
using Caliburn.Micro;
using RalveZa.UI.UserControls;
using System.Collections.ObjectModel;

namespace RalveZa.UI.Models
{
    /// <summary>
    /// AnalyticsStorageReportModel
    /// </summary>
    public class AnalyticsStorageReport : PropertyChangedBase
    {
        private ObservableCollection<AnalyticsDiskReport> _diskReports = new ObservableCollection<AnalyticsDiskReport>();

        public ObservableCollection<AnalyticsDiskReport> DiskReports { 
            get 
            {
                return _diskReports;
            }
            set
            {
                this.SetProperty(ref _diskReports, value);
            }
        }

        /// <summary>
        /// Always reads as 0; values assigned through the setter are not kept.
        /// </summary>
        public int DefaultDiskTabIndex { 
            get 
            {
                 return 0;
            }
            set 
            {  
            } 
        }
    }
}
