namespace RalveZa.UI.Tests {
    using System;
    using System.Linq;
    using System.Reflection;
    using RalveZa.UI.Strings;
    using RalveZa.UI.Strings.StickyBanners;
    using RalveZa.UI.Strings.Suggestions;
    using Xunit;

    public class StringTablesTests {
        [Theory]
        [InlineData(typeof(Resources))]
        [InlineData(typeof(StickyBannerResources))]
        [InlineData(typeof(SuggestionResources))]
        public void EveryDesignerKey_ResolvesFromItsTable(Type designer) {
            var missing = designer.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name).ToList();

            Assert.Empty(missing);
        }

        [Fact]
        public void KeyLookedUpByName_GivesTheDesignersText() {
            Assert.Equal("3D Audio Toggle Switch", Resources.ResourceManager.GetString("A11y_3DAudio_Toggle_Switch"));
        }
    }
}
