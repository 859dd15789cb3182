/*
 * Builds the four-slide audio tutorial: it fills the base view model's canvas, primary-text and
 * secondary-text resource key lists, then calls Initialize. The last secondary text depends on the
 * audio plugin, so that list starts with three entries and is completed afterwards.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using RalveZa.UI.Models;
using RalveZa.UI.Services;

namespace RalveZa.UI.Tutorials.ViewModels
{
    internal class AudioTutorialViewModel : TutorialBaseViewModel
    {
        /// <summary>
        /// Audio tutorial viewmodel
        /// </summary>
        /// <param name="windowManager">Passed from the calling View </param>
        /// <param name="eventAggregator">Passed from the calling View </param>
        /// <param name="pluginService">Passed from the calling View </param>
        public AudioTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            CanvasResKeys = new List<string>
            {
                "Tutorial_Audio_Svg_1",
                "Tutorial_Audio_Svg_2",
                "Tutorial_Audio_Svg_3",
                "Tutorial_Audio_Svg_4"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_Audio_PrimaryText_1",
                "Tutorial_Audio_PrimaryText_2",
                "Tutorial_Audio_PrimaryText_3",
                "Tutorial_Audio_PrimaryText_4",
            };

            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_Audio_SecondaryText_1",
                "Tutorial_Audio_SecondaryText_2",
                "Tutorial_Audio_SecondaryText_3"
            };

            // When no AudioPlugin is returned, isNxosEnabled is false and the plain fourth text is
            // used instead of the speaker variant.
            var audio = _pluginService.GetPlugin<AudioPlugin>();
            var isNxosEnabled = audio != null && audio.IsNxosEnabled;

            // Brings the secondary list from three to four entries, matching the four canvas and
            // primary keys.
            SecondaryTextResKeys.Add(isNxosEnabled ? "Tutorial_Audio_SecondaryText_4_With_Speaker" : "Tutorial_Audio_SecondaryText_4");
            AutomationIdPrefix = "Audio";
            // Runs only after every key list and the automation prefix are set.
            Initialize();
        }
    }
}
