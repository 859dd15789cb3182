/*
 * Checks the bar heights the app performance score view model derives from its static CPU and
 * memory scores, with 160 as the full bar.
 */
namespace RalveZa.UI.Tests {
    using Caliburn.Micro;
    using RalveZa.UI.ViewModels;
    using Xunit;

    public class AppPerfScoreTests {
        /// <summary>
        /// The scores are static and shared by every instance, so each call sets both anew before
        /// building the view model; the other constructor arguments stay null.
        /// </summary>
        private static AppPerfScoreViewModel Score(double cpu, double memory) {
            AppPerfScoreViewModel.CPUScore = cpu;
            AppPerfScoreViewModel.MemoryScore = memory;
            return new AppPerfScoreViewModel(null, new EventAggregator(), null);
        }

        [Fact]
        public void TallerScore_GetsTheFullBarAndTheOtherItsShare() {
            // With 0.5 and 0.25 the larger score gets the full 160 and the other 160 × 0.25 / 0.5
            // = 80; with 0.1 and 0.4, memory gets 160 and CPU 160 × 0.1 / 0.4 = 40.
            var score = Score(0.5, 0.25);
            Assert.Equal(160, score.CpuHeight);
            Assert.Equal(80, score.MemoryHeight);

            score = Score(0.1, 0.4);
            Assert.Equal(40, score.CpuHeight);
            Assert.Equal(160, score.MemoryHeight);
        }

        [Fact]
        public void MissingScores_HideTheirBars() {
            // A zero score gives a zero bar and leaves the other at full height; two zeros leave
            // both bars at 0.
            var score = Score(0, 0.3);
            Assert.Equal(0, score.CpuHeight);
            Assert.Equal(160, score.MemoryHeight);

            score = Score(0, 0);
            Assert.Equal(0, score.CpuHeight);
            Assert.Equal(0, score.MemoryHeight);
        }
    }
}
