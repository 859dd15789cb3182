using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// The View logic for the Preferences view
    /// </summary>
    public partial class PreferencesView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PreferencesView()
        {
            // InitializeComponent loads the XAML; named elements are null until it runs.
            InitializeComponent();
        }
    }
}
