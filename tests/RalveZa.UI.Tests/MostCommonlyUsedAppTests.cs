/*
 * Checks that the most-used-app helper, asked for five apps where no usage keys exist, returns an
 * empty list.
 */
namespace RalveZa.UI.Tests {
    using RalveZa.Helpers;
    using Xunit;

    public class MostCommonlyUsedAppTests {
        [Fact]
        public void MissingUsageKeys_GiveAnEmptyList() {
            Assert.Empty(McuHelper.GetMostCommonlyUsedAppList(5));
        }
    }
}
