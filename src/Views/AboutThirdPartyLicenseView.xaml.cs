/*
 * Code-behind of a WPF user control; its only work is loading the markup defined in XAML.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutThirdPartyLicenseView.xaml
    /// </summary>
    public partial class AboutThirdPartyLicenseView : UserControl
    {
        public AboutThirdPartyLicenseView()
        {
            InitializeComponent();
        }
    }
}
