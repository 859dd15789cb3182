/*
 * Banner control with a close button whose visibility is configurable and whose click raises a
 * bubbling CloseClick routed event.
 */
namespace RalveZa.UI.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StickyBanner.xaml
    /// </summary>
    public partial class StickyBanner : UserControl
    {
        public Visibility ShowCloseButton
        {
            get { return (Visibility)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is Visibility's default value, Visible.
        /// </summary>
        public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register(
            "ShowCloseButton",
            typeof(Visibility),
            typeof(StickyBanner),
            null);

        /// <summary>
        /// Registered under the name CloseClick and exposed through the CloseClick event accessors.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            name: "CloseClick",
            routingStrategy: RoutingStrategy.Bubble,
            handlerType: typeof(RoutedEventHandler),
            ownerType: typeof(StickyBanner));

        public event RoutedEventHandler CloseClick
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public StickyBanner()
        {
            this.InitializeComponent();

            //Loaded event has too make sure the button exists in the template
            this.Loaded += (object sender, RoutedEventArgs e) =>
            {
                //Find the Button in the template and set its visibility
                Button btn = this.GetTemplateChild("CloseButton") as Button;
                // The visibility is copied when Loaded fires; later changes to ShowCloseButton are
                // not pushed to the button by this code.
                if (btn != null)
                {
                    btn.Visibility = this.ShowCloseButton;
                }
            };

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

             // Raised from this control and bubbles upward, so parent elements can handle
             // CloseClick.
             this.RaiseEvent(new RoutedEventArgs(ClickEvent));

        }
    }
}
