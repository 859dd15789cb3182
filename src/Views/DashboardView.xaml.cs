/*
 * Loads the control's XAML layout and registers the view with the shared event aggregator obtained
 * from the IoC container.
 */
using System.Windows.Controls;
using Caliburn.Micro;

namespace RalveZa.UI.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
            Caliburn.Micro.IoC.Get<IEventAggregator>().Subscribe(this);
        }
    }
}
