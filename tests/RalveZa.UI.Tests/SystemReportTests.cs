/*
 * Checks that the system report model, fed by the DDV reader, fills its information, storage, CPU
 * and memory sections from a sample XML file. It also checks that sections stay null when the file
 * is missing or empty. Every load uses the same window from Begin to 2 h 30 min 10 s later, which
 * the duration figures depend on.
 */
namespace RalveZa.UI.Tests {
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Models;
    using Xunit;

    public class SystemReportTests {
        private static readonly DateTime Begin = new DateTime(2026, 12, 1, 8, 0, 0);

        private static AnalyticsSystemReportModel Load(string path) {
            // The end is Begin plus 9010 seconds, the window the duration assertion below is
            // worked from.
            return new AnalyticsSystemReportModel(path, new DdvSystemReportReader(), Begin, Begin.AddSeconds(2 * 3600 + 30 * 60 + 10));
        }

        [Fact]
        public void DdvReport_FillsInformationStorageCpuAndMemory() {
            var report = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SystemReport.xml"));

            Assert.Equal("Test Model 13", report.Information.Model);
            Assert.Equal("Windows 11", report.Information.OsVersion);
            // 2 h 30 min 10 s: begun minutes count whole (151 min), hours floored to two decimals
            Assert.Equal(2.51, report.Information.DurationTotalHours, 6);
            // Idle time is expected at 0.51 hours, and the battery section stays null for this
            // sample.
            Assert.Equal(0.51, report.Information.IdleTime, 6);
            Assert.Null(report.BatteryReport);

            var disk = Assert.Single(report.StorageReport.DiskReports);
            Assert.Equal("NVMe 512", disk.MakeModel);
            Assert.Equal(2048, disk.BytesReadMB);

            // Both logical processors are listed by index; each CPU series is checked through the
            // one bucket above a threshold, such as a queue length of 15.
            Assert.Equal(new[] { 0, 1 }, report.CpuReport.LogicalProcessors.Select(p => p.Index).ToArray());
            Assert.Equal(2000.5, report.CpuReport.AverageThreadCount);
            Assert.Equal(0.07, report.CpuReport.CpuConsumption.Values.Single(t => t.Item2 > 0).Item2, 6);
            Assert.Equal(15.0, report.CpuReport.ProcessorQueueLength.Values.Single(t => t.Item2 > 1).Item2, 6);
            var halfToThreeQuarters = report.CpuReport.CpuDynamicFrequencyScaling.Values.Single(t => Math.Abs(t.Item2 - 0.4) < 1e-9);
            // Frequency-scaling buckets are labelled as percentage ranges formatted in the current
            // culture; the 50 %–75 % bucket holds a share of 0.4.
            Assert.Equal(0.5.ToString("P0", CultureInfo.CurrentCulture) + "-" + 0.75.ToString("P0", CultureInfo.CurrentCulture), halfToThreeQuarters.Item1);

            Assert.Equal(16.0, report.MemoryReport.SystemRamGB);
            // Available-memory buckets are keyed by range label, and the 0-1 and GT-3 GB shares
            // here add up to 1.0.
            Assert.Equal(0.2, report.MemoryReport.MemAvailable["0-1"].Item2, 6);
            Assert.Equal(0.8, report.MemoryReport.MemAvailable["GT-3 GB"].Item2, 6);
        }

        [Fact]
        public void DiskTimes_AreReadInvariantAndScaledToAHundredPercent() {
            // Both cultures are saved and restored in finally so the de-DE setting does not leak
            // into other tests in the process.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            try {
                // de-DE uses a comma as its decimal separator, so the reader is exercised under a
                // culture unlike the file's.
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                var disk = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SystemReport.xml")).StorageReport.DiskReports.Single();

                // 30.5 + 20.5 + 69 = 120 % is brought back to 100 % (read as de-DE, 305 + 205 + 69 would not keep the shares)
                Assert.Equal(30.5 / 1.2, disk.ReadTime, 6);
                Assert.Equal(20.5 / 1.2, disk.WriteTime, 6);
                Assert.Equal(69.0 / 1.2, disk.IdleTime, 6);
                // After rescaling, TotalTime is expected at exactly 1.0.
                Assert.Equal(1.0, disk.TotalTime, 6);
            } finally {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void MissingOrBrokenReport_LeavesTheSectionsEmpty() {
            // A missing file leaves Information null instead of throwing.
            Assert.Null(Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "missing.xml")).Information);

            string broken = Path.GetTempFileName();
            // An empty root element parses, yet yields no sections, so Information and CpuReport
            // stay null.
            File.WriteAllText(broken, "<DDV_Report />");
            try {
                var report = Load(broken);
                Assert.Null(report.Information);
                Assert.Null(report.CpuReport);
            } finally {
                File.Delete(broken);
            }
        }
    }
}
