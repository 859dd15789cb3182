/*
 * Plugin settings view whose handlers are shared by any combo box wired to them. Space or Return
 * opens a closed list. An opened list gives each item a KeyDown handler, skipped in high contrast,
 * so that Space selects the item and closes the list, and closing the list removes those handlers.
 * The view also recolors the cmbLockTimer items whenever that box's enabled state changes, and it
 * registers itself with the shared event aggregator.
 */
using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalveZa.UI.Views
{
    public partial class ProximitySensorPluginSettingsView : UserControl
    {
        public ProximitySensorPluginSettingsView()
        {
            InitializeComponent();
            IoC.Get<IEventAggregator>().Subscribe(this);
        }

        #region Event Handlers
        private void ComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            if (!SystemParameters.HighContrast)
            {
                var comboBox = sender as ComboBox;
                // The handlers are shared, so the sender identifies which combo box opened; a
                // sender that is not a ComboBox is ignored.
                if (null == comboBox) return;
                foreach(ComboBoxItem item in comboBox.Items)
                {
                    item.KeyDown += ComboBoxItem_KeyDown;
                }
            }
        }

        private void ComboBox_DropDownClosed(object sender, System.EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (null == comboBox) return;
            foreach (ComboBoxItem item in comboBox.Items)
            {
                item.KeyDown -= ComboBoxItem_KeyDown;
            }
        }

        private void LockTimer_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Whatever the variable name suggests, the first brush is used while the box is
            // enabled and the second while it is disabled; BrushConverter parses the ARGB hex
            // strings.
            var disabledColor = (cmbLockTimer.IsEnabled ? (SolidColorBrush)new BrushConverter().ConvertFromString("#FFDDDDDD") : (SolidColorBrush)new BrushConverter().ConvertFromString("#FF444444"));
            // System ListBox style doesn't set the foreground color, we were getting the current theme foreground when its disabled.
            foreach (ComboBoxItem item in cmbLockTimer.Items)
            {
                item.Foreground = disabledColor;
            }
        }

        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Space == e.Key || Key.Return == e.Key)
            {
                e.Handled = true;
                var comboBox = sender as ComboBox;
                if (null != comboBox)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        private void ComboBoxItem_KeyDown(object sender, KeyEventArgs e)
        {
            ComboBoxItem comboBoxItem;
            if (Key.Space == e.Key && null != (comboBoxItem = sender as ComboBoxItem))
            {
                e.Handled = true;
                // An item whose Parent is not a ComboBox is still selected; only the closing of
                // the list is skipped.
                var comboBox = comboBoxItem.Parent as ComboBox;
                if (null != comboBox)
                {
                    comboBox.IsDropDownOpen = false;
                }
                comboBoxItem.IsSelected = true;
            }
        }
        #endregion
    }
}
