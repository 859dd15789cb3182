using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RalveZa.UI.CommonCode;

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
