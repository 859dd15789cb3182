// Stand-in for Caliburn.Micro (Conductor<T>.Collection.OneActive), written from RalveZa.UI's callers.
namespace Caliburn.Micro
{
    using System.Collections.ObjectModel;

    public static class Conductor<T> where T : class
    {
        public static class Collection
        {
            /// <summary>
            /// A screen that holds several items and keeps exactly one of them active.
            /// </summary>
            public class OneActive : Screen
            {
                private T _activeItem;

                public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

                public T ActiveItem
                {
                    get { return _activeItem; }
                }

                /// <summary>
                /// Deactivates the current item, adds <paramref name="item"/> to <see cref="Items"/> and makes it the
                /// active item (activated when this conductor is active).
                /// </summary>
                public virtual void ActivateItem(T item)
                {
                    if (item != null && item.Equals(_activeItem))
                    {
                        if (IsActive)
                        {
                            (item as IActivate)?.Activate();
                        }
                        return;
                    }

                    ChangeActiveItem(item, false);
                }

                /// <summary>
                /// Closes <paramref name="item"/> (the only caller passes <paramref name="close"/> true): removes it
                /// from <see cref="Items"/> and, if it was the active item, activates its neighbour instead.
                /// </summary>
                public virtual void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }

                    if (item.Equals(_activeItem))
                    {
                        var index = Items.IndexOf(item);
                        var next = index > 0 ? Items[index - 1] : (Items.Count > 1 ? Items[1] : null);
                        ChangeActiveItem(next, true);
                    }
                    else
                    {
                        (item as Screen)?.Deactivate(true);
                    }

                    Items.Remove(item);
                }

                protected override void OnActivate()
                {
                    (_activeItem as IActivate)?.Activate();
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        (_activeItem as Screen)?.Deactivate(false);
                        return;
                    }

                    foreach (var item in new Collection<T>(Items))
                    {
                        (item as Screen)?.Deactivate(true);
                    }
                    Items.Clear();
                    _activeItem = null;
                }

                private void ChangeActiveItem(T newItem, bool closePrevious)
                {
                    (_activeItem as Screen)?.Deactivate(closePrevious);

                    if (newItem != null)
                    {
                        if (!Items.Contains(newItem))
                        {
                            Items.Add(newItem);
                        }

                        if (IsActive)
                        {
                            (newItem as IActivate)?.Activate();
                        }
                    }

                    _activeItem = newItem;
                    NotifyOfPropertyChange(nameof(ActiveItem));
                }
            }
        }
    }
}
