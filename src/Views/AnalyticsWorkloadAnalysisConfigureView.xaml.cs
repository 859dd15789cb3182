/*
 * Code-behind for a user control defined in XAML; the constructor only loads it.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    public partial class AnalyticsWorkloadAnalysisConfigureView : UserControl
    {
        public AnalyticsWorkloadAnalysisConfigureView()
        {
            InitializeComponent();
        }
    }
}
