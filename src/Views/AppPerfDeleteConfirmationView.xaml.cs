/*
 * Code-behind for the delete confirmation control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AppPerfDeleteConfirmationView.xaml
    /// </summary>
    public partial class AppPerfDeleteConfirmationView : UserControl
    {
        public AppPerfDeleteConfirmationView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }

    }
}
