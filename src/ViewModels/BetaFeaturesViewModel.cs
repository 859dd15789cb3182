/*
 * Backs a beta features page that currently holds one feature, network traffic optimization. On
 * initialize it reads the current on/off state from a NetworkService it creates itself. It shows
 * the feature only when the configured beta list contains "INetwork.OptimizeTraffic". The toggle
 * handler flips the flag, writes it back to the service and shows or hides the Configure button to
 * match. Configure deep-links to the network plugin settings page, where the same option can be
 * managed in full.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using System;

namespace RalveZa.UI.ViewModels
{
    public class BetaFeaturesViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BetaFeaturesViewModel));

        private bool _showOptimizeNetworkTrafficConfigure;
        private bool _optimizeNetworkTrafficEnabled;
        private bool _showOptimizeNetworkTraffic;

        /// <summary>
        /// Visible state of the Configure button; it tracks OptimizeNetworkTrafficEnabled and is
        /// set explicitly after each change to that flag.
        /// </summary>
        public bool ShowOptimizeNetworkTrafficConfigure
        {
            get => _showOptimizeNetworkTrafficConfigure;
            set => this.SetProperty(ref _showOptimizeNetworkTrafficConfigure, value, nameof(ShowOptimizeNetworkTrafficConfigure));
        }

        public bool OptimizeNetworkTrafficEnabled
        {
            get => _optimizeNetworkTrafficEnabled;
            set
            {
                this.SetProperty(ref _optimizeNetworkTrafficEnabled, value, nameof(OptimizeNetworkTrafficEnabled));
                // Raises a change for the Configure flag so bindings re-read it; the flag's value
                // itself is assigned separately by Initialize and the click handler.
                NotifyOfPropertyChange(() => ShowOptimizeNetworkTrafficConfigure);
            }
        }

        /// <summary>
        /// Starts false and becomes true only in Initialize, when the beta list names the
        /// optimize-traffic feature.
        /// </summary>
        public bool ShowOptimizeNetworkTraffic
        {
            get => _showOptimizeNetworkTraffic;
            set => this.SetProperty(ref _showOptimizeNetworkTraffic, value, nameof(ShowOptimizeNetworkTraffic));
        }

        /// <summary>
        /// Read straight from the service on each get; there is no backing field and no change
        /// notification.
        /// </summary>
        public bool OptimizeNetworkTrafficLocked
        {
            get => _networkService.OptimizeNetworkTrafficLocked;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the service exists before
        /// OnInitialize reads from it.
        /// </summary>
        NetworkService _networkService = new NetworkService();

        public BetaFeaturesViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("BetaFeaturesViewModel created");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Initialize();
        }

        private void Initialize()
        {
            // Loads the stored state first so the Configure button below mirrors the real setting.
            OptimizeNetworkTrafficEnabled = _networkService.OptimizeTrafficEnable;

            ShowOptimizeNetworkTrafficConfigure = OptimizeNetworkTrafficEnabled;

            string[] betaFeatureList = RalveZaConfigurationService.RetrieveBetaFeaturesList();
            // A null list leaves ShowOptimizeNetworkTraffic at its default false; the loop never
            // sets it back to false.
            if (betaFeatureList != null)
            {
                foreach (string betaFeature in betaFeatureList)
                {
                    if (betaFeature == "INetwork.OptimizeTraffic")
                    {
                        ShowOptimizeNetworkTraffic = true;
                    }
                }
            }
        }

        public void Configure_Click(object sender, EventArgs e, string param)
        {
            // Only the "OptimizeNetworkTraffic" parameter is handled; any other value is ignored.
            if (param == "OptimizeNetworkTraffic")
            {
                var navigationService = IoC.Get<RalveZa.UI.Helpers.IActiveItemNavigationService>();
                navigationService?.NavigateByDeepLink("DashboardViewModel/NetworkPluginSettingsViewModel");
            }
        }

        public void OptimizeNetworkTrafficEnabled_Click(object sender, EventArgs e)
        {
            // Toggles the bound value, persists it to the service, then syncs Configure; for
            // example, turning it on stores true and makes Configure visible.
            OptimizeNetworkTrafficEnabled = !OptimizeNetworkTrafficEnabled;
            _networkService.OptimizeTrafficEnable = OptimizeNetworkTrafficEnabled;
            ShowOptimizeNetworkTrafficConfigure = OptimizeNetworkTrafficEnabled;
        }

        /// <summary>
        /// Gives the hovered button keyboard focus; the sender is cast directly to a WPF Button.
        /// </summary>
        public void Configure_MouseEnter(object sender)
        {
            ((System.Windows.Controls.Button)sender).Focus();
        }
    }
}
