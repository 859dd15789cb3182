/*
 * Backs the About screen. It builds a version label from the assembly that holds this code and
 * opens the privacy and licence web pages through the system shell. It also uses the navigation
 * service from the IoC container to go back or to move on to the third-party licence screen. It
 * keeps no state beyond what BaseViewModel holds.
 */
using System;
using Caliburn.Micro;
using System.Reflection;
using RalveZa.UI.Strings;
using System.Diagnostics;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;

namespace RalveZa.UI.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AboutViewModel));

        public AboutViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("AboutVM created");
        }

        public string VersionText
        {
            get
            {
                // Reads the version of the assembly that contains this code, so the label follows
                // that assembly rather than the host process.
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return $"{Resources.Version} {version.Major.ToString()}.{version.Minor.ToString()}.{version.Build.ToString()}.{version.Revision.ToString()}";
            }
        }

        public override string Title
        {
            get { return Resources.About_Title; }
        }

        public void OnPrivacyNotice(object sender, EventArgs e)
        {
            Process process = new Process();
            // With shell execute on, the address opens in its default handler; without it,
            // Process.Start would try to run the address as a program.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = "https://www.vendor.example/policies-privacy";
            process.Start();
        }

        public void OnLicenceAgreement(object sender, EventArgs e)
        {
            Process process = new Process();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = "https://www.vendor.example/terms-conditions/software-license-agreements";
            process.Start();
        }

        public void AboutOK_Click(object sender, EventArgs e)
        {
            _Logger.Info("AboutVM OK clicked");
            //go back to previous view
            IoC.Get<IActiveItemNavigationService>()?.GoBack();
        }

        public void DisplayThirdPartyLic(object sender, EventArgs e)
        {
            _Logger.Info("AboutVM ThirdParty Lic button clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AboutThirdPartyLicenseViewModel), false);
        }
    }
}
