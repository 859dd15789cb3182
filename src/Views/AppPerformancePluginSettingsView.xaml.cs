/*
 * Code-behind for the app performance plugin settings control, with no logic.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AppPerformancePluginSettingsView.xaml
    /// </summary>
    public partial class AppPerformancePluginSettingsView : UserControl
    {
        public AppPerformancePluginSettingsView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
