/*
 * Code-behind for a settings control; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    public partial class NetworkPluginSettingsView : UserControl
    {
        public NetworkPluginSettingsView()
        {
            InitializeComponent();
        }
    }
}
