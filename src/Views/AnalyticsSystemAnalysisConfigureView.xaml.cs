/*
 * Adds keyboard selection to the cmbReportCount combo box. Space or Return on the closed box opens
 * its list. Opening the list attaches a KeyDown handler to every item unless high contrast is on,
 * and closing the list detaches it, so that Space on an item selects it and closes the list. Each
 * entry in Items must be a ComboBoxItem, because the foreach casts to that type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalveZa.UI.Views
{
    public partial class AnalyticsSystemAnalysisConfigureView : UserControl
    {
        public AnalyticsSystemAnalysisConfigureView()
        {
            InitializeComponent();
        }

        #region Event Handlers
        private void ReportCount_DropDownOpened(object sender, System.EventArgs e)
        {
            if (!SystemParameters.HighContrast)
            {
                foreach (ComboBoxItem item in cmbReportCount.Items)
                {
                    item.KeyDown += ReportCountItem_KeyDown;
                }
            }
        }

        private void ReportCount_DropDownClosed(object sender, System.EventArgs e)
        {
            // This runs even in high contrast mode, where nothing was attached; removing a handler
            // that was never attached does nothing.
            foreach (ComboBoxItem item in cmbReportCount.Items)
            {
                item.KeyDown -= ReportCountItem_KeyDown;
            }
        }

        private void ReportCount_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Space == e.Key || Key.Return == e.Key)
            {
                e.Handled = true;
                cmbReportCount.IsDropDownOpen = true;
            }
        }

        private void ReportCountItem_KeyDown(object sender, KeyEventArgs e)
        {
            ComboBoxItem comboBoxItem;
            if (Key.Space == e.Key && null != (comboBoxItem = sender as ComboBoxItem))
            {
                e.Handled = true;
                cmbReportCount.IsDropDownOpen = false;
                comboBoxItem.IsSelected = true;
            }
        }
        #endregion
    }
}
