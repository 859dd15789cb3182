namespace RalveZa.UI.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using global::RalveZa.UI.DynamicIndicators;
    using global::RalveZa.UI.Services;

    /// <summary>
    /// Provides a base class containing properties and functionality for plugin.
    /// </summary>
    public abstract class Plugin
        : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Derived classes assign this in their constructors. Until then the virtual getters fall
        /// back to null or false.
        /// </summary>
        protected BaseCoreService _corePluginService = null;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the name of plugin.
        /// </summary>
        public virtual string Name => CorePluginService?.Name;

        /// <summary>
        /// Gets the display name of plugin.
        /// </summary>
        public virtual string DisplayName => CorePluginService?.DisplayName;

        /// <summary>
        /// Gets the description of plugin.
        /// </summary>
        public virtual string Description => CorePluginService?.Description;

        /// <summary>
        /// Gets a value indicating whether plugin is avaialble or not.
        /// </summary>
        public virtual bool IsAvailable => CorePluginService?.IsAvailable ?? false;

        /// <summary>
        /// Gets or sets the value which specifies if feature is enabled or not.
        /// </summary>
        public virtual bool IsEnabled
        {
            // Reading tolerates a missing service and reports false. Assigning before the service
            // exists throws instead.
            get => CorePluginService?.IsEnabled ?? false;
            set
            {
                if (CorePluginService == null)
                {
                    throw new System.NullReferenceException("Plug-in service is not created.");
                }
                // PropertyChanged for "IsEnabled" is raised only after the service accepts the
                // value. If the service setter throws, no change is announced.
                CorePluginService.IsEnabled = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the summary for tool tip help text in UX 
        /// </summary>
        public virtual string TooltipHelpText => DisplayName;

        /// <summary>
        /// Gets show informational button state
        /// </summary>
        public virtual bool IsActionableInsightsAvailable
        {
            // The empty setter means assignments are silently ignored unless a derived class
            // overrides the setter too.
            get => false;
            set { }
        }

        /// <summary>
        /// Gets informational tooltip text
        /// </summary>
        public virtual string ActionableInsightsTooltipText => "Actionable Insights Available. Go to plugin settings to know more.";

        /// <summary>
        /// Gets the value which  identifies whether feature is locked by an admin.
        /// </summary>
        public virtual bool IsStateLocked => CorePluginService?.StateLocked ?? false;

        /// <summary>
        /// Gets display choose button states
        /// </summary>
        public virtual bool DisplaySelectButton => false;

        /// <summary>
        /// Gets display snooze button states
        /// </summary>
        public virtual bool DisplaySnoozeButton => false;


        /// <summary>
        /// Gets display stop snooze button states
        /// </summary>
        public virtual bool DisplayStopSnoozeButton => false;

        /// <summary>
        /// Gets the dynamic indicators of the plugin
        /// </summary>
        public virtual List<IDynamicIndicator> DynamicIndicators => new List<IDynamicIndicator> { };

        /// <summary>
        /// Every base getter goes through this property rather than the field, so an override
        /// changes the source for all of them.
        /// </summary>
        public virtual BaseCoreService CorePluginService => _corePluginService;

        #endregion

        #region Methods
        /// <summary>
        /// Occurs when properties of object has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Notify subscribers about changed properties.
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers nothing is raised. ?.Invoke reads the delegate once, so a
            // handler removed meanwhile cannot cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
