/*
 * Backs a reboot-required notice. Construction only logs, and the OK handler sends navigation back
 * to the app performance plugin settings page.
 */
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using System;
using Caliburn.Micro;

namespace RalveZa.UI.ViewModels
{
    public class AppPerformanceRebootRequiredViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerformanceRebootRequiredViewModel));
        public AppPerformanceRebootRequiredViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager, eventAggregator, pluginService) {
            _Logger.Info("AppPerfRebootRequiredVM created");
        }

        /// <summary>
        /// Has the standard event handler signature, but neither sender nor e is read.
        /// </summary>
        public void AppPerformanceRebootRequiredOK_Click(object sender, EventArgs e)
        {
            _Logger.Info("AppPerfRebootRequiredVM OK clicked");
            // The navigation service comes from the Caliburn.Micro IoC container when the click
            // happens, not through the constructor; if that returns null, the null-conditional
            // call below skips navigation.
            IActiveItemNavigationService navigationService = IoC.Get<IActiveItemNavigationService>();
            navigationService?.GoBackTo(typeof(AppPerformancePluginSettingsViewModel));
        }
    }
}
