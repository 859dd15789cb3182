using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace RalveZa.UI.DragAndDrop
{
    /// <summary>
    /// Data of an item dropped on a list managed by <see cref="ListViewDragDropManager{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of the list items.</typeparam>
    public class ProcessDropEventArgs<T> : EventArgs where T : class
    {
        /// <summary>
        /// Only the manager creates these. OldIndex comes from IndexOf, so it is -1 when the item
        /// is not in ItemsSource. NewIndex is never -1 and never equal to OldIndex.
        /// </summary>
        internal ProcessDropEventArgs(ObservableCollection<T> itemsSource, T dataItem, int oldIndex, int newIndex)
        {
            ItemsSource = itemsSource;
            DataItem = dataItem;
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        /// <summary>
        /// Gets the items of the list.
        /// </summary>
        public ObservableCollection<T> ItemsSource { get; }

        /// <summary>
        /// Gets the dropped item.
        /// </summary>
        public T DataItem { get; }

        /// <summary>
        /// Gets the index of the dropped item in the list; -1 if it comes from elsewhere.
        /// </summary>
        public int OldIndex { get; }

        /// <summary>
        /// Gets the index of the item it was dropped on.
        /// </summary>
        public int NewIndex { get; }

        /// <summary>
        /// Gets or sets the effect of the drop, reported to the drag source.
        /// </summary>
        public DragDropEffects Effects { get; set; } = DragDropEffects.None;
    }
}
