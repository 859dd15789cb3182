// Stand-in for Caliburn.Micro (Screen, IActivate, IViewAware), written from RalveZa.UI's callers.
namespace Caliburn.Micro
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Something that can be activated (and tells whether it is).
    /// </summary>
    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();
    }

    /// <summary>
    /// Something that is told about the view bound to it.
    /// </summary>
    public interface IViewAware
    {
        void AttachView(object view, object context = null);

        object GetView(object context = null);
    }

    /// <summary>
    /// A view model with a lifecycle: initialized once, then activated and deactivated (or closed) by its owner,
    /// told when its view is attached, loaded and laid out.
    /// </summary>
    public class Screen : PropertyChangedBase, IActivate, IViewAware
    {
        private static readonly object DefaultContext = new object();
        private readonly Dictionary<object, object> _views = new Dictionary<object, object>();
        private readonly List<object> _viewsAwaitingReady = new List<object>();
        private bool _isInitialized;
        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        /// <summary>
        /// Initializes the screen the first time, then activates it.
        /// </summary>
        public void Activate()
        {
            if (IsActive)
            {
                return;
            }

            if (!_isInitialized)
            {
                _isInitialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();

            var waiting = _viewsAwaitingReady.ToArray();
            _viewsAwaitingReady.Clear();
            foreach (var view in waiting)
            {
                CallViewReadyAfterLayout((FrameworkElement)view);
            }
        }

        /// <summary>
        /// Deactivates the screen; with <paramref name="close"/> it is closed and forgets its views.
        /// </summary>
        public void Deactivate(bool close)
        {
            if (IsActive || (_isInitialized && close))
            {
                IsActive = false;
                OnDeactivate(close);
            }

            if (close)
            {
                _views.Clear();
                _viewsAwaitingReady.Clear();
            }
        }

        public void AttachView(object view, object context = null)
        {
            _views[context ?? DefaultContext] = view;

            var element = view as FrameworkElement;
            if (element == null)
            {
                OnViewLoaded(view);
                return;
            }

            WhenLoaded(element, () => OnViewLoaded(view));
            if (IsActive)
            {
                CallViewReadyAfterLayout(element);
            }
            else
            {
                _viewsAwaitingReady.Add(element);
            }
        }

        public object GetView(object context = null)
        {
            object view;
            _views.TryGetValue(context ?? DefaultContext, out view);
            return view;
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        /// <summary>
        /// Called once the view has been loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object view)
        {
        }

        /// <summary>
        /// Called once the view of an active screen has been laid out.
        /// </summary>
        protected virtual void OnViewReady(object view)
        {
        }

        private void CallViewReadyAfterLayout(FrameworkElement view)
        {
            WhenLoaded(view, () => view.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => OnViewReady(view))));
        }

        private static void WhenLoaded(FrameworkElement element, Action action)
        {
            if (element.IsLoaded)
            {
                action();
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                action();
            };
            element.Loaded += loaded;
        }
    }
}
