/*
 * Checks that every public static string property of the three designer classes resolves to a
 * value from its table.
 */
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
            // Reflection reads each property without an instance; a null value marks a key missing
            // from the table, and the collected names show which ones in the failure message.
            var missing = designer.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name).ToList();

            Assert.Empty(missing);
        }
    }
}
