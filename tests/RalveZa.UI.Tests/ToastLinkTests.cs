/*
 * Checks how toast link paths are routed. The factory picks a handler by path, and a navigate link
 * publishes a message through the event aggregator that IoC returns.
 */
namespace RalveZa.UI.Tests {
    using System.Collections.Generic;
    using Caliburn.Micro;
    using RalveZa.UI.Helpers;
    using Xunit;

    public class ToastLinkTests : IHandle<string> {
        private readonly List<string> _Messages = new List<string>();

        /// <summary>
        /// Records each string message the aggregator delivers to this test instance.
        /// </summary>
        void IHandle<string>.Handle(string message) {
            _Messages.Add(message);
        }

        private object Follow(string path) {
            var aggregator = new EventAggregator();
            aggregator.Subscribe(this);
            // IoC answers only IEventAggregator, with the aggregator this instance subscribed to,
            // so anything published lands in _Messages.
            IoC.GetInstance = (service, key) => service == typeof(IEventAggregator) ? aggregator : null;

            var handler = new UriPathHandlerFactory().GetUriPathHandler(path);
            return handler?.Handle(path);
        }

        [Fact]
        public void NavigateLink_PublishesTheShellsMessage() {
            Assert.Equal(true, Follow("/navigate/analysisWorkloadCompleteToastInvoke"));
            Assert.Equal(new[] { "DisplayWorkloadAnalysisReportView" }, _Messages.ToArray());
        }

        [Fact]
        public void UnknownTargetOrPath_IsRefused() {
            Assert.Equal(false, Follow("/navigate/nowhere"));
            // An unknown target under /navigate or /notify returns false, and a path with no
            // handler gives null; nothing is published in either case.
            Assert.Null(Follow("/settings/proximityLeavingActions"));
            Assert.Equal(false, Follow("/notify/other"));
            Assert.Empty(_Messages);
        }
    }
}
