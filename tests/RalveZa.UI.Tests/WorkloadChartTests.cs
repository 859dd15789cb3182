/*
 * Checks the workload chart model: which top processes it shows for a given time, and how its time
 * and value bounds follow the series that can be viewed.
 */
namespace RalveZa.UI.Tests {
    using System.Collections.Generic;
    using System.Linq;
    using RalveZa.UI.Models;
    using Xunit;

    public class WorkloadChartTests {
        /// <summary>
        /// Each series gets the two points (0, 1) and (maxX, maxY), so its maxima are maxX and
        /// maxY.
        /// </summary>
        private static AnalyticsWorkloadSeries Series(double maxX, double maxY, Dictionary<double, IEnumerable<string>> processes = null) {
            return new AnalyticsWorkloadSeries {
                XYPoints = new Dictionary<double, double> { { 0, 1 }, { maxX, maxY } },
                XYProcesses = processes
            };
        }

        [Fact]
        public void TopProcesses_AreThoseOfTheLastSampleAtOrBeforeTheTime() {
            var cpu = Series(30, 50, new Dictionary<double, IEnumerable<string>> {
                { 0, new[] { "idle" } },
                { 10, new[] { "teams.exe", "chrome.exe", "outlook.exe" } },
                { 20, new[] { "excel.exe" } }
            });
            // With 2, time 15 picks the sample at 10 and keeps its first two names, time 25 picks
            // the one at 20 and pads with null, and -1, before every sample, gives none.
            var model = new AnalyticsWorkloadModel(2) { DataSeries = new[] { cpu } };

            model.UpdateTopProcesses(15);
            Assert.Equal(new[] { "teams.exe", "chrome.exe" }, model.TopProcesses.ToArray());
            Assert.True(model.HasTopProcesses);

            model.UpdateTopProcesses(25);
            Assert.Equal(new[] { "excel.exe", null }, model.TopProcesses.ToArray());

            model.UpdateTopProcesses(-1);
            Assert.False(model.HasTopProcesses);
        }

        [Fact]
        public void ChartBounds_FollowTheViewableSeries() {
            var cpu = Series(29.2, 50);
            var disk = Series(40, 90.5);
            var model = new AnalyticsWorkloadModel(3) { DataSeries = new[] { cpu, disk } };

            // maxima are rounded up; the value axis gets 20 % headroom
            Assert.Equal(40, model.MaxTime);
            // 90.5 rounds up to 91, and 91 × 1.2 = 109.2 gives 109; the time bound 40 is the
            // larger of the two series' maxima.
            Assert.Equal(109, model.MaxSeries);

            int changes = 0;
            disk.ViewableChanged += (s, e) => changes++;
            disk.CanView = false;

            // Hiding the disk series raises ViewableChanged once, and the bounds then follow cpu
            // alone: 29.2 rounds up to 30, and 50 × 1.2 = 60.
            Assert.Equal(1, changes);
            Assert.Equal(30, model.MaxTime);
            Assert.Equal(60, model.MaxSeries);
        }
    }
}
