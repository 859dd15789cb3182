using System.Windows.Controls;

namespace RalveZa.UI.Views
{

    /// <summary>
    /// Interaction logic for PerformanceFeedView.xaml
    /// </summary>

    public partial class PerformanceFeedView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null until it runs.
        /// </summary>
        public PerformanceFeedView()
        {
            InitializeComponent();
        }
    }
}
