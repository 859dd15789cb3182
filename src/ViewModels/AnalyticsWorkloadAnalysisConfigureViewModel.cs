/*
 * Starts a workload analysis. RunReport_Click shows the time menu, and Up and Down move keyboard
 * focus through its entries with wrap-around. Picking an entry starts the analysis with that
 * entry's hour value and navigates back. Nevermind_Click only navigates back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using RalveZa.UI.Models;
using RalveZa.UI.Strings;
using RalveZa.Contract.Analytics;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.ViewModels
{
    public class AnalyticsWorkloadAnalysisConfigureViewModel : BaseViewModel
    {
        public bool DisplayWorkloadReportTimeMenu
        {
            get { return _displayWorkloadReportTimeMenu; }
            set { this.SetProperty(ref _displayWorkloadReportTimeMenu, value); }
        }

        public AnalyticsWorkloadAnalysisConfigureViewModel(IWindowManager windowManager,
        IEventAggregator eventAggregator, IPluginService pluginService)
        : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("AnalyticsWorkloadAnalysisConfigureViewModel created");
        }

        /// <summary>
        /// Focusing the first menu element on load gives the key handler a current entry to move
        /// from.
        /// </summary>
        public void WorkloadReportTime_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Panel menu)
            {
                menu.Children.OfType<UIElement>().FirstOrDefault()?.Focus();
            }
        }

        /// <summary>
        /// Finds the focused child by counting predicate calls. The index stops at the first
        /// focused entry, or lands on the last entry if nothing has focus, so Down then wraps to
        /// the first. With four entries and the third focused, Up gives index 1 and Down gives 3,
        /// and Down from 3 wraps to 0. Any other key refocuses the same entry. The cast requires a
        /// KeyEventArgs.
        /// </summary>
        public void WorkloadReportTime_PreviewKeyDown(object sender, EventArgs e)
        {
            if (sender is Panel menu)
            {
                if(0 > menu.Children.Count)
                {
                    return;
                }

                int focusedIndex = -1;
                menu.Children.OfType<UIElement>().FirstOrDefault(x =>
                {
                    focusedIndex++;
                    return x.IsFocused;
                });
                if(focusedIndex >= menu.Children.Count)
                {
                    return;
                }

                KeyEventArgs keyEvent = (KeyEventArgs)e;
                if(Key.Down == keyEvent.Key)
                {
                    focusedIndex++;
                    if(focusedIndex >= menu.Children.Count)
                    {
                        focusedIndex = 0;
                    }
                }
                else if(Key.Up == keyEvent.Key)
                {
                    focusedIndex--;
                    if(focusedIndex < 0)
                    {
                        focusedIndex = menu.Children.Count - 1;
                    }
                }

                menu.Children[focusedIndex].Focus();
            }
        }

        public void RunReport_Click()
        {
            DisplayWorkloadReportTimeMenu = true;
        }

        /// <summary>
        /// Leaves without starting anything; does nothing if the navigation service resolves to
        /// null.
        /// </summary>
        public void Nevermind_Click()
        {
            var navigation = IoC.Get<IActiveItemNavigationService>();
            if (navigation == null)
            {
                return;
            }
            navigation.GoBack();
        }

        /// <summary>
        /// Passes only the hour to the service, with no report count. The menu flag is cleared
        /// before navigating back.
        /// </summary>
        public void WorkloadReportTime_MenuItem_Click(object sender, EventArgs e, uint hour)
        {
            AnalyticsService.StartWorkLoadAnalysisReport(hour);

            DisplayWorkloadReportTimeMenu = false;
            var navigation = IoC.Get<IActiveItemNavigationService>();
            navigation?.GoBack();
        }

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AnalyticsWorkloadAnalysisConfigureViewModel));

        #region Member Variables

        private bool _displayWorkloadReportTimeMenu;

        #endregion
    }
}
