/*
 * A generic base view model that ties a page to one plugin, fetched from the plugin service when
 * it is built, and exposes that plugin's title, enabled state, lock state, tooltip and header
 * brush. The enabled state is cached in a nullable field. The first read copies it from the
 * plugin, and each write pushes it back to the plugin. After either, a caption-bar enable or
 * disable message is published and the header brush is refreshed. Toggling runs on a worker thread
 * between wait-start and wait-stop messages, and activation clears the new-features flag.
 */
namespace RalveZa.UI.ViewModels
{
    using Caliburn.Micro;

    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    using Models;
    using Services;
    using System.Windows.Media.Animation;
    using System;
    using System.Windows.Interop;

    public abstract class PluginViewModel<T> : BaseViewModel where T : Plugin
    {
        protected T _plugin;
        protected bool? _isEnabled;
        protected PluginViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) :
            base(windowManager, eventAggregator, pluginService)
        {
            _plugin = pluginService.GetPlugin<T>();
        }

        public T Plugin
        {
            get
            {
                return _plugin;
            }
            set
            {
                this.SetProperty(ref _plugin, value);
            }
        }

        public override string Title
        {
            get { return Plugin?.CorePluginService?.DisplayName; } 
            // The incoming value is ignored because the getter always reads the plugin's display
            // name, so the setter only raises change notices for Title and the caption title that
            // mirrors it.
            set
            {
                NotifyOfPropertyChange(() => Title);
                NotifyOfPropertyChange(() => ViewActiveCaptionTitle);
            }
        }

        public virtual void EnableDisablePluginView()
        {
            if (_isEnabled == true)
            {
                _eventAggregator.PublishOnUIThread("EnableCaptionBar");
            }
            else
            {
                _eventAggregator.PublishOnUIThread("DisableCaptionBar");
            }
            // HeaderBackground is computed from IsEnabled, so it must be re-raised after every
            // state change to repaint the header.
            NotifyOfPropertyChange(() => HeaderBackground);
        }

        public override bool IsEnabled
        {
            get
            {
                // Null means the state has not been read yet. The first read takes the plugin's
                // value, or false when there is no plugin, and publishes the matching caption-bar
                // message once.
                if (!_isEnabled.HasValue)
                {
                    _isEnabled = Plugin?.IsEnabled ?? false;
                    this.EnableDisablePluginView();
                }

                return _isEnabled ?? false;
            }
            set
            {
                // Unlike the getter, which falls back to false, writing without a plugin throws.
                if (Plugin == null)
                {
                    throw new System.Exception("Plug-in is not created.");
                }

                _isEnabled = value;
                Plugin.IsEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
                this.EnableDisablePluginView();
            }
        }

        public override bool IsStateLocked => Plugin?.IsStateLocked ?? false;

        /// <summary>
        /// Method is called during Plugin navigation
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            this.DisableNewFeatureBadge();
        }

        /// <summary>
        /// Caliburn action for Disabling the New Feature Badge
        /// </summary>
        public void DisableNewFeatureBadge()
        {
            Plugin.CorePluginService.HasNewFeatures = false;
        }

        /// <summary>
        /// Returns Blue gradient if Plug-in is enabled.
        /// Otherwise null will perform the default behavior, which is a inherit the value.
        /// </summary>
        public override Brush HeaderBackground => this.IsEnabled ? (Brush)System.Windows.Application.Current.FindResource("GradientBlueBrush") : (Brush)System.Windows.Application.Current.FindResource("GradientBlackBrush");

        /// <summary>
        /// Actionable Insights tool tip text.
        /// </summary>
        public virtual string ActionableInsightsTooltipText => Plugin?.ActionableInsightsTooltipText;

        public async void ToggleIsEnabled()
        {
            // Returns before any wait message is published, so a disabled toggle leaves the wait
            // indicator untouched.
            if (!IsToggleButtonEnabled)
            {
                return;
            }

            _eventAggregator.PublishOnUIThread("StartWaitGeneric");
            // The IsEnabled read and write run on a thread-pool thread. StopWait is only published
            // after that write and its caption-bar message have finished.
            await Task.Run(() => { return IsEnabled = !IsEnabled; });
            _eventAggregator.PublishOnUIThread("StopWait");
        }

        public override bool ViewHasActiveCaption => true;

        public override bool ViewHasEnableButton => true;

        public virtual void DisableBadge()
        {
            Plugin.CorePluginService.HasNewFeatures = false;
        }

        /// <summary>
        /// Tracks Title, which is why the Title setter also raises a change notice for this
        /// property.
        /// </summary>
        public override string ViewActiveCaptionTitle => Title;
    }
}
