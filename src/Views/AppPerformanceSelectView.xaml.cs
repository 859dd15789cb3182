/*
 * Registers the view itself with the shared event aggregator from the Caliburn.Micro IoC
 * container. Whenever a ScrollToItemMessage is published, the apps scroll viewer scrolls back to
 * the top, whatever the message contains.
 */
using System.Windows.Controls;
using Caliburn.Micro;
using RalveZa.UI.MessageTypes;

namespace RalveZa.UI.Views
{
    public partial class AppPerformanceSelectView : UserControl,
        IHandle<ScrollToItemMessage>
    {
        public AppPerformanceSelectView()
        {
            InitializeComponent();
            Caliburn.Micro.IoC.Get<IEventAggregator>().Subscribe(this);
        }

        #region IHandle implementation
        public void Handle(ScrollToItemMessage msgScrollToItem)
        {
            AppsScrollViewer.ScrollToTop();
        }
        #endregion
    }
}
