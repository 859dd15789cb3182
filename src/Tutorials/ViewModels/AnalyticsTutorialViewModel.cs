/*
 * Supplies the four image, headline and description resource keys for a four-slide analytics
 * tutorial and hands them to the shared base, which loads the content and drives paging.
 */
using Caliburn.Micro;
 
namespace RalveZa.UI.Tutorials.ViewModels
{
    
    internal class AnalyticsTutorialViewModel : TutorialBaseViewModel
    {
        public AnalyticsTutorialViewModel(IWindowManager windowManager, IEventAggregator eventAggregator) 
            : base(windowManager, eventAggregator, null)
        {
            // Initialize throws if the three key lists differ in length, so a slide added here
            // needs matching entries in both text lists.
            CanvasResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Analytics_Svg_1",
                "Tutorial_Analytics_Svg_2",
                "Tutorial_Analytics_Svg_3",
                "Tutorial_Analytics_Svg_4"
            };

            PrimaryTextResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Analytics_PrimaryText_1",
                "Tutorial_Analytics_PrimaryText_2",
                "Tutorial_Analytics_PrimaryText_3",
                "Tutorial_Analytics_PrimaryText_4"
            };

            SecondaryTextResKeys = new System.Collections.Generic.List<string>()
            {
                "Tutorial_Analytics_SecondaryText_1",
                "Tutorial_Analytics_SecondaryText_2",
                "Tutorial_Analytics_SecondaryText_3",
                "Tutorial_Analytics_SecondaryText_4"
            };

            AutomationIdPrefix = "Analytics";

            // Starts on the first slide; with four slides, Progress steps 0, 33, 66, 100.
            Initialize(0);
        }
    }
}
