/*
 * Describes one disk in a storage report: sizes and transfer volumes in whole megabytes, read,
 * write and idle time values, localized accessibility titles, and pie chart segments. The time
 * values are stored as given and scaled by 1/100 wherever they are shown as fractions, both in the
 * Percent properties and in DataSegments. DataSegments is rebuilt from the current times on every
 * read, so it reflects the latest values but yields new objects each time.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Media;
using RalveZa.UI.Strings;
using RalveZa.UI.UserControls;

namespace RalveZa.UI.Models
{
    /// <summary>
    /// AnalyticsDiskReportModel
    /// </summary>
    public class AnalyticsDiskReport : PropertyChangedBase
    {
        public string Name { get; set; }
        public string MakeModel { get; set; }

        public int SizeMB { get; set; } 

        /// <summary>
        /// Titles are looked up on every read, so they follow the current Resources.Culture.
        /// </summary>
        public string A11ySizeMBTitle => Resources.ResourceManager.GetString("A11y_Analytics_Storage_SizeMB", Resources.Culture);

        public int BytesReadMB { get; set; } 

        public string A11yBytesReadMBTitle => Resources.ResourceManager.GetString("A11y_Analytics_Storage_ByteReadMB", Resources.Culture);

        public int BytesWriteMB { get; set; }


        public string A11yBytesWriteMBTitle => Resources.ResourceManager.GetString("A11y_Analytics_Storage_WriteReadMB", Resources.Culture);

        public double ReadTime { get; set; } 

        /// <summary>
        /// The value output is between 0 and 1, so need to divide by 100 
        /// </summary>
        public double ReadTimePercent => ReadTime / 100;

        public string A11yReadTimeTitle => Resources.ResourceManager.GetString("Analytics_Storage_ReadTime", Resources.Culture);

        public double WriteTime { get; set; } 
        /// <summary>
        /// The value output is between 0 and 1, so need to divide by 100 
        /// </summary>
        public double WriteTimePercent => WriteTime / 100;

        public string A11yWriteTimeTitle => Resources.ResourceManager.GetString("Analytics_Storage_WriteTime", Resources.Culture);

        public double IdleTime { get; set; }

        /// <summary>
        /// The value output is between 0 and 1, so need to divide by 100 
        /// </summary>
        public double IdleTimePercent => IdleTime / 100;
        public string A11yIdleTimeTitle => Resources.ResourceManager.GetString("Analytics_Storage_IdleTime", Resources.Culture);

        /// <summary>
        /// TotalTime is not used by DataSegments; only read, write and idle times are charted.
        /// </summary>
        public double TotalTime { get; set; }
        public string A11yTotalTimeTitle => Resources.ResourceManager.GetString("Analytics_Storage_Total", Resources.Culture);

        /// <summary>
        /// Setting up the color of pie chart
        /// </summary>
        public ObservableCollection<DataSegment> DataSegments
        {
            get
            {
                // Keys are the localized segment names, so Add would throw ArgumentException if
                // two of these resource strings resolved to the same text.
                var colorDictionary = new Dictionary<string, Tuple<double, Color>>();
                // Dividing by 100 matches the Percent properties: a ReadTime of 45 becomes a
                // segment value of 0.45, while Unit stays "%".
                colorDictionary.Add(Resources.ResourceManager.GetString("Analytics_Storage_ReadTime", Resources.Culture), new Tuple<double, Color>(ReadTime / 100, (Color)ColorConverter.ConvertFromString("#FACF90")));
                colorDictionary.Add(Resources.ResourceManager.GetString("Analytics_Storage_WriteTime", Resources.Culture), new Tuple<double, Color>(WriteTime / 100, (Color)ColorConverter.ConvertFromString("#4DFACF90")));
                colorDictionary.Add(Resources.ResourceManager.GetString("Analytics_Storage_IdleTime", Resources.Culture), new Tuple<double, Color>(IdleTime / 100, (Color)ColorConverter.ConvertFromString("#333333")));

                var collection = new ObservableCollection<DataSegment>();
                // Each entry becomes one DataSegment carrying its name, scaled value and color.
                foreach (var data in colorDictionary)
                {
                    collection.Add(new DataSegment
                    {
                        Name = data.Key,
                        Value = data.Value.Item1,
                        Color = data.Value.Item2,
                        Unit = "%"
                    });
                }
                return collection;
            }
            set { }
        }

        public string Description { get; set; }
        public string A11yDescription { get; set; }
    }
}
