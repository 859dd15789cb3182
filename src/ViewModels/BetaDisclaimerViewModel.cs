/*
 * Shows a beta disclaimer page with two exits. Cancel goes back through the navigation service
 * resolved from IoC. Continue stores "True" under "BetaDisclaimer" in the app's local settings and
 * then opens the beta features page, even if that write fails.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Services;
using Windows.Storage;

namespace RalveZa.UI.ViewModels
{
    public class BetaDisclaimerViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BetaDisclaimerViewModel));

        public BetaDisclaimerViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("BetaDisclaimerViewModel created");
        }

        public void Cancel_Click()
        {
            // If IoC yields no navigation service, the null-conditional call below does nothing
            // and the page stays put.
            var navigationService = IoC.Get<RalveZa.UI.Helpers.IActiveItemNavigationService>();
            navigationService?.GoBack();
        }

        public void Continue_Click()
        {
            // A failed settings write is only logged, so navigation below still runs and the
            // disclaimer flag simply stays unset.
            try
            {
                App.LocalSettings.Values["BetaDisclaimer"] = "True";
            }
            catch (System.Exception ex)
            {
                _Logger.Info("unable to set BetaDisclaimer config value", ex);
            }

            var navigationService = IoC.Get<RalveZa.UI.Helpers.IActiveItemNavigationService>();
            // The second argument is passed through to NavigateTo unchanged.
            navigationService?.NavigateTo(typeof(BetaFeaturesViewModel), true);
        }
    }
}
