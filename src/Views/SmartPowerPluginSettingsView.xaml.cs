/*
 * Code-behind for the smart power plugin settings control, with no logic.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for SmartPowerPluginSettingsView.xaml
    /// </summary>
    public partial class SmartPowerPluginSettingsView : UserControl
    {
        public SmartPowerPluginSettingsView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
