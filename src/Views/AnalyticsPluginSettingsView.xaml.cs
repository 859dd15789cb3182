/*
 * Code-behind of a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    public partial class AnalyticsPluginSettingsView : UserControl
    {
        public AnalyticsPluginSettingsView()
        {
            InitializeComponent();
        }
    }
}
