// Stand-in for Caliburn.Micro (BootstrapperBase, IWindowManager, WindowManager), written from RalveZa.UI's callers.
namespace Caliburn.Micro
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Starts the framework: names the UI thread, lets the application configure its container, wires
    /// <see cref="IoC"/> to it and follows the application's Startup and Exit.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;
        private bool _isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        protected void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            Execute.SetUIThread(
                action =>
                {
                    if (dispatcher.CheckAccess())
                    {
                        action();
                    }
                    else
                    {
                        dispatcher.Invoke(action);
                    }
                },
                action => dispatcher.BeginInvoke(action));

            if (_useApplication && Application.Current != null)
            {
                Application.Current.Startup += OnStartup;
                Application.Current.Exit += OnExit;
            }

            Configure();
            // Caliburn.Micro also wires IoC.GetAllInstances and IoC.BuildUp here. This stub wires
            // neither, so an override of BuildUp is never called.
            IoC.GetInstance = GetInstance;
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gets <typeparamref name="TViewModel"/> from the container and shows it, with its view, as the
        /// application's main window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            var rootModel = IoC.GetInstance(typeof(TViewModel), null);
            IoC.Get<IWindowManager>().ShowWindow(rootModel);

            var view = (rootModel as IViewAware)?.GetView() as DependencyObject;
            var window = view as Window ?? (view != null ? Window.GetWindow(view) : null);
            if (window != null && Application.Current != null)
            {
                Application.Current.MainWindow = window;
            }
        }
    }

    public interface IWindowManager
    {
        void ShowWindow(object rootModel, object context = null);
    }

    /// <summary>
    /// Shows a view model in a window: its view when that is a window, else its view wrapped in one.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual void ShowWindow(object rootModel, object context = null)
        {
            var view = ViewLocator.LocateForModel(rootModel, context);
            ViewModelBinder.Bind(rootModel, view, context);

            var window = view as Window;
            if (window == null)
            {
                // Caliburn.Micro also binds the window's Title to an IHaveDisplayName model. This
                // stub leaves the Title unset.
                window = new Window
                {
                    Content = view,
                    DataContext = rootModel,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
            }

            var screen = rootModel as Screen;
            if (screen != null)
            {
                window.Closed += (s, e) => screen.Deactivate(true);
            }

            (rootModel as IActivate)?.Activate();
            window.Show();
        }
    }
}
