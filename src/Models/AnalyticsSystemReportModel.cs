/*
 * Builds a bindable analytics report from a hardware XML file. The constructor loads the file only
 * when the path is non-empty and the file exists. LoadModelFromFile then takes the first
 * Hardware_Info element and fills Information, BatteryReport, StorageReport, CpuReport and
 * MemoryReport in that order. Information must come first because its rounded duration and idle
 * hours feed the battery parse. Numbers are read as text through the reader interface and parsed,
 * mostly with the invariant culture, and resource sentences get their {%token%} placeholders
 * filled with values formatted for the current UI culture. A failure during loading is logged, and
 * reports not yet assigned stay null.
 */
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Strings;
using Torritix.Asimov.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RalveZa.UI.Models
{
    public class AnalyticsSystemReportModel : PropertyChangedBase
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsSystemReportModel));

        /// <summary>
        /// Path of the XML report; loading is skipped when it is null, empty or names no existing
        /// file.
        /// </summary>
        private string _filePath;

        /// <summary>
        /// Reader that every GetValue lookup in this class goes through, both on Hardware_Info and
        /// on the per-device Battery, Disk and Logical_Processor elements.
        /// </summary>
        private IDdvSystemReportReader _ddvSystemReportReader;

        /// <summary>
        /// Window start, copied into Information; together with _endTime it sets
        /// DurationTotalHours.
        /// </summary>
        private DateTime _beginTime;

        private DateTime _endTime;

        private AnalyticsSystemInformationReport _information;

        /// <summary>
        /// Stays null when Hardware_Info has no Battery descendant.
        /// </summary>
        private AnalysisBatteryReport _batteryReport;

        private AnalyticsStorageReport _storageReport;

        private AnalyticsCpuReport _cpuReport;

        private AnalyticsMemoryReport _memoryReport;

        /// <summary>
        /// Stores the arguments and loads at once, so the report properties are filled, or left
        /// null, by the time construction returns; nothing in this class loads again later.
        /// </summary>
        public AnalyticsSystemReportModel(string filePath, IDdvSystemReportReader ddvSystemReportReader, DateTime beginTime, DateTime endTime)
        {
            this._filePath = filePath;
            this._ddvSystemReportReader = ddvSystemReportReader;
            this._beginTime = beginTime;
            this._endTime = endTime;

            if (!string.IsNullOrEmpty(this._filePath) && File.Exists(this._filePath))
            {
                this.LoadModelFromFile();
            }
        }

        private void LoadModelFromFile()
        {
            // One try covers the whole load, so a missing Hardware_Info element, a malformed
            // number or a reader failure stops loading at that step, is logged, and leaves the
            // later reports unassigned.
            try
            {
                XDocument document = XDocument.Load(this._filePath);
                // First rather than FirstOrDefault: a file without Hardware_Info throws here and
                // lands in the catch below.
                XElement hardwareInfo = document.Descendants("Hardware_Info").First();

                // IdleTime and DurationTotalHours start at zero and are worked out below from the
                // two report times.
                this.Information = new AnalyticsSystemInformationReport() { Model = this._ddvSystemReportReader.GetValue(hardwareInfo, "System_Model", string.Empty), OsVersion = this._ddvSystemReportReader.GetValue(hardwareInfo, "Operating_System", string.Empty), ReportBeginTime = this._beginTime, ReportEndTime = this._endTime, IdleTime = 0, DurationTotalHours = 0 };

                if (this.Information.ReportEndTime.HasValue)
                {
                    if (this.Information.ReportBeginTime.HasValue)
                    {
                        // Example: 09:00:00 to 10:30:20 gives 1:30:20, which the rounding method
                        // turns into 1.51 hours.
                        TimeSpan duration = this.Information.ReportEndTime.Value - this.Information.ReportBeginTime.Value;

                        this.Information.DurationTotalHours = this.GetTotalHoursWithDDVRoundingAlgorithm(duration);
                    }
                }

                // Hours_On is the active time reported by the file, parsed with the invariant
                // culture, so a dot is its decimal separator.
                double hoursOnActive = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Hours_On", "0.0"), CultureInfo.InvariantCulture);

                // Idle is the part of the window not spent active, floored at zero: a 10-hour
                // window with 7 active hours gives 3, while 12 active hours gives 0 rather than
                // -2.
                this.Information.IdleTime = this.Information.DurationTotalHours >= hoursOnActive ? this.Information.DurationTotalHours - hoursOnActive : 0.0;

                // parsing battery data
                this.BatteryReport = this.ParseBatteryReport(ref hardwareInfo, this.Information.DurationTotalHours, hoursOnActive, this.Information.IdleTime);

                // CalcBatteryPieData runs only when a Battery element was found; the
                // null-conditional skips it otherwise.
                this.BatteryReport?.CalcBatteryPieData();

                // Storage, CPU and memory parses do not depend on each other, but a throw in one
                // leaves the ones after it null.
                this.StorageReport = this.ParseStorageReport(ref hardwareInfo);

                this.CpuReport = this.ParseCpuReport(ref hardwareInfo);

                this.MemoryReport = this.ParseMemoryReport(ref hardwareInfo);
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to load Analysis XML file", ex);
            }
        }

        /// <summary>
        /// Rounds the span to whole seconds, rounds those up to whole minutes, then converts to
        /// hours truncated, not rounded, to two decimals. Example: 5420.4 s rounds to 5420 s; 5420
        /// % 60 = 20, so minutes = 90 + 1 = 91; 91 / 60 = 1.5166..., times 100 is 151.66, floored
        /// to 151, giving 1.51.
        /// </summary>
        private double GetTotalHoursWithDDVRoundingAlgorithm(TimeSpan timespan)
        {
            int totalSeconds = (int)Math.Round(timespan.TotalSeconds);

            // totalSeconds holds minutes from here on; an exact multiple of 60 is not bumped, so
            // 5400 s stays 90 minutes.
            totalSeconds = (totalSeconds % 60) == 0 ? totalSeconds / 60 : totalSeconds / 60 + 1;

            return Math.Floor(totalSeconds / 60.0 * 100) / 100;
        }

        /// <summary>
        /// Builds the battery report, reconciling the AC and battery hour counters with the active
        /// hours so the two add up to the active hours shown; returns null when Hardware_Info has
        /// no Battery element.
        /// </summary>
        private AnalysisBatteryReport ParseBatteryReport(ref XElement hardwareInfo, double durationTotalHours, double hoursOnActive, double hoursOnIdle)
        {
            var battery = hardwareInfo.Descendants("Battery").FirstOrDefault();
            double activeHours = hoursOnActive;

            if (battery == null)
            {
                return null;
            }

            // The AC and battery hour counters are read from Hardware_Info itself, while the date,
            // capacity and identity fields further down come from the Battery element.
            double batteryHoursOnAC = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Hours_On_AC", "0.0"), CultureInfo.InvariantCulture);

            double batteryHoursOnBattery = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Hours_On_Batt", "0.0"), CultureInfo.InvariantCulture);

            // When the file reports more active hours than the rounded window holds, active hours
            // are clamped to the window and the excess comes off the counters, larger one first.
            // Example: window 10, active 12, AC 8, battery 3: the overflow of 2 comes off AC,
            // leaving AC 6.
            if (durationTotalHours < hoursOnActive)
            {
                double overflow = hoursOnActive - durationTotalHours;
                activeHours = durationTotalHours;

                if (batteryHoursOnAC > batteryHoursOnBattery)
                {
                    if (batteryHoursOnAC >= overflow)
                    {
                        batteryHoursOnAC -= overflow;
                    }
                    else
                    {
                        // The larger counter cannot absorb all of the overflow, so it drops to 0
                        // and the rest comes off the other counter, floored at 0. Example:
                        // overflow 2, AC 1.5, battery 1 gives AC 0 and battery 0.5.
                        double reduceBy = overflow - batteryHoursOnAC;

                        batteryHoursOnAC = 0.0;

                        batteryHoursOnBattery = batteryHoursOnBattery > reduceBy ? batteryHoursOnBattery - reduceBy : 0.0;
                    }
                }
                else if (batteryHoursOnBattery >= overflow)
                {
                    // Here battery hours are the larger or tied counter, so the same larger-first
                    // rule applies with the roles swapped.
                    batteryHoursOnBattery -= overflow;
                }
                else
                {
                    double reduceBy = overflow - batteryHoursOnBattery;

                    batteryHoursOnBattery = 0.0;

                    batteryHoursOnAC = batteryHoursOnAC > reduceBy ? batteryHoursOnAC - reduceBy : 0.0;
                }
            }

            // diff is the gap, positive or negative, between the two counters and the active
            // hours; it is added to the larger counter, battery on a tie, so the two sum to
            // activeHours. Continuing the example above: 10 - (6 + 3) = 1, so AC becomes 7.
            double diff = activeHours - (batteryHoursOnAC + batteryHoursOnBattery);

            if (batteryHoursOnAC > batteryHoursOnBattery)
            {
                batteryHoursOnAC += diff;
            }
            else
            {
                batteryHoursOnBattery += diff;
            }

            // The three hour figures go into the sentence with two decimals in the current UI
            // culture.
            string description = Resources.ResourceManager.GetString("Analytics_Battery_Description", Resources.Culture);
            description = TokenHelper.ReplaceToken(description, "{%overallhour%}", activeHours.ToString("0.00", CultureInfo.CurrentUICulture));
            description = TokenHelper.ReplaceToken(description, "{%achour%}", batteryHoursOnAC.ToString("0.00", CultureInfo.CurrentUICulture));
            description = TokenHelper.ReplaceToken(description, "{%batteryhour%}", batteryHoursOnBattery.ToString("0.00", CultureInfo.CurrentUICulture));

            // Each of the next three battery fields is parsed in its own try, so a bad value is
            // logged at Info level and the others still load: the date stays DateTime.MinValue,
            // full charge stays 0 and design capacity stays 1.
            var manDate = DateTime.MinValue;
            try
            {
                manDate = DateTime.Parse(this._ddvSystemReportReader.GetValue(battery, "Manufacture_Date", DateTime.MinValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            }
            catch
            {
                _Logger.Info("Can not parse Manufacture_Date");
            }

            double fullCharge = 0;
            try
            {
                fullCharge = double.Parse(this._ddvSystemReportReader.GetValue(battery, "FullChargeCapacity", "0.0"), CultureInfo.InvariantCulture);
            }
            catch
            {
                _Logger.Info("Can not parse FullChargeCapacity");
            }

            double designCapacity = 1;
            try
            {
                designCapacity = double.Parse(this._ddvSystemReportReader.GetValue(battery, "Design_Capacity_mAH", "1.0"), CultureInfo.InvariantCulture);
            }
            catch
            {
                _Logger.Info("Can not parse Design_Capacity_mAH");
            }

            var batteryReport = new AnalysisBatteryReport()
            {
                Description = description,
                ManufactureDate = manDate,
                SerialNumber = this._ddvSystemReportReader.GetValue(battery, "Serial_Number", string.Empty),
                Chemistry = this._ddvSystemReportReader.GetValue(battery, "Chemistry", string.Empty),
                Name = this._ddvSystemReportReader.GetValue(battery, "Name", string.Empty),
                ManufacturerName = this._ddvSystemReportReader.GetValue(battery, "Mfg_Name", string.Empty),
                RemainingServiceLife = (fullCharge / designCapacity),
                HoursOnActive = activeHours,
                HoursOnTotal = durationTotalHours,
                HoursOnIdle = hoursOnIdle,
            };

            // Service life is the ratio of full charge to design capacity, capped at 1.0:
            // 4500/5000 gives 0.9, while 5200/5000 = 1.04 is shown as 1.0.
            if (batteryReport.RemainingServiceLife.HasValue)
            {
                batteryReport.RemainingServiceLife = Math.Min(batteryReport.RemainingServiceLife.Value, 1.0);
            }

            return batteryReport;
        }

        /// <summary>
        /// Adds one disk entry for each Disk descendant of Hardware_Info; with no Disk elements
        /// nothing is added to DiskReports.
        /// </summary>
        private AnalyticsStorageReport ParseStorageReport(ref XElement hardwareInfo)
        {
            var disks = hardwareInfo.Descendants("Disk");

            var storageReport = new AnalyticsStorageReport();

            foreach (var disk in disks)
            {
                // Megabyte counts go through int.Parse with the current culture, unlike the
                // invariant-culture doubles below, and a value outside the int range throws,
                // ending the whole load.
                int bytesReadMB = int.Parse(this._ddvSystemReportReader.GetValue(disk, "Bytes_Read_MB", "0"));
                int bytesWriteMB = int.Parse(this._ddvSystemReportReader.GetValue(disk, "Bytes_Write_MB", "0"));
                double readTime = double.Parse(this._ddvSystemReportReader.GetValue(disk, "Read_Time_Pct", "0.0"), CultureInfo.InvariantCulture);
                double writeTime = double.Parse(this._ddvSystemReportReader.GetValue(disk, "Write_Time_Pct", "0.0"), CultureInfo.InvariantCulture);
                double idleTime = double.Parse(this._ddvSystemReportReader.GetValue(disk, "Idle_Time_Pct", "0.0"), CultureInfo.InvariantCulture);

                // Read, write and idle shares are rescaled in proportion only when they sum to
                // more than 100: 60, 50 and 10 (total 120) become 50, 41.67 and 8.33. Sums of 100
                // or less are kept as they are.
                double totalTime = readTime + writeTime + idleTime;
                if (totalTime > 100)
                {
                    readTime = readTime / totalTime * 100;
                    writeTime = writeTime / totalTime * 100;
                    idleTime = idleTime / totalTime * 100;
                }

                // MB to GB divides by 1024, so 2048 MB shows as 2.00. Idle becomes a 0–1 fraction
                // because the P0 format multiplies by 100.
                double readGB = bytesReadMB / 1024.0;
                double writeGB = bytesWriteMB / 1024.0;
                double idleTimeForDescription = idleTime / 100;
                string description = Resources.ResourceManager.GetString("Analytics_Storage_Description", Resources.Culture);
                string accessibleDescription = Resources.ResourceManager.GetString("A11y_Analytics_Storage_Description", Resources.Culture);
                // The visible and accessible descriptions get the same three values; when this
                // condition fails, both become empty strings.
                if (bytesReadMB >= 0 && writeGB >= 0.0)
                {
                    description = TokenHelper.ReplaceToken(description, "{%readGB%}", readGB.ToString("0.00", CultureInfo.CurrentUICulture));
                    description = TokenHelper.ReplaceToken(description, "{%writeGB%}", writeGB.ToString("0.00", CultureInfo.CurrentUICulture));
                    description = TokenHelper.ReplaceToken(description, "{%idleTime%}", idleTimeForDescription.ToString("P0", CultureInfo.CurrentUICulture));

                    accessibleDescription = TokenHelper.ReplaceToken(accessibleDescription, "{%readGB%}", readGB.ToString("0.00", CultureInfo.CurrentUICulture));
                    accessibleDescription = TokenHelper.ReplaceToken(accessibleDescription, "{%writeGB%}", writeGB.ToString("0.00", CultureInfo.CurrentUICulture));
                    accessibleDescription = TokenHelper.ReplaceToken(accessibleDescription, "{%idleTime%}", idleTimeForDescription.ToString("P0", CultureInfo.CurrentUICulture));
                }
                else
                {
                    description = accessibleDescription = string.Empty;
                }

                var diskReport = new AnalyticsDiskReport()
                {
                    Name = this._ddvSystemReportReader.GetValue(disk, "Name", string.Empty),
                    MakeModel = this._ddvSystemReportReader.GetValue(disk, "Make_Model", string.Empty),
                    SizeMB = int.Parse(this._ddvSystemReportReader.GetValue(disk, "Size_MB", "0")),
                    BytesReadMB = bytesReadMB,
                    BytesWriteMB = bytesWriteMB,
                    ReadTime = readTime,
                    WriteTime = writeTime,
                    IdleTime = idleTime,
                    Description = description,
                    A11yDescription = accessibleDescription,
                };
                // TotalTime is the sum of the three shares as a fraction: 1.0 right after
                // rescaling, and at most 1.0 when no rescaling took place.
                diskReport.TotalTime = (diskReport.ReadTime + diskReport.WriteTime + diskReport.IdleTime) / 100;

                storageReport.DiskReports.Add(diskReport);
            }

            return storageReport;
        }

        /// <summary>
        /// Builds the CPU report from thread counts, one entry per Logical_Processor and four
        /// bucketed distributions (utilization, queue length, throttling and C-states), then fills
        /// the description with the 80–100% share and the core with the highest average
        /// utilization.
        /// </summary>
        private AnalyticsCpuReport ParseCpuReport(ref XElement hardwareInfo)
        {
            var processors = hardwareInfo.Descendants("Logical_Processor");
            string description = Resources.ResourceManager.GetString("Analytics_Cpu_Description", Resources.Culture);

            var cpuReport = new AnalyticsCpuReport()
            {
                MinimumThreadCount = int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Min_ThreadCount", "0")),

                MaximumThreadCount = int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Max_ThreadCount", "0")),
                AverageThreadCount = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Average_ThreadCount", "0.0"), CultureInfo.InvariantCulture),
                LogicalProcessors = new List<AnalyticsLogicalProcessorReport>(),
            };

            // find the max avg utilization
            double maxAvgUtilization = -1;
            // Both trackers start at -1, so the first processor with a non-negative average
            // replaces them; with no Logical_Processor elements they stay -1 and go into the
            // description as they are, the core showing as 0 after the +1.
            int maxAvgUtilizationIndex = -1;

            foreach (var proc in processors)
            {
                var item = new AnalyticsLogicalProcessorReport()
                {
                    Index = int.Parse(this._ddvSystemReportReader.GetValue(proc, "Index", "0")),
                    UsedPercentage = int.Parse(this._ddvSystemReportReader.GetValue(proc, "Used_Pct", "0")) / 100.0,
                    AverageUtilizationPercentage = int.Parse(this._ddvSystemReportReader.GetValue(proc, "Avg_Utilization_Pct", "0")) / 100.0
                };

                cpuReport.LogicalProcessors.Add(item);

                // Strict greater-than keeps the earlier processor on ties.
                if (item.AverageUtilizationPercentage > maxAvgUtilization)
                {
                    maxAvgUtilization = item.AverageUtilizationPercentage;
                    // The tracked index is the processor's Index value from the file, not its
                    // position in the list.
                    maxAvgUtilizationIndex = item.Index;
                }
            }

            // Range texts are built from culture-formatted numbers and percents, so digits and
            // percent signs follow CurrentCulture; the 0% string is both the key and the label of
            // each zero bucket.
            string curCpuPercentage = 0.00.ToString("P0", CultureInfo.CurrentCulture);
            string number1 = 1.ToString(CultureInfo.CurrentCulture);

            string percent1 = 0.01.ToString("P0", CultureInfo.CurrentCulture);
            string number20 = 20.ToString(CultureInfo.CurrentCulture);
            string percent20 = 0.2.ToString("P0", CultureInfo.CurrentCulture);
            string number25 = 25.ToString(CultureInfo.CurrentCulture);
            string percent25 = 0.25.ToString("P0", CultureInfo.CurrentCulture);
            string number40 = 40.ToString(CultureInfo.CurrentCulture);
            string percent40 = 0.4.ToString("P0", CultureInfo.CurrentCulture);
            string number50 = 50.ToString(CultureInfo.CurrentCulture);
            string percent50 = 0.5.ToString("P0", CultureInfo.CurrentCulture);
            string number60 = 60.ToString(CultureInfo.CurrentCulture);
            string percent60 = 0.6.ToString("P0", CultureInfo.CurrentCulture);
            string number70 = 70.ToString(CultureInfo.CurrentCulture);
            string percent75 = 0.75.ToString("P0", CultureInfo.CurrentCulture);
            string percent80 = 0.8.ToString("P0", CultureInfo.CurrentCulture);
            string percent100 = 1.0.ToString("P0", CultureInfo.CurrentCulture);

            // Each range has a dictionary key made of a plain number and a percent, such as
            // "20-40%", and a display label made of two percents, such as "20%-40%"; the exact
            // symbols and spacing depend on the culture.
            string Range1_20 = number1 + "-" + percent20;
            string Range1_20_percent = percent1 + "-" + percent20;
            string Range20_40 = number20 + "-" + percent40;
            string Range20_40_percent = percent20 + "-" + percent40;
            string Range40_60 = number40 + "-" + percent60;
            string Range40_60_percent = percent40 + "-" + percent60;
            string Range60_80 = number60 + "-" + percent80;
            string Range60_80_percent = percent60 + "-" + percent80;
            string Range80_100 = percent80 + "-" + percent100;
            string Range80_100_percent = percent80 + "-" + percent100;
            string Range20_100 = number20 + "-" + percent100;
            string Range20_100_percent = percent20 + "-" + percent100;
            string Range1_25 = number1 + "-" + percent25;
            string Range1_25_percent = percent1 + "-" + percent25;
            string Range25_50 = number25 + "-" + percent50;
            string Range25_50_percent = percent25 + "-" + percent50;
            string Range50_75 = number50 + "-" + percent75;
            string Range50_75_percent = percent50 + "-" + percent75;
            string Range70_100 = number70 + "-" + percent100;
            string percent75_100 = percent75 + "-" + percent100;

            // CPU_ buckets are whole percentages scaled to fractions; assigning through the
            // indexer replaces any entry already under the same key.
            cpuReport.CpuConsumption[curCpuPercentage] = new Tuple<string, double>(curCpuPercentage, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_0_Pct", "0")) / 100.0);
            cpuReport.CpuConsumption[Range1_20] = new Tuple<string, double>(Range1_20_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_1_20_Pct", "0")) / 100.0);
            cpuReport.CpuConsumption[Range20_40] = new Tuple<string, double>(Range20_40_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_20_40_Pct", "0")) / 100.0);
            cpuReport.CpuConsumption[Range40_60] = new Tuple<string, double>(Range40_60_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_40_60_Pct", "0")) / 100.0);
            cpuReport.CpuConsumption[Range60_80] = new Tuple<string, double>(Range60_80_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_60_80_Pct", "0")) / 100.0);
            cpuReport.CpuConsumption[Range80_100] = new Tuple<string, double>(Range80_100_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "CPU_80_100_Pct", "0")) / 100.0);

            // Queue-length shares are kept as parsed, without the /100 scaling used for the CPU_
            // and Throttle_ buckets.
            cpuReport.ProcessorQueueLength[curCpuPercentage] = new Tuple<string, double>(curCpuPercentage, double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_0_Pct", "0.0"), CultureInfo.InvariantCulture));
            // The buckets for lengths 1 to 5, 5–10 and 10–20 are summed into the single 1–20
            // entry, and everything above 20 goes into the 20–100 entry. Example: 10 + 5 + 3 + 0 +
            // 0 + 2 + 0 gives 20.
            double total = 0;
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_1_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_2_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_3_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_4_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_5_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_5_10_Pct", "0.0"), CultureInfo.InvariantCulture);
            total += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_10_20_Pct", "0.0"), CultureInfo.InvariantCulture);

            cpuReport.ProcessorQueueLength[Range1_20] = new Tuple<string, double>(Range1_20_percent, total);
            cpuReport.ProcessorQueueLength[Range20_100] = new Tuple<string, double>(Range20_100_percent, double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "PQL_GT20_Pct", "0.0"), CultureInfo.InvariantCulture));
            // Throttle buckets follow the same whole-percent-to-fraction rule, in quarter ranges.
            cpuReport.CpuDynamicFrequencyScaling[curCpuPercentage] = new Tuple<string, double>(curCpuPercentage, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Throttle_0_Pct", "0")) / 100.0);
            cpuReport.CpuDynamicFrequencyScaling[Range1_25] = new Tuple<string, double>(Range1_25_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Throttle_1_25_Pct", "0")) / 100.0);
            cpuReport.CpuDynamicFrequencyScaling[Range25_50] = new Tuple<string, double>(Range25_50_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Throttle_25_50_Pct", "0")) / 100.0);
            cpuReport.CpuDynamicFrequencyScaling[Range50_75] = new Tuple<string, double>(Range50_75_percent, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Throttle_50_75_Pct", "0")) / 100.0);
            cpuReport.CpuDynamicFrequencyScaling[Range70_100] = new Tuple<string, double>(percent75_100, int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "Throttle_75_100_Pct", "0")) / 100.0);

            // C-state shares use fixed keys and labels C0 to C3 instead of culture-formatted
            // ranges.
            cpuReport.CpuScale["C0"] = new Tuple<string, double>("C0", int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "C0_State_Pct", "0")) / 100.0);
            cpuReport.CpuScale["C1"] = new Tuple<string, double>("C1", int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "C1_State_Pct", "0")) / 100.0);
            cpuReport.CpuScale["C2"] = new Tuple<string, double>("C2", int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "C2_State_Pct", "0")) / 100.0);
            cpuReport.CpuScale["C3"] = new Tuple<string, double>("C3", int.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "C3_State_Pct", "0")) / 100.0);

            // replace tokens
            description = TokenHelper.ReplaceToken(description, "{%highconsumptiontime%}", cpuReport.CpuConsumption[Range80_100].Item2.ToString("P0", CultureInfo.CurrentUICulture));
            // The core number shown is the file's Index plus one, so Index 0 appears as core 1;
            // this ToString uses the current culture rather than the UI culture.
            description = TokenHelper.ReplaceToken(description, "{%maxutilcore%}", (maxAvgUtilizationIndex + 1).ToString());
            description = TokenHelper.ReplaceToken(description, "{%maxavgutil%}", maxAvgUtilization.ToString("P0", CultureInfo.CurrentUICulture));

            cpuReport.Description = description;

            return cpuReport;
        }

        /// <summary>
        /// Builds the memory report from the paging share, installed RAM and available-memory
        /// shares grouped into GB bands.
        /// </summary>
        private AnalyticsMemoryReport ParseMemoryReport(ref XElement hardwareInfo)
        {
            // The paging value is a percentage turned into a fraction for P0, so 12.5 becomes
            // 0.125.
            double pagesPerSec = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "pgs_per_sec_pct", "0.0"), CultureInfo.InvariantCulture) / 100.0;

            string description = Resources.ResourceManager.GetString("Analytics_Memory_Description", Resources.Culture);
            description = TokenHelper.ReplaceToken(description, "{%pagespersec%}", pagesPerSec.ToString("P0", CultureInfo.CurrentUICulture));

            var memReport = new AnalyticsMemoryReport()
            {
                Description = description,
                SystemRamGB = double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, "System_RAM_GB", "0.0"), CultureInfo.InvariantCulture),
                AveragePagingPerSecond = pagesPerSec
            };

            // Localized label used only for the band above 3 GB.
            string accessibilityGreaterThanThreeGB = Resources.ResourceManager.GetString("A11y_Analystics_GreaterThan_ThreeGB", Resources.Culture);

            // Each band key maps to the 256 MB bucket fields it covers: four per GB up to 3 GB,
            // then one bucket for everything above 3072 MB.
            var memAvailableMappings = new Dictionary<string, List<string>>()
            {
                { "0-1", new List<string>() { "AvailMem_0_256MB_Pct", "AvailMem_256_512MB_Pct", "AvailMem_512_768MB_Pct", "AvailMem_768_1024MB_Pct" } },

                { "1-2", new List<string>() { "AvailMem_1024_1280MB_Pct", "AvailMem_1280_1536MB_Pct", "AvailMem_1536_1792MB_Pct", "AvailMem_1792_2048MB_Pct" } },

                { "2-3", new List<string>() { "AvailMem_2048_2304MB_Pct", "AvailMem_2304_2560MB_Pct", "AvailMem_2560_2816MB_Pct", "AvailMem_2816_3072MB_Pct" } },

                { "GT-3 GB", new List<string>() { "AvailMem_GT3072MB_Pct" } }
            };

            foreach (var memAvailableMapping in memAvailableMappings)
            {
                // Bucket percentages are scaled to fractions and summed per band: 10 and 5 in the
                // first two buckets, with the rest 0, give 0.15 for "0-1".
                double sum = 0;

                foreach (var memAvailableValue in memAvailableMapping.Value)
                {
                    sum += double.Parse(this._ddvSystemReportReader.GetValue(hardwareInfo, memAvailableValue, "0.0"), CultureInfo.InvariantCulture) / 100.0;
                }

                // The dictionary key stays "GT-3 GB" while the shown label is the localized
                // string; the other bands use their key as the label.
                var memAvailableValueTuple = new Tuple<string, double>(memAvailableMapping.Key == "GT-3 GB" ? accessibilityGreaterThanThreeGB : memAvailableMapping.Key, sum);

                memReport.MemAvailable[memAvailableMapping.Key] = memAvailableValueTuple;
            }

            return memReport;
        }

        /// <summary>
        /// Null until LoadModelFromFile assigns it, and it stays null when the file is missing or
        /// loading throws before that step.
        /// </summary>
        public AnalyticsSystemInformationReport Information
        {
            get
            {
                return this._information;
            }

            set
            {
                this.SetProperty(ref this._information, value);
            }
        }

        /// <summary>
        /// Also null when Hardware_Info has no Battery element.
        /// </summary>
        public AnalysisBatteryReport BatteryReport
        {
            get
            {
                return this._batteryReport;
            }

            set
            {
                this.SetProperty(ref this._batteryReport, value);
            }
        }

        public AnalyticsStorageReport StorageReport
        {
            get
            {
                return this._storageReport;
            }

            set
            {
                this.SetProperty(ref this._storageReport, value);
            }
        }

        public AnalyticsCpuReport CpuReport
        {
            get
            {
                return this._cpuReport;
            }

            set
            {
                this.SetProperty(ref this._cpuReport, value);
            }
        }

        public AnalyticsMemoryReport MemoryReport
        {
            get
            {
                return this._memoryReport;
            }

            set
            {
                this.SetProperty(ref this._memoryReport, value);
            }
        }
    }
}
