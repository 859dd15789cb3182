using System.Windows;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// The View logic for the Main window.
    /// </summary>
    public partial class ShellView : Window
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ShellView()
        {
            // InitializeComponent loads the XAML; named elements are null until it runs.
            InitializeComponent();
        }

    }
}
