/*
 * Two attached behaviours for WPF scrolling. ScrollVerticalOffset on a ScrollViewer waits for its
 * first Loaded event, then hooks GotFocus on the FrameworkElement children of nested Panels in its
 * content. A focused element whose bottom edge falls below the viewport, less the property's
 * value, is then scrolled into view. ScrollRedirectTo on any UIElement takes over its mouse wheel
 * and re-raises it on the target element.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalveZa.UI.Helpers
{
    public static class ScrollHelper
    {
        /// <summary>
        /// Height reserved at the bottom of the viewport. It is read each time focus changes, so
        /// later changes take effect without rewiring.
        /// </summary>
        public static readonly DependencyProperty ScrollVerticalOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollVerticalOffset", typeof(double), typeof(ScrollHelper),
                new PropertyMetadata(OnScrollVerticalOffsetChanged));

        /// <summary>
        /// Target for redirected wheel input. Only a UIElement value turns redirection on.
        /// </summary>
        public static readonly DependencyProperty ScrollRedirectToProperty =
            DependencyProperty.RegisterAttached("ScrollRedirectTo", typeof(object), typeof(ScrollHelper),
                new PropertyMetadata(OnScrollRedirectToChanged));

        public static double GetScrollVerticalOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(ScrollVerticalOffsetProperty);
        }

        public static void SetScrollVerticalOffset(DependencyObject obj, double value)
        {
            obj.SetValue(ScrollVerticalOffsetProperty, value);
        }

        public static object GetScrollRedirectTo(DependencyObject obj)
        {
            return obj.GetValue(ScrollRedirectToProperty);
        }

        public static void SetScrollRedirectTo(DependencyObject obj, object value)
        {
            obj.SetValue(ScrollRedirectToProperty, value);
        }

        private static void OnScrollVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollViewer sv)
            {
                // Removing before adding keeps a single subscription even when the value is set
                // several times before the viewer loads.
                sv.Loaded -= OnScrollViewerLoaded;
                sv.Loaded += OnScrollViewerLoaded;
            }
        }

        private static void OnScrollViewerLoaded(object s, RoutedEventArgs _)
        {
            var sv = (ScrollViewer)s;
            // Unsubscribing here means handlers are installed only on the first load, so later
            // Loaded events do not stack duplicate GotFocus handlers. Children added to panels
            // afterwards are not wired.
            sv.Loaded -= OnScrollViewerLoaded;
            InstallGotFocusEvent(sv, sv.Content);
        }

        private static void InstallGotFocusEvent(ScrollViewer sv, object obj)
        {
            // Only Panels are walked. The content of other element types, such as a Border, is not
            // searched.
            if (obj is Panel panel)
            {
                foreach (FrameworkElement element in panel.Children)
                {
                    element.GotFocus += (s, e) =>
                    {
                        FrameworkElement target = null;
                        // Focus inside flow content reports a content element, which has no layout
                        // position, so its nearest FrameworkElement ancestor is measured instead.
                        if (e.OriginalSource is FrameworkContentElement fce)
                        {
                            target = GetParentFrameworkElement(fce);
                        }
                        else
                        {
                            target = e.OriginalSource as FrameworkElement;
                        }

                        if (target != null && !IsInVerticalViewport(sv, target, out double offset))
                        {
                            sv.ScrollToVerticalOffset(offset);
                        }
                    };
                    InstallGotFocusEvent(sv, element);
                }
            }
        }

        private static FrameworkElement GetParentFrameworkElement(FrameworkContentElement fce)
        {
            // Content elements are followed through their logical Parent and visuals through
            // VisualTreeHelper, until a FrameworkElement is reached.
            DependencyObject parent = fce.Parent;
            while (parent != null)
            {
                if (parent is FrameworkElement fe)
                {
                    return fe;
                }
                else if (parent is System.Windows.Media.Visual v)
                {
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(v);
                }
                else if (parent is FrameworkContentElement pfce)
                {
                    parent = pfce.Parent;
                }
            }
            return null;
        }

        private static bool IsInVerticalViewport(ScrollViewer sv, FrameworkElement fe, out double offset)
        {
            offset = 0;
            // Without a visible vertical bar there is nothing to scroll, so every element counts
            // as visible.
            if (sv.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                var maxHeight = sv.ViewportHeight - GetScrollVerticalOffset(sv);
                // Translating RenderSize as a point gives the element's bottom-right corner in
                // viewer coordinates, so Y is its bottom edge. The top edge is never checked.
                var position = fe.TranslatePoint((Point)fe.RenderSize, sv).Y;
                if (maxHeight < position)
                {
                    // Example: ViewportHeight 300 and an attached value of 50 give maxHeight 250.
                    // A bottom edge at 280 then scrolls 30 past the current offset.
                    offset = sv.VerticalOffset + position - maxHeight;
                    return false;
                }
            }
            return true;
        }

        private static void OnScrollRedirectToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.PreviewMouseWheel -= OnRedirectedMouseWheel;
                if (e.NewValue is UIElement)
                {
                    element.PreviewMouseWheel += OnRedirectedMouseWheel;
                }
            }
        }

        private static void OnRedirectedMouseWheel(object s, System.Windows.Input.MouseWheelEventArgs args)
        {
            if (GetScrollRedirectTo((DependencyObject)s) is UIElement redirectTarget)
            {
                // Marking the preview event handled stops the original element from consuming the
                // wheel itself.
                args.Handled = true;
                // A new bubbling MouseWheel event with the same device, timestamp and delta is
                // raised on the target, with the original element as Source.
                var redirectedArgs = new System.Windows.Input.MouseWheelEventArgs(
                    args.MouseDevice, args.Timestamp, args.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = s
                };
                redirectTarget.RaiseEvent(redirectedArgs);
            }
        }
    }
}
