using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.ViewModels;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;

namespace RalveZa.UI.Tutorials
{
    /// <summary>
    /// XXXTutorialViewModel inherits this class.
    /// It controls images and texts of each page.
    /// </summary>
    public class TutorialBaseViewModel : BaseViewModel
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(TutorialBaseViewModel));
        /// <summary>
        /// Set by Initialize to the number of canvas keys.
        /// </summary>
        private int TotalSlides { get; set; }
        /// <summary>
        /// Zero-based index of the current slide. Initialize checks its range, and Next and Back
        /// keep it inside it.
        /// </summary>
        private int _index;
        /// <summary>
        /// Stays null if the dock panel or the named scroll viewer is not found; UpdateData checks
        /// for that.
        /// </summary>
        private ScrollViewer _SecondarySv;

        /// <summary>
        /// A list of primary text RESOURCE KEYS in the tutorial.
        /// It is used to get localized string.
        /// </summary>
        protected List<string> PrimaryTextResKeys { get; set; }
        /// <summary>
        /// Parallel to PrimaryTextResKeys: entry i is the localized text of slide i.
        /// </summary>
        protected List<string> PrimaryTexts { get; set; }

        /// <summary>
        /// Current primary text.
        /// This is localized.
        /// </summary>
        public string PrimaryText { get; set; }

        /// <summary>
        /// An optional greeting text for the tutorial, usually in the first page.
        /// If the value is set, the first slide will begin with the texts.
        /// </summary>
        public string GreetingText { get; set; }

        /// <summary>
        /// A list of secondary text RESOURCE KEYS in the tutorial.
        /// It is used to get localized string.
        /// </summary>
        protected List<string> SecondaryTextResKeys { get; set; }
        protected List<string> SecondaryTexts { get; set; }

        /// <summary>
        /// Current secondary text.
        /// This is localized.
        /// </summary>
        public string SecondaryText { get; set; }

        /// <summary>
        /// Whether greetings text is visible or not.
        /// </summary>
        public Visibility GreetingTextVisibility { get; set; }

        /// <summary>
        /// Whether skip button is visible or not.
        /// </summary>
        public Visibility SkipVisibility { get; set; }

        /// <summary>
        /// Whether minimize button is visible or not.
        /// </summary>
        public bool ShowMinimizeButton { get; set; }

        /// <summary>
        /// Whether close button is visible or not.
        /// </summary>
        public bool ShowCloseButton { get; set; }

        /// <summary>
        /// Message to send when Skip is clicked
        /// </summary>
        protected string SkipMessage { get; set; }

        /// <summary>
        /// Message to send when close button is clicked.
        /// </summary>
        protected string CloseMessage { get; set; }

        /// <summary>
        /// default true - back button will be visible 
        /// if it's set to false - back button will be hidden,
        /// and will be visible when tutorial moves to second page
        /// </summary>
        protected bool ShowBackButtonInFirstSlide { get; set; } = true;

        public Visibility BackButtonVisibility { get; set; }

        /// <summary>
        /// Current image in canvas.
        /// This is set with the SVG resource defined in SVGImages.xaml.
        /// </summary>
        public Canvas SvgCanvas { get; set; }

        /// <summary>
        /// A list of resource keys of Svg canvases defined in SVGImages.xaml.
        /// </summary>
        protected List<string> CanvasResKeys { get; set; }
        /// <summary>
        /// Parallel to CanvasResKeys. An entry is null when its key is missing or is not a Canvas.
        /// </summary>
        private List<Canvas> SvgCanvases { get; set; }

        /// <summary>
        /// The progress of the tutorial. Its range is [0, 100].
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        ///  default false - next button will be shown with text "Next" in first page
        ///  if it's set to true - "Get Started" will be shown in first page
        /// </summary>
        public bool ShowGetStartedInFirstSlide { get; set; }

        /// <summary>
        /// Whether or not to show skip button in the tutorial
        /// </summary>
        protected bool ShowSkipButton { get; set; } = true;

        /// <summary>
        /// The max height of secondary text box in pixel
        /// </summary>
        public int SecondaryTextScrollViewHeight { get; set; }

        /// <summary>
        /// The max line of the description text, and the height of 
        /// description box will adjust to fit the text height
        /// </summary>
        protected int SecondaryTextScrollViewMaxDisplayLines { get; set; } = 3;

        /// <summary>
        /// The default font size of the description text,used to 
        /// calculate secondary text scroll view height
        /// </summary>
        protected int DefaultFontSizeDpi { get; set; } = 16;

        /// <summary>
        /// secondary text font family, 
        /// used to calculate secondary text scroll view height
        /// </summary>
        protected string SecondaryTextFontFamily { get; set; } = "RobotoRegular";

        /// <summary>
        /// the maxWidth of Primay Control 
        /// </summary>
        public double PrimaryTextWidth { get; set; } = 400;

        /// <summary>
        /// Title text of the progress button
        /// </summary>
        public string ProgressButtonText { get; set; }

        /// <summary>
        /// Title button horizontal progress bar length
        /// </summary>
        public Rect ProgressButtonRect { get; set; }

        /// <summary>
        /// Resource key of the Style that CalcScrollViewHeight reads line height and font size
        /// from.
        /// </summary>
        protected string SecondaryTextStyle { get; set; } = "Tutorial_Secondary_Text";

        public string AutomationIdPrefix { get; set; }

        public TutorialBaseViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("TutorialBaseVM created");
        }

        /// <summary>
        /// Progress always lies between these bounds when UpdateData sets it.
        /// </summary>
        private const int MinProgress = 0;
        private const int MaxProgress = 100;

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // The view must be a DependencyObject or the cast throws.
            DockPanel dockPanel = FindDockPanel((DependencyObject)view);
            if (dockPanel != null)
            {
                // The cast throws if the element named SecondarySv is not a ScrollViewer.
                _SecondarySv = (ScrollViewer)dockPanel.FindName("SecondarySv");
            }
        }

        /// <summary>
        /// Searches the visual tree for the tutorial dock panel
        /// </summary>
        private DockPanel FindDockPanel(DependencyObject obj)
        {
            // Depth-first search that returns the first TutorialDockPanel found in child order.
            int childCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                DockPanel panel = child as DockPanel;
                if (panel != null && panel.Name.Equals("TutorialDockPanel"))
                {
                    return panel;
                }

                DockPanel found = FindDockPanel(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// A function for the XXXTutorialViewModel to invoke to initalize the view
        /// </summary>
        /// <param name="index"></param>
        protected void Initialize(int index = 0)
        {
            _Logger.Info("Initialized");

            _index = index;

            // Validate number of each resource list;
            if (CanvasResKeys.Count != PrimaryTextResKeys.Count || CanvasResKeys.Count != SecondaryTextResKeys.Count)
            {
                throw new InvalidOperationException("The count of each resource keys are inconsistent.");
            }

            // With empty lists every index fails here, so a tutorial needs at least one slide.
            if (_index < 0 || _index >= CanvasResKeys.Count)
            {
                throw new IndexOutOfRangeException();
            }

            TotalSlides = CanvasResKeys.Count;

            // Get retrieved images from SVGImages.xaml
            Application.Current.Dispatcher.Invoke(() =>
            {
                ResourceDictionary svgImages = new ResourceDictionary();
                // A new dictionary is loaded on each call.
                svgImages.Source = new Uri(@"/Tutorials/SVGImages.xaml", UriKind.Relative);
                var resCanvases = new List<Canvas>();

                foreach (string key in CanvasResKeys)
                {
                    var c = svgImages[key] as Canvas;
                    resCanvases.Add(c);
                }

                SvgCanvases = resCanvases;
            });

            // Get localized strings
            var primaryTexts = new List<string>();
            foreach (string key in PrimaryTextResKeys)
            {
                // GetString returns null for a missing key. A null Culture means the current UI
                // culture.
                primaryTexts.Add(Resources.ResourceManager.GetString(key, Resources.Culture));
            }

            PrimaryTexts = primaryTexts;

            var secondaryTexts = new List<string>();
            foreach (string key in SecondaryTextResKeys)
            {
                secondaryTexts.Add(Resources.ResourceManager.GetString(key, Resources.Culture));
            }

            SecondaryTexts = secondaryTexts;

            SkipVisibility = ShowSkipButton ? Visibility.Visible : Visibility.Hidden;

            // The height does not depend on the slide, so it is computed once per Initialize.
            CalcScrollViewHeight();

            NotifyOfPropertyChange(() => PrimaryTextWidth);

            // Must come last because it indexes the lists filled above.
            UpdateData();
        }

        /// <summary>
        /// A function to estimate description scrollview height
        /// </summary>
        private void CalcScrollViewHeight()
        {
            // FindResource throws if the key is missing.
            Style secondaryTextStyle = (Style) Application.Current.FindResource(SecondaryTextStyle);
            // Only setters declared directly in the style are seen, and every setter must be a
            // Setter for Cast to succeed. With no LineHeight setter this is 0.
            double lineHeight = (double?) (secondaryTextStyle?.Setters.Cast<Setter>()
                                              .Where(s => s.Property.Name == "LineHeight")
                                              .FirstOrDefault()
                                              ?.Value) ?? 0;
            // FindResource throws if the key is missing.
            FontFamily secondaryTextFontFamily = 
                (FontFamily) Application.Current.FindResource(SecondaryTextFontFamily);

            double secondaryTextFontSize = (double?) (secondaryTextStyle?.Setters.Cast<Setter>()
                                                   .Where(s => s.Property.Name == "FontSize")
                                                   .FirstOrDefault()
                                                   ?.Value) ?? DefaultFontSizeDpi;

            // Example: LineHeight 0, font size 16, LineSpacing 1.2 gives ceil(19.2) = 20, and 3
            // lines give 60 px. A LineHeight of 24 would give 72. A fractional maximum is
            // truncated by the int cast.
            SecondaryTextScrollViewHeight = SecondaryTextScrollViewMaxDisplayLines *
                                            (int) Math.Max(lineHeight, 
                                                           Math.Ceiling(secondaryTextFontSize 
                                                                        * secondaryTextFontFamily.LineSpacing));
            this.NotifyOfPropertyChange(() => SecondaryTextScrollViewHeight);
        }

        public void OnNextClick(object sender, EventArgs e)
        {
            _Logger.Info("Next clicked");
            Next();
        }

        public void OnBackClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _Logger.Info("Back clicked");
            Back();
        }

        public void OnSkip_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _Logger.Info("Skip clicked");
            CloseTutorial();
        }

        public void OnMinimize_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _Logger.Info("Minimize clicked");
            _eventAggregator.PublishOnUIThread("MinimizeApp");
        }

        public void OnClose_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _Logger.Info("Close clicked");
            // Unlike Minimize, the close message is queued and handled after the click returns.
            _eventAggregator.BeginPublishOnUIThread(CloseMessage ?? "CloseTutorialView");
        }

        public void CloseTutorial()
        {
            // Skip, Back on the first slide and Next on the last slide all end here.
            _eventAggregator.PublishOnUIThread(SkipMessage ?? "CloseTutorialView");
        }

        private void Next()
        {
            // Next on the last slide closes the tutorial instead of wrapping around.
            if (_index < TotalSlides - 1)
            {
                _index += 1;
                UpdateData();
            }
            else if (_index == (TotalSlides - 1))
            {
                CloseTutorial();
            }
        }

        private void Back()
        {
            // Back on the first slide closes the tutorial, even though the back button may be
            // hidden there.
            if (_index > 0)
            {
                _index -= 1;
                UpdateData();
            }
            else
            {
                CloseTutorial();
            }
        }

        private void UpdateData()
        {
            this.SvgCanvas = SvgCanvases[_index];
            this.PrimaryText = PrimaryTexts[_index];
            this.SecondaryText = SecondaryTexts[_index];
            // Skip is always hidden on the last slide, whatever ShowSkipButton says.
            this.SkipVisibility = _index == (TotalSlides - 1) ?
                Visibility.Hidden :
                this.ShowSkipButton ? Visibility.Visible : Visibility.Hidden;

            // greeting text will be shown if it exists
            this.GreetingTextVisibility =
                this.GreetingText != null && _index == 0 ?
                Visibility.Visible : Visibility.Collapsed;

            // With ShowBackButtonInFirstSlide false, the button is hidden only on slide 0.
            this.BackButtonVisibility = ShowBackButtonInFirstSlide ? Visibility.Visible : (
                _index == 0 ? Visibility.Hidden : Visibility.Visible
            );

            // The last slide is tested first so that a single-slide tutorial shows 100 and
            // Finished. This also keeps the division below from ever dividing by zero.
            if (_index == (TotalSlides - 1))
            {
                Progress = MaxProgress;
            }
            else if (_index == 0)
            {
                Progress = MinProgress;
            }
            else
            {
                // Multiplies before dividing so integer division keeps precision. With 5 slides,
                // index 1 gives 100*1/4 = 25; with 4 slides, index 1 gives 33.
                Progress = MaxProgress * _index / (TotalSlides - 1);
            }

            UpdateProgressButtonTitle(Progress);
            UpdateProgressButtonRect(Progress);

            if (_SecondarySv != null)
            {
                // Resets the secondary text to its first line for the new slide.
                _SecondarySv.ScrollToHome();
            }

            // These are plain properties without change notification, so each must be raised here
            // for the view to update.
            NotifyOfPropertyChange(() => this.SvgCanvas);
            NotifyOfPropertyChange(() => this.PrimaryText);
            NotifyOfPropertyChange(() => this.SecondaryText);
            NotifyOfPropertyChange(() => this.SkipVisibility);
            NotifyOfPropertyChange(() => this.GreetingText);
            NotifyOfPropertyChange(() => this.GreetingTextVisibility);
            NotifyOfPropertyChange(() => this.BackButtonVisibility);
            NotifyOfPropertyChange(() => this.Progress);
            NotifyOfPropertyChange(() => this.ShowCloseButton);
            NotifyOfPropertyChange(() => this.ShowMinimizeButton);
        }

        /// <summary>
        /// A function to update title of the progress button by progress percent
        /// </summary>
        /// <param name="progress">
        /// The progress percent.Usually, it's equals to 
        /// current page index divide by total page num
        /// </param>
        private void UpdateProgressButtonTitle(int progress)
        {
            // Progress 0 shows Get Started or Next, values between show Next, and 100 shows
            // Finished. Any other value leaves the text unchanged.
            if (progress == MinProgress)
            {
                ProgressButtonText = ShowGetStartedInFirstSlide ? 
                    Resources.ProgressButton_Title_Started : 
                    Resources.ProgressButton_Title_Next;
            }
            else if (progress > MinProgress && progress < MaxProgress)
            {
                ProgressButtonText = Resources.ProgressButton_Title_Next;
            }
            else if (progress == MaxProgress)
            {
                ProgressButtonText = Resources.ProgressButton_Title_Finished;
            }
            NotifyOfPropertyChange(() => ProgressButtonText);
        }

        /// <summary>
        /// A function to update progress button background width by index
        /// </summary>
        public void UpdateProgressButtonRect(int progress)
        {
            // From UpdateData the value is always within [0, 100]. Values outside only clamp
            // Progress and return without changing the rect.
            if (progress < MinProgress)
            {
                Progress = MinProgress;
                return;
            }
            if (progress > MaxProgress)
            {
                Progress = MaxProgress;
                return;
            }
            // The width is the progress in units of 100, so progress 25 gives a rect 25 wide and
            // 100 high.
            ProgressButtonRect = new Rect(0,0,progress,100);
            NotifyOfPropertyChange(() => ProgressButtonRect);
        }

        /// <summary>
        /// Sets up the tutorial page for a launch from a suggestion
        /// </summary>
        public void SetPropertiesForSuggestionLaunch()
        {
            // These flags are read by Initialize and UpdateData, so they take effect at the next
            // call of either. BackButtonVisibility is recomputed there as well.
            ShowCloseButton = false;
            ShowSkipButton = false;
            ShowBackButtonInFirstSlide = true;
            CloseMessage = "CloseTutorialView";
            SkipMessage = "CloseTutorialView";
            BackButtonVisibility = Visibility.Visible;
        }
    }
}
