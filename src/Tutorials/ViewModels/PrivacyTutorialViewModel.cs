/*
 * Sets up the three-slide privacy tutorial: three canvas, primary-text and secondary-text keys, no
 * skip button, a close button, no back button on the first slide, and the "Privacy" automation
 * prefix. After Initialize it records the privacy settings suggestion as viewed.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using RalveZa.UI.Helpers;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.Tutorials.ViewModels
{
    public class PrivacyTutorialViewModel : TutorialBaseViewModel
    {
        public PrivacyTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
            : base(windowManager, eventAggregator, null)
        {
            CanvasResKeys = new List<string>
            {
                "Tutorial_Privacy_Svg_1",
                "Tutorial_Privacy_Svg_2",
                "Tutorial_Privacy_Svg_3"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_Privacy_PrimaryText_1",
                "Tutorial_Privacy_PrimaryText_2",
                "Tutorial_Privacy_PrimaryText_3"
            };

            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_Privacy_SecondaryText_1",
                "Tutorial_Privacy_SecondaryText_2",
                "Tutorial_Privacy_SecondaryText_3"
            };

            ShowSkipButton = false;
            ShowCloseButton = true;
            ShowBackButtonInFirstSlide = false;
            // Both messages are "CloseApp", so skipping and closing are given the same message.
            SkipMessage = "CloseApp";
            CloseMessage = "CloseApp";
            AutomationIdPrefix = "Privacy";

            Initialize();

            // Runs on each construction, so opening the tutorial alone counts as viewing.
            SuggestionHelper.SetStatus(SuggestionId.Privacy_PrivacySettings, DisplayableElementStatus.Viewed);
        }
    }
}
