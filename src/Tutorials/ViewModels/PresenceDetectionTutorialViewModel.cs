/*
 * Builds the five-slide presence-detection tutorial and, once initialized, records the sensors hot
 * warning suggestion as viewed. Four of the five secondary texts are fixed; the second is chosen
 * from whether the proximity sensor plugin reports a CVF platform.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.Tutorials.ViewModels
{
    internal class PresenceDetectionTutorialViewModel : TutorialBaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PresenceDetectionTutorialViewModel));

        public PresenceDetectionTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            // Logs each construction.
            _Logger.Info("PresenceDetectionTutorialVM created");
            CanvasResKeys = new List<string>
            {
                "Tutorial_Presence_Detection_Svg_1",
                "Tutorial_Presence_Detection_Svg_2",
                "Tutorial_Presence_Detection_Svg_3",
                "Tutorial_Presence_Detection_Svg_4",
                "Tutorial_Presence_Detection_Svg_5"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_PresenceDetection_PrimaryText_1",
                "Tutorial_PresenceDetection_PrimaryText_2",
                "Tutorial_PresenceDetection_PrimaryText_3",
                "Tutorial_PresenceDetection_PrimaryText_4",
                "Tutorial_PresenceDetection_PrimaryText_5"
            };

            // If the plugin is absent, the null-conditional yields null and ?? turns it into
            // false, so the non-CVF text is shown.
            var isCVFPlatform = _pluginService.GetPlugin<ProximitySensorPlugin>()?.IsCVFPlatform ?? false;
            // Five entries, matching the five canvas and primary-text keys; the second slot holds
            // the platform-specific text.
            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_PresenceDetection_SecondaryText_1",
                (isCVFPlatform ? "Tutorial_PresenceDetection_CVF_SecondaryText_2" : "Tutorial_PresenceDetection_Non_CVF_SecondaryText_2"),
                "Tutorial_PresenceDetection_SecondaryText_3",
                "Tutorial_PresenceDetection_SecondaryText_4",
                "Tutorial_PresenceDetection_SecondaryText_5",
            };
            AutomationIdPrefix = "PresenceDetection";
            Initialize();

            // Runs on every construction, after Initialize, so opening this tutorial counts as
            // viewing the suggestion.
            SuggestionHelper.SetStatus(SuggestionId.HotWarning_Sensors, DisplayableElementStatus.Viewed);
        }
    }
}
