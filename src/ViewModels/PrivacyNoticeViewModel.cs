/*
 * Drives the privacy consent screen and the telemetry opt-in choice. The constructor marks the
 * first launch in local settings and creates a TelemetryService, rethrowing if that fails, since
 * the opt setters write to it. Choosing opt in or opt out switches telemetry at once and enables
 * Continue, which sends the config policy, stores consent and publishes ClosePrivacyNotice.
 * OnViewReady fills the view's paragraphs from tokenized resource strings, turning link tokens
 * into hyperlinks opened outside the app, and adds an onboarding link that publishes
 * DisplayOnboarding.
 */
using System;
using System.Diagnostics;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using RalveZa.UI.Views;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using Windows.Storage;

namespace RalveZa.UI.ViewModels {
    public class PrivacyNoticeViewModel : BaseViewModel {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PrivacyNoticeViewModel));

        private TelemetryService _telemetryService = null;
        private bool _optOutSelected = false;
        private bool _optInSelected = false;

        public PrivacyNoticeViewModel(IWindowManager windowManager, IEventAggregator eventAggregator) :
            base(windowManager, eventAggregator, null) {
            _Logger.Info("Created");
            _eventAggregator.Subscribe(this);
            // Mark PrivacyConsentFirstLaunched as false
            try {
                // A missing or empty setting means first launch; writing "false" keeps
                // IsFirstLaunch false for every later construction.
                if (String.IsNullOrEmpty(App.LocalSettings.Values["PrivacyConsentFirstLaunched"] as string)) {
                    IsFirstLaunch = true;
                    App.LocalSettings.Values["PrivacyConsentFirstLaunched"] = "false";
                }
            } catch {
                // Any failure reading or writing the setting is only logged, and construction
                // continues with IsFirstLaunch false.
                _Logger.Error("Can not access PrivacyConsentFirstLaunched local setting");
            }

            try {
                _telemetryService = new TelemetryService();
                _Logger.Info("Get Telemetry service success");
            } catch (Exception ex) {
                _Logger.Error("Get Telemetry service failed");
                _Logger.Debug($"{ex}");
                // Rethrown so the view model is never built without a service, because both opt
                // setters dereference _telemetryService.
                throw;
            }
        }

        public bool OptOutSelected {
            get { return _optOutSelected; }
            set {
                SetProperty(ref _optOutSelected, value);
                NotifyOfPropertyChange(() => CanContinue);
                // Only a true value changes telemetry; clearing a selection leaves the last
                // applied choice in place.
                if (value) {
                    _telemetryService.IsEnabled = false;
                }
            }
        }

        public bool IsFirstLaunch {
            get;
        }

        public bool OptInSelected {
            get { return _optInSelected; }
            set {
                SetProperty(ref _optInSelected, value);
                NotifyOfPropertyChange(() => CanContinue);
                if (value) {
                    _telemetryService.IsEnabled = true;
                }
            }
        }

        public bool CanContinue {
            // Under Caliburn.Micro's Can-prefix convention this guards the Continue action, which
            // stays disabled until either option is chosen.
            get { return _optOutSelected || _optInSelected; }
        }

        public void Continue() {
            _Logger.Info($"Continue clicked Telemetry Optin : {_optInSelected}");
            // Sent whichever option was picked, before consent is stored.
            TelemetryService.TrySendConfigPolicy();
            try {
                App.LocalSettings.Values["PrivacyConsentGiven"] = "true";
            } catch (Exception) {
                // A failed write is only logged; the notice still closes below.
                _Logger.Error("Unable to set PrivacyConsentGive to true for");
            }
            _eventAggregator.PublishOnUIThread("ClosePrivacyNotice");
        }

        protected override void OnViewReady(object view) {
            base.OnViewReady(view);
            if (view != null) {
                // The cast requires the attached view to be a PrivacyNoticeView.
                PrivacyNoticeView p = (PrivacyNoticeView)view;
                InitializeParagraph(p, Resources.Onboarding_Privacy_Paragraph1, p.Paragraph1);
                InitializeParagraph(p, Resources.Onboarding_Privacy_Paragraph2_WO_Link, p.Paragraph2);

                Run onboardingLink = new Run(Resources.Onboarding_Privacy_Link);
                var hyperLink = new Hyperlink(onboardingLink) {
                    Style = (Style)p.FindResource("PrivacyNotice_Onboarding_Link")
                };
                hyperLink.Click += OnboardingLink_Click;
                hyperLink.MouseEnter += OnboardingLink_MouseEnter;

                p.OnboardingLink.Inlines.Add(hyperLink);
            }
        }

        /// <summary>
        /// Splits the resource text into tokens and appends plain runs for ordinary words and
        /// styled hyperlinks for tokens starting with "{%".
        /// </summary>
        private void InitializeParagraph(PrivacyNoticeView view, string paragraphContent, System.Windows.Controls.TextBlock paragraph) {
            var tokens = TokenHelper.SplitToken(paragraphContent);

            foreach (var word in tokens) {
                if (word.StartsWith("{%")) {
                    // The link's visible text comes from TokenHelper.GetString, not from the raw
                    // token.
                    string tokenKey = TokenHelper.GetString(word);
                    var run = new Run(tokenKey);
                    var hyperLink = new Hyperlink(run) {
                        Style = (Style)view.FindResource("PrivacyNotice_Hyperlink")
                    };

                    // Drops the leading "{%" and the last two characters to get the key; a
                    // 40-character token gives Substring(2, 36).
                    switch (word.Substring(2, word.Length - 4)) {
                    case "Onboarding_Privacy_Paragraph_Link1":
                        hyperLink.NavigateUri = new Uri("https://legal.example/documents/privacy-statement-list.pdf");
                        break;
                    case "Onboarding_Privacy_Paragraph_Link2":
                        hyperLink.NavigateUri = new Uri("https://legal.example/policies/country-specific-privacy-policy");
                        break;
                    default:
                        // Any other key throws, so paragraph building stops partway and the error
                        // leaves OnViewReady.
                        throw new ArgumentOutOfRangeException("Given token " + word + " is not supported");
                    }
                    hyperLink.RequestNavigate += Hyperlink_RequestNavigate;
                    paragraph.Inlines.Add(hyperLink);
                } else {
                    paragraph.Inlines.Add(new Run(word));
                }
            }
        }

        /// <summary>
        /// Opens the link's absolute URI through the shell's default handler, and marks the event
        /// handled so WPF does no navigation of its own.
        /// </summary>
        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void OnboardingLink_Click(object sender, EventArgs eventArgs) {
            _eventAggregator.PublishOnUIThread("DisplayOnboarding");
        }

        private void OnboardingLink_MouseEnter(object sender, EventArgs eventArgs) {
            ((Hyperlink)sender).Focus();
        }
    }
}
