/*
 * Registers the UI's services with StructureMap. A scan of this assembly maps each interface to
 * its conventionally named class, and explicit rules then set the window manager and make the
 * event aggregator, plugin service and navigation service singletons. The shell view model serves
 * as the navigation service.
 */
namespace RalveZa.UI {
    using Caliburn.Micro;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Services;
    using RalveZa.UI.ViewModels;
    using StructureMap;

    public class CoreRegistry : Registry {
        public CoreRegistry() {
            Scan(cfg => {
                cfg.TheCallingAssembly();
                cfg.WithDefaultConventions();
            });

            For(typeof(IWindowManager)).Use(typeof(WindowManager));
            // A singleton, so every publisher and subscriber shares one aggregator.
            For(typeof(IEventAggregator)).Singleton().Use(typeof(EventAggregator));
            For(typeof(IPluginService)).Singleton().Use(typeof(PluginService));
            For(typeof(IActiveItemNavigationService)).Singleton().Use(typeof(ShellViewModel));
            // Requests for ShellViewModel resolve through IActiveItemNavigationService, so the
            // root view and the navigation service are the same singleton.
            Forward<IActiveItemNavigationService, ShellViewModel>();
        }
    }
}
