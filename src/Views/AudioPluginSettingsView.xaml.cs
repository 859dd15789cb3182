using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// The View logic for the Audio page
    /// </summary>
    public partial class AudioPluginSettingsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AudioPluginSettingsView()
        {
            // InitializeComponent loads the XAML; named elements are null until it runs.
            InitializeComponent();
        }
    }
}
