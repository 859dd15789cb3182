/*
 * Checks how the analytics report model words its running countdown, given only the remaining
 * seconds.
 */
namespace RalveZa.UI.Tests {
    using RalveZa.UI.Models;
    using RalveZa.UI.Strings;
    using Xunit;

    public class AnalyticsReportTests {
        [Theory]
        [InlineData(59, null)]
        [InlineData(60, "1")]
        public void Countdown_UnderAMinuteSaysSo_ElseGivesTheMinutesLeft(int seconds, string minutes) {
            var report = new AnalyticsReportModel { RemainingSeconds = seconds };

            // At 59 seconds the under-a-minute text is expected, while at 60 the minutes
            // placeholder of the time-remaining text is filled with 1, so 60 is the cutoff.
            Assert.Equal(minutes == null ? Resources.Analytics_LessOneMinuteRemaining
                : Resources.Analytics_ReportTimeRemaining.Replace("{%remainingTime%}", minutes), report.RunningRemainingDescription);
        }
    }
}
