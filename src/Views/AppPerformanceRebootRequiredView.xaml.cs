/*
 * Code-behind of a WPF user control; the constructor loads its XAML markup and adds no logic.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AppPerformanceRebootRequiredView.xaml
    /// </summary>
    public partial class AppPerformanceRebootRequiredView : UserControl
    {
        public AppPerformanceRebootRequiredView()
        {
            InitializeComponent();
        }
    }
}
