using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null until it runs.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
