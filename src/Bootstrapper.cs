/*
 * Wires Caliburn.Micro to a StructureMap container built from CoreRegistry, and shows the shell
 * only for launches that reach it. Caliburn resolves services and injects properties through
 * GetInstance and BuildUp. A launch without arguments counts as interactive: it also shows the
 * splash and starts telemetry and the listener channel, and OnExit closes both.
 */
namespace RalveZa.UI
{
    using Caliburn.Micro;
    using RalveZa.UI.Services;
    using RalveZa.UI.ViewModels;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using RalveZa.UI.Helpers;

    public class Bootstrapper : BootstrapperBase
    {
        private StructureMap.Container container;
        private bool isGUI = false;
        /// <summary>
        /// Passing true hooks the bootstrapper to Application events; Initialize then calls
        /// Configure, so the container exists before any resolution.
        /// </summary>
        public Bootstrapper()
            : base(true)
        {
            Initialize();
        }

        protected override void Configure()
        {
            //Set up StructureMap
            container = new StructureMap.Container(c =>
            {
                c.IncludeRegistry<CoreRegistry>();
            });
        }

        /// <summary>
        /// The key is ignored and resolution is by type only. A null type returns null, while a
        /// null result from the container throws.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            if (service == null)
            {
                return null;
            }
            var instance = container.GetInstance(service);
            if (instance != null)
            {
                return instance;
            }
            throw new Exception("Could not locate any instances.");
        }

        /// <summary>
        /// Runs Caliburn's own build-up before the container's property injection.
        /// </summary>
        protected override void BuildUp(object instance)
        {
            base.BuildUp(instance);
            container.BuildUp(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            base.OnStartup(sender, e);


            // isGUI is stored so OnExit closes only the services started here.
            isGUI = e.Args.Length == 0;
            if (isGUI)
            {
                SplashSingleton.Instance.Splash.Show();

                Task.Run(() => TelemetryService.ApplicationStarted());
                Task.Run(() => ClientAnnunciatorService.StartServiceListenerChannel());
            }

            // Only an argument exactly equal to "-ToastActivated" skips the shell. A toast
            // navigation URI still shows it, with the matching flag already set on App.
            if (isGUI || !string.Equals(e.Args[0], "-ToastActivated")) {
                DisplayRootViewFor<ShellViewModel>();
            }
        }

        protected override void OnExit(object sender, System.EventArgs e)
        {
            if (isGUI)
            {
                TelemetryService.ApplicationClosed();
                ClientAnnunciatorService.CloseServiceListenerChannel();
            }

            base.OnExit(sender, e);
        }
    }
}
