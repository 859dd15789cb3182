using Torritix.Asimov.Logger;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RalveZa.UI.DragAndDrop
{
    /// <summary>
    /// Reorders the items of a <see cref="ListView"/> bound to an <see cref="ObservableCollection{T}"/> by drag and drop.
    /// A drag starts from <see cref="InitiateDrag"/> (e.g. on a drag handle of an item); the drop raises <see cref="ProcessDrop"/>.
    /// </summary>
    /// <typeparam name="T">The type of the list items.</typeparam>
    public class ListViewDragDropManager<T> where T : class
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ListViewDragDropManager<T>));

        private ListView _listView;
        private DragAdorner _dragAdorner;
        private Point _grabOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListViewDragDropManager{T}"/> class.
        /// </summary>
        /// <param name="listView">The list whose items are reordered.</param>
        public ListViewDragDropManager(ListView listView)
        {
            ListView = listView;
        }

        /// <summary>
        /// Occurs when an item is dropped on another item of the list; the handler moves it.
        /// </summary>
        public event EventHandler<ProcessDropEventArgs<T>> ProcessDrop;

        /// <summary>
        /// Gets or sets the list whose items are reordered.
        /// </summary>
        public ListView ListView
        {
            get => _listView;
            // Unhooks the old list before hooking the new one, so reassigning never doubles the
            // handlers. Setting null detaches.
            set
            {
                if (_listView != null)
                {
                    _listView.PreviewDragOver -= ListView_PreviewDragOver;
                    _listView.Drop -= ListView_Drop;
                }

                _listView = value;

                if (_listView != null)
                {
                    _listView.AllowDrop = true;
                    _listView.PreviewDragOver += ListView_PreviewDragOver;
                    _listView.Drop += ListView_Drop;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether an image of the dragged item follows the mouse.
        /// </summary>
        public bool ShowDragAdorner { get; set; }

        /// <summary>
        /// Gets or sets the opacity of the image of the dragged item.
        /// </summary>
        public double DragAdornerOpacity { get; set; } = 0.7;

        /// <summary>
        /// Gets whether an item is being dragged.
        /// </summary>
        public bool IsDragInProgress { get; private set; }

        /// <summary>
        /// Starts dragging the list item holding the sender; returns when the item is dropped.
        /// </summary>
        /// <param name="sender">An element inside the list item, e.g. its drag handle.</param>
        /// <param name="e">The mouse event that starts the drag; it is marked handled.</param>
        public void InitiateDrag(object sender, EventArgs e)
        {
            var element = sender as DependencyObject;
            // Walks up from the handle to the item container. A sender outside any ListViewItem
            // starts no drag.
            while (element != null && !(element is ListViewItem))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            var listViewItem = element as ListViewItem;
            var dataItem = listViewItem == null ? null : _listView?.ItemContainerGenerator.ItemFromContainer(listViewItem) as T;
            // Also ignores a new drag while one is running, because DoDragDrop below keeps pumping
            // messages until the drop.
            if (IsDragInProgress || dataItem == null)
            {
                return;
            }

            if (e is RoutedEventArgs routedEventArgs)
            {
                routedEventArgs.Handled = true;
            }

            IsDragInProgress = true;
            try
            {
                // Keeps the mouse offset inside the item, so the image stays under the cursor at
                // the spot where it was grabbed.
                _grabOffset = Mouse.GetPosition(listViewItem);
                if (ShowDragAdorner)
                {
                    var layer = AdornerLayer.GetAdornerLayer(_listView);
                    if (layer != null)
                    {
                        _dragAdorner = new DragAdorner(_listView, listViewItem, DragAdornerOpacity);
                        _dragAdorner.SetPosition(listViewItem.TranslatePoint(new Point(0, 0), _listView));
                        layer.Add(_dragAdorner);
                    }
                }

                // Blocks until the drop or cancel. The finally then always removes the image and
                // clears the flag.
                DragDrop.DoDragDrop(_listView, new DataObject(typeof(T), dataItem), DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                _Logger.Error("Drag and drop failed", ex);
            }
            finally
            {
                if (_dragAdorner != null)
                {
                    AdornerLayer.GetAdornerLayer(_listView)?.Remove(_dragAdorner);
                    _dragAdorner = null;
                }

                IsDragInProgress = false;
            }
        }

        private void ListView_PreviewDragOver(object sender, DragEventArgs e)
        {
            var position = e.GetPosition(_listView);
            // E.g. if the item was grabbed at (10, 5) and the mouse is at (100, 50) in the list,
            // the image's top left goes to (90, 45).
            _dragAdorner?.SetPosition(new Point(position.X - _grabOffset.X, position.Y - _grabOffset.Y));
        }

        private void ListView_Drop(object sender, DragEventArgs e)
        {
            var itemsSource = _listView.ItemsSource as ObservableCollection<T>;
            // Only an ObservableCollection source with a T in the drag data is reordered. Other
            // drops are left alone.
            if (itemsSource == null || !e.Data.GetDataPresent(typeof(T)))
            {
                return;
            }

            var dataItem = (T)e.Data.GetData(typeof(T));
            int oldIndex = itemsSource.IndexOf(dataItem);
            int newIndex = GetIndexUnderMouse(e);
            // A drop outside any item or onto the item itself does nothing and reports no effect.
            if (newIndex < 0 || newIndex == oldIndex)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            var args = new ProcessDropEventArgs<T>(itemsSource, dataItem, oldIndex, newIndex);
            ProcessDrop?.Invoke(this, args);
            // The handler sets the effect; if it leaves it unset, the effect stays None.
            e.Effects = args.Effects;
        }

        private int GetIndexUnderMouse(DragEventArgs e)
        {
            for (int i = 0; i < _listView.Items.Count; i++)
            {
                // ContainerFromIndex is null for items with no generated container, such as
                // virtualized ones off screen, so those never match.
                if (_listView.ItemContainerGenerator.ContainerFromIndex(i) is ListViewItem item
                    && new Rect(item.RenderSize).Contains(e.GetPosition(item)))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A translucent image of the dragged item, drawn over the list.
        /// </summary>
        private class DragAdorner : Adorner
        {
            private readonly Rectangle _image;
            private Point _position;

            public DragAdorner(UIElement adornedElement, FrameworkElement item, double opacity)
                : base(adornedElement)
            {
                _image = new Rectangle
                {
                    Width = item.ActualWidth,
                    Height = item.ActualHeight,
                    Fill = new VisualBrush(item) { Opacity = opacity }
                };
                AddVisualChild(_image);
                // The image is not hit-testable, so the drop lands on the list item under the
                // cursor rather than on the image.
                IsHitTestVisible = false;
            }

            public void SetPosition(Point position)
            {
                // Update queries GetDesiredTransform again, which moves the image.
                _position = position;
                (Parent as AdornerLayer)?.Update(AdornedElement);
            }

            /// <summary>
            /// Must agree with the single AddVisualChild call, or the image is not rendered.
            /// </summary>
            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => _image;

            protected override Size MeasureOverride(Size constraint)
            {
                _image.Measure(constraint);
                return _image.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _image.Arrange(new Rect(_image.DesiredSize));
                return finalSize;
            }

            /// <summary>
            /// Adds the offset from SetPosition after the layer's own transform, placing the image
            /// relative to the list.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                var result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(_position.X, _position.Y));
                return result;
            }
        }
    }
}
