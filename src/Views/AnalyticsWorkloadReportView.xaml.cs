/*
 * Code-behind for the analytics workload report control; it holds no logic.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AnalyticsWorkloadReportView.xaml
    /// </summary>
    public partial class AnalyticsWorkloadReportView : UserControl
    {
        public AnalyticsWorkloadReportView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
