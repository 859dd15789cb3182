/*
 * Defines a three-slide application tutorial by listing matching image, headline and description
 * resource keys, then letting the base class load and show them.
 */
using Caliburn.Micro;
 
namespace RalveZa.UI.Tutorials.ViewModels
{
    internal class ApplicationTutorialViewModel : TutorialBaseViewModel
    {
        public ApplicationTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator)
            : base(windowManager, eventAggregator, null)
        {
            CanvasResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Application_Svg_1",
                "Tutorial_Application_Svg_2",
                "Tutorial_Application_Svg_3"
            };

            // Each list's position is one slide, so the Nth key in every list must belong to the
            // same slide.
            PrimaryTextResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Application_PrimaryText_1",
                "Tutorial_Application_PrimaryText_2",
                "Tutorial_Application_PrimaryText_3"
            };

            SecondaryTextResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Application_SecondaryText_1",
                "Tutorial_Application_SecondaryText_2",
                "Tutorial_Application_SecondaryText_3",
            };

            AutomationIdPrefix = "Application";

            // Opens at slide 0; with three slides, Progress goes 0, 50, 100.
            Initialize(0);
        }
    }
}
