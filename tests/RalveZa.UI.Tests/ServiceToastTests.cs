/*
 * Checks that the UI provider turns a toast model into toast XML. Text and button ids found in the
 * string table become their texts, while unknown ones stay as written. The button and launch
 * attributes carry query strings whose values the app reads back when the toast is used.
 */
namespace RalveZa.UI.Tests {
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.QueryStringDotNET;
    using RalveZa.Contract.Toast;
    using RalveZa.UI.Strings;
    using Xunit;

    public class ServiceToastTests {
        /// <summary>
        /// Parses the query string and fails with the key's name when that key is absent.
        /// </summary>
        private static string Argument(string arguments, string name) {
            Assert.True(QueryString.Parse(arguments).TryGetValue(name, out string value), name);
            return value;
        }

        [Fact]
        public void WorkloadCompleteModel_BecomesTheToastWithTableTextsAndArguments() {
            var model = new ToastNotificationModel {
                Id = Guid.NewGuid(),
                FriendlyName = "AnalysisWorkloadComplete",
                Contract = "IAnalytics",
                Url = "NetworkAnalysisComplete"
            };
            model.VisualChildren.Add(new ToastAdaptiveText { Text = "Toast_AnalysisWorkloadComplete_Title" });
            // Not a table key, so it is expected to pass into the toast unchanged.
            model.VisualChildren.Add(new ToastAdaptiveText { Text = "No such text id" });
            model.Buttons.Add(new ToastButtonModel { Id = "NetworkAnalysisComplete", Text = "Toast_AnalysisWorkloadComplete_Button" });

            var toast = XDocument.Parse(new RalveZaUiProvider().GetToast(model).Content.GetXml()).Root;

            var texts = toast.Descendants("text").Select(t => t.Value).ToArray();
            Assert.Equal(new[] { Resources.Toast_AnalysisWorkloadComplete_Title, "No such text id" }, texts);

            var button = toast.Descendants("action").Single();
            Assert.Equal(Resources.Toast_AnalysisWorkloadComplete_Button, (string)button.Attribute("content"));
            // The button's arguments carry its own id as actionId and the model's id as toastId,
            // so a click leads back to this toast.
            Assert.Equal("NetworkAnalysisComplete", Argument((string)button.Attribute("arguments"), "actionId"));
            Assert.Equal(model.Id.ToString(), Argument((string)button.Attribute("arguments"), "toastId"));

            var launch = (string)toast.Attribute("launch");
            // The launch attribute pairs this fixed actionId with the model's Url as bodyUrl.
            Assert.Equal("F6153A96-A46E-497E-9C5C-E03E9D7C0610", Argument(launch, "actionId"));
            Assert.Equal("NetworkAnalysisComplete", Argument(launch, "bodyUrl"));
        }
    }
}
