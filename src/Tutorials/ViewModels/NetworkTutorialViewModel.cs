/*
 * Sets up a fixed three-slide network tutorial: three canvas, primary-text and secondary-text
 * resource keys each, the "Network" automation prefix, then Initialize. No plugin service is
 * needed, so null is passed to the base.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.Tutorials.ViewModels
{
    internal class NetworkTutorialViewModel : TutorialBaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(NetworkTutorialViewModel));

        public NetworkTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
            : base(windowManager, eventAggregator, null)
        {
            // Logs each construction of this view model.
            _Logger.Info("NetworkTutorialVM created");
            CanvasResKeys = new List<string>
            {
                "Tutorial_Network_Svg_1",
                "Tutorial_Network_Svg_2",
                "Tutorial_Network_Svg_3"
            };

            PrimaryTextResKeys = new List<string>
            {
                "Tutorial_Network_PrimaryText_1",
                "Tutorial_Network_PrimaryText_2",
                "Tutorial_Network_PrimaryText_3"
            };

            SecondaryTextResKeys = new List<string>
            {
                "Tutorial_Network_SecondaryText_1",
                "Tutorial_Network_SecondaryText_2",
                "Tutorial_Network_SecondaryText_3"
            };
            AutomationIdPrefix = "Network";
            // Runs after the lists and prefix are assigned, so it sees their final values.
            Initialize();
        }
    }
}
