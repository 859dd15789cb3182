using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for AppPerfScoreView.xaml
    /// </summary>
    public partial class AppPerfScoreView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null until it runs.
        /// </summary>
        public AppPerfScoreView()
        {
            InitializeComponent();
        }
    }
}
