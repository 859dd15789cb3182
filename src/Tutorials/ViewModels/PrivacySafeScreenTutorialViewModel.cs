/*
 * Sets up a single-slide privacy safe screen tutorial with no skip button and a close button, then
 * marks the matching suggestion as viewed.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.Tutorials.ViewModels
{
    public class PrivacySafeScreenTutorialViewModel : TutorialBaseViewModel
    {
        public PrivacySafeScreenTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
            : base(windowManager, eventAggregator, null)
        {
            CanvasResKeys = new List<string>
            {
                "Tutorial_PrivacySafeScreen_Svg_1"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_PrivacySafeScreen_PrimaryText_1",
            };

            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_PrivacySafeScreen_SecondaryText_1"
            };

            // Skip and close are both given "CloseApp", so either route yields the same message.
            ShowSkipButton = false;
            ShowCloseButton = true;
            ShowBackButtonInFirstSlide = false;
            SkipMessage = "CloseApp";
            CloseMessage = "CloseApp";
            AutomationIdPrefix = "PrivacySafeScreen";

            Initialize();

            // Opening this tutorial is enough to record the Privacy_SafeScreen suggestion as
            // viewed; it runs after Initialize on every construction.
            SuggestionHelper.SetStatus(SuggestionId.Privacy_SafeScreen, DisplayableElementStatus.Viewed);
        }
    }
}
