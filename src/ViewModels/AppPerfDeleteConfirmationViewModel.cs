/*
 * Confirms and performs removal of the application named in DeleteCandidateAppName through
 * AppPerformanceService. The name is static, so all instances share it, and it has to be set
 * before this page is shown. The confirmation text is rebuilt from the name on each read. After
 * removal the page goes back, except when the restore step reports that a reboot is required; then
 * the reboot page opens instead.
 */
using RalveZa.UI.Services;
using Caliburn.Micro;
using System.Windows;
using System;
using RalveZa.UI.Strings;
using RalveZa.UI.Models;
using RalveZa.UI.Helpers;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.ViewModels
{
    public class AppPerfDeleteConfirmationViewModel : BaseViewModel
    {
        public AppPerfDeleteConfirmationViewModel(IWindowManager windowManager,
        IEventAggregator eventAggregator, IPluginService pluginService)
        : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("AppPerfDelConfVM created");
        }

        #region Properties
        public static string DeleteCandidateAppName { get; set; }

        public static string DeleteConfirmationText
        {
            get
            {
                return TokenHelper.ReplaceToken(Strings.Resources.AppPerformance_RemoveQuestion, "{%appname%}", DeleteCandidateAppName);
            }
        }
        #endregion

        /// <summary>
        /// Publishes DisableCaptionBar once the base activation logic has run.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            _eventAggregator.PublishOnUIThread(Constants.DisableCaptionBar);
        }

        public void NevermindClicked(object sender, EventArgs e)
        {
            _Logger.Info("AppPerfDelConfVM Nevermind Clicked");
            var navigation = IoC.Get<IActiveItemNavigationService>();
            navigation?.GoBack();
        }

        /// <summary>
        /// A removal that returns false only logs and goes back. RestoreIfNeeded runs only after a
        /// removal that returns true. Any exception logs, publishes GenericErrorMsg and leaves the
        /// page open.
        /// </summary>
        public void YesClicked(object sender, EventArgs e)
        {
            _Logger.Info("AppPerfDelConfVM Yes Clicked");
            try
            {
                if (!AppPerformanceService.RemoveApplication(DeleteCandidateAppName))
                {
                    _Logger.Info("AppPerfDelConfVM Deleteing " + DeleteCandidateAppName);
                }
                else if (AppPerformanceService.RestoreIfNeeded() == ChangeResult.RebootRequired)
                {
                    var navigation = IoC.Get<IActiveItemNavigationService>();
                    navigation?.NavigateTo(typeof(AppPerformanceRebootRequiredViewModel));
                    return;
                }
                
                var goback = IoC.Get<IActiveItemNavigationService>();
                goback?.GoBack();
            }
            catch (Exception)
            {
                _Logger.Error("AppPerfDelConfVM Deleteing " + DeleteCandidateAppName + " failed");
                _eventAggregator.PublishOnUIThread(Constants.GenericErrorMsg);
            }
        }

        #region Member Variables
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerfDeleteConfirmationViewModel));
        #endregion
    }
}
