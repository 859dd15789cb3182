/*
 * Builds the onboarding slide set from what the device offers: a welcome slide is always present,
 * and one slide is appended for each available feature service (proximity sensor, network, audio,
 * app performance, analytics). The constructor only passes dependencies to the base; Init must be
 * called to fill the lists, set window buttons, messages and text width, and then call Initialize
 * with the starting slide.
 */
using System.Collections.Generic;
using System.Threading;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;

namespace RalveZa.UI.Tutorials.ViewModels
{
    public class OnboardingViewModel : TutorialBaseViewModel
    {
        /// <summary>
        /// Welcome is slide 0, the only slide Init always adds.
        /// </summary>
        public enum PageIndex
        {
            Welcome = 0
        }

        public OnboardingViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
            : base(windowManager, eventAggregator, null)
        {
        }

        /// <summary>
        /// With every service available there are six slides, so index ranges over 0 to 5; with
        /// none, only the welcome slide at 0 exists. Each feature block adds one key to each of the
        /// three lists, keeping their counts equal.
        /// </summary>
        public void Init(int index = 0)
        {
            CanvasResKeys = new List<string>
            {
                "Onboarding_Svg_1"
            };

            PrimaryTextResKeys = new List<string>();
            SecondaryTextResKeys = new List<string>();

            // Show Precision specific onboarding for Precision models
            if (PlatformHelper.IsPrecisionModel())
            {
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_1_Precision");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_1_Precision");
            }
            else
            {
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_1");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_1");
            }

            var proximityService = new ProximitySensorService();
            if (proximityService.IsAvailable)
            {
                CanvasResKeys.Add("Onboarding_Svg_2");
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_2");

                // Picks the CVF variant of the second secondary text when the proximity service
                // reports a CVF platform.
                bool isCVFPlatform = proximityService.IsAvailable && proximityService.IsCVFPlatform();
                SecondaryTextResKeys.Add(
                    isCVFPlatform
                    ? "Onboarding_SecondaryText_2_CVF"
                    : "Onboarding_SecondaryText_2");
            }

            var networkService = new NetworkService();
            if (networkService.IsAvailable)
            {
                CanvasResKeys.Add("Onboarding_Svg_3");
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_3");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_3");
            }

            var audioService = new AudioService();
            if (audioService.IsAvailable)
            {
                // Reuses the audio tutorial's first illustration for this slide.
                CanvasResKeys.Add("Tutorial_Audio_Svg_1");
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_4");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_4");
            }

            var appPerfService = new AppPerformanceService();
            if (appPerfService.IsAvailable)
            {
                CanvasResKeys.Add("Onboarding_Svg_4");
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_5");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_5");
            }

            var analyticsService = new AnalyticsService();
            if (analyticsService.IsAvailable)
            {
                CanvasResKeys.Add("Tutorial_Analytics_Svg_1");
                PrimaryTextResKeys.Add("Onboarding_PrimaryText_6");
                SecondaryTextResKeys.Add("Onboarding_SecondaryText_6");
            }

            ShowCloseButton = true;
            ShowMinimizeButton = true;
            ShowBackButtonInFirstSlide = false;
            ShowGetStartedInFirstSlide = true;
            GreetingText = RalveZa.UI.Strings.Resources.Onboarding_Greeting;
            // Skip and close are given distinct message strings, letting the two actions be told
            // apart.
            SkipMessage = "CloseOnboarding";
            CloseMessage = "CloseOnboardingAndApp";

            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            // TwoLetterISOLanguageName is "fr" for any French culture, such as fr-FR or fr-CA, so
            // all of them get the wider text; other languages leave PrimaryTextWidth unchanged
            // here.
            if (currentCulture != null &&
                currentCulture.TwoLetterISOLanguageName != null &&
                currentCulture.TwoLetterISOLanguageName.Equals("fr"))
            {
                PrimaryTextWidth = 444; // French text needs a special width of 444 pixels
            }

            Initialize(index);
        }

    }
}
