/*
 * Code-behind whose constructor only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace RalveZa.UI.Views
{
    public partial class BetaFeaturesView : UserControl
    {
        public BetaFeaturesView()
        {
            InitializeComponent();
        }
    }
}
