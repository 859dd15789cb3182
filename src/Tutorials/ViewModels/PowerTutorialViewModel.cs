/*
 * Configures a fixed three-slide power tutorial by assigning three canvas, primary-text and
 * secondary-text resource keys, setting the "Power" automation prefix and calling Initialize. The
 * plugin service is handed to the base unchanged; nothing here reads it.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Services;

namespace RalveZa.UI.Tutorials.ViewModels
{
    internal class PowerTutorialViewModel : TutorialBaseViewModel
    {
        /// <summary>
        /// One logger shared by all instances of this class.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerTutorialViewModel));

        /// <summary>
        /// Power tutorial viewmodel
        /// </summary>
        /// <param name="windowManager">Passed from the calling View </param>
        /// <param name="eventAggregator">Passed from the calling View </param>
        /// <param name="pluginService">Passed from the calling View </param>
        public PowerTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            // Records each construction in the log.
            _Logger.Info("PowerTutorialVM created");
            CanvasResKeys = new List<string>
            {
                "Tutorial_Power_Svg_1",
                "Tutorial_Power_Svg_2",
                "Tutorial_Power_Svg_3"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_Power_PrimaryText_1",
                "Tutorial_Power_PrimaryText_2",
                "Tutorial_Power_PrimaryText_3"
            };

            // Three entries, one per canvas and primary key, keeping the lists the same length.
            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_Power_SecondaryText_1",
                "Tutorial_Power_SecondaryText_2",
                "Tutorial_Power_SecondaryText_3"
            };
            AutomationIdPrefix = "Power";
            // Comes last so the lists and prefix are final when it runs.
            Initialize();
        }
    }
}
