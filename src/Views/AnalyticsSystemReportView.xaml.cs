/*
 * Code-behind for a user control whose layout comes from its XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalveZa.UI.Views
{
    public partial class AnalyticsSystemReportView : UserControl
    {
        public AnalyticsSystemReportView()
        {
            InitializeComponent();
        }
    }
}
