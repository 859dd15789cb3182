/*
 * A switch-like user control that turns a button click, or Space/Enter while it has focus, into
 * its own bubbling Click routed event. It exposes a Toggle flag and styles for its rectangle and
 * ellipse as dependency properties. It reports itself to UI automation through
 * EnhancedToggleAutomationPeer. Hovering with the mouse gives it focus, so the key handler can
 * then receive Space and Enter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;

namespace RalveZa.UI.UserControls
{
    /// <summary>
    /// Interaction logic for EnhancedToggle.xaml
    /// </summary>
    public partial class EnhancedToggle : UserControl
    {
        public bool Toggle
        {
            get { return (bool)GetValue(ToggleProperty); }
            set { SetValue(ToggleProperty, value); }
        }

        /// <summary>
        /// Handlers attach to ClickEvent on this element, so they also see Click raised by
        /// Button_Click and by the Space/Enter handler.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }


        public Style RectangleStyle
        {
            get { return (Style)GetValue(RectangleStyleProperty); }
            set { SetValue(RectangleStyleProperty, value); }
        }

        public Style EllipseStyle
        {
            get { return (Style)GetValue(EllipseStyleProperty); }
            set { SetValue(EllipseStyleProperty, value); }
        }

        /// <summary>
        /// Unless set, this reads "ToggleButton", the default in the property metadata.
        /// </summary>
        public String AutomationPropertiesName
        {
            get { return (string)GetValue(AutomationPropertiesNameProperty); }
            set { SetValue(AutomationPropertiesNameProperty, value); }
        }

        public EnhancedToggle()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Lets automation clients see the control with the localized control type "Button" rather
        /// than a generic user control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new EnhancedToggleAutomationPeer(this);
        }

        public static readonly DependencyProperty ToggleProperty =
            DependencyProperty.Register("Toggle", typeof(bool), typeof(EnhancedToggle), new PropertyMetadata(false));

        public static readonly DependencyProperty AutomationPropertiesNameProperty =
            DependencyProperty.Register("AutomationPropertiesName", typeof(String), typeof(EnhancedToggle), new PropertyMetadata("ToggleButton"));

        /// <summary>
        /// Bubble routing lets parent elements handle Click from any toggle inside them.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(EnhancedToggle));

        /// <summary>
        /// AffectsRender makes WPF redraw the control when a new style is assigned.
        /// </summary>
        public static readonly DependencyProperty RectangleStyleProperty =
            DependencyProperty.Register("RectangleStyle", typeof(Style), typeof(EnhancedToggle),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EllipseStyleProperty =
            DependencyProperty.Register("EllipseStyle", typeof(Style), typeof(EnhancedToggle),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Focus is cleared before Click is raised.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clear the focus for now since the user can use space or enter to toggle the button
            Keyboard.ClearFocus();

            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Focus the toggle button and have space and enter toggle it
            if (Key.Space == e.Key || Key.Return == e.Key)
            {
                // Marking the key handled stops Space/Enter from travelling further up the route
                // after Click is raised.
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(ClickEvent));
            }
        }

        /// <summary>
        /// Taking focus on hover is what lets UserControl_KeyDown receive Space and Enter without a
        /// prior click or tab.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Focus();
        }
    }
}
