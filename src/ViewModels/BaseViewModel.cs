/*
 * Common base for the screens. It keeps the window manager, event aggregator and plugin service
 * passed in by derived constructors, subscribes to the event aggregator while active and
 * unsubscribes on deactivate. It also supplies default caption, header and enable values for
 * derived screens to override. Derived screens that override OnActivate or OnDeactivate must call
 * the base versions to keep the subscription in step.
 */
using System;
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using System.Windows.Media;
using RalveZa.UI.Strings;

namespace RalveZa.UI.ViewModels
{
    public abstract class BaseViewModel : Screen
    {
        protected IWindowManager _windowManager;
        protected IEventAggregator _eventAggregator;
        protected IPluginService _pluginService;
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BaseViewModel));

        protected BaseViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
        {
            _Logger.Info($"{this} Created");

            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _pluginService = pluginService;
        }

        protected override void OnActivate()
        {
            // Messages reach this screen only between activation and deactivation.
            _eventAggregator.Subscribe(this);
        }
        protected override void OnDeactivate(bool close)
        {
            _eventAggregator.Unsubscribe(this);
        }


        public virtual string Title
        {
            get { return ""; }
            set { /* Do nothing because we only want the getter... */ }
        }

        public virtual bool ViewHasActiveCaption => false;

        public virtual bool ViewHasEnableButton => false;

        public virtual bool IsNonPluginView => false;

        public virtual bool ViewHasSystemReportTitle => false;

        public virtual string ViewActiveCaptionTitle => null;

        public virtual bool IsEnabled
        {
            get => true;
            // Writes are ignored, so the value stays true unless a derived class overrides the
            // property.
            set { }
        }

        public virtual bool IsStateLocked
        {
            get => false;
            set { }
        }

        public virtual bool IsToggleButtonEnabled => true;

        public virtual System.Windows.Media.Brush HeaderBackground => null;

        public void GoBackButton_Click(object sender, EventArgs e)
        {
            _Logger.Info("<-- GoBack Button clicked");
            // Returns to the dashboard, not merely to the previous screen.
            IoC.Get<IActiveItemNavigationService>()?.GoBackTo(typeof(DashboardViewModel));
        }

        /// <summary>
        /// Forwards to PropertyChangedBaseExtensions.SetProperty; when no name is passed, the
        /// compiler supplies the calling member's name.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => PropertyChangedBaseExtensions.SetProperty(this, ref field, value, propertyName);
    }
}
