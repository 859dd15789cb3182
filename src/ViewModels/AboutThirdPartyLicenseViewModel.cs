/*
 * Adds nothing to the shared base view model beyond logging its creation. It passes null as the
 * base's third argument, the plugin service.
 */
using Torritix.Asimov.Logger;
using Caliburn.Micro;

namespace RalveZa.UI.ViewModels
{
    public class AboutThirdPartyLicenseViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AboutThirdPartyLicenseViewModel));
        public AboutThirdPartyLicenseViewModel(IWindowManager windowManager, IEventAggregator eventAggregator) : base(windowManager, eventAggregator, null)
        {
           _Logger.Info("AboutThirdPartyLicVM created");
        }
    }
}
