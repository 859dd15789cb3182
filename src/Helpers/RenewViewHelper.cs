using Caliburn.Micro;
using Torritix.Asimov.Logger;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Provides functionality to manage and publish a refresh event.
    /// </summary>
    /// <remarks>
    /// This class is instantiated to help with invoking refresh events based on 
    /// predefined notification settings.
    /// The <see cref="RenewViewHelper"/> is commonly used within the UI layer to ensure 
    /// that the UI is updated only when necessary.
    /// </remarks>
    internal class RenewViewHelper : IRenewViewHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(RenewViewHelper));
        private readonly HashSet<string> _NotifyHashSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenewViewHelper"/> class.
        /// </summary>
        /// <param name="notifyHashSet">A set of keys used to check whether refresh notifications should be invoked.</param>
        public RenewViewHelper(HashSet<string> notifyHashSet)
        {
            _NotifyHashSet = notifyHashSet;
        }

        /// <summary>
        /// Publishes a refresh event to refresh the view based on the provided friendly name.
        /// </summary>
        /// <remarks>
        /// This method sends an event to refresh the UI. Please make sure the 
        /// event is what you expect and the state is valid in you case. The <paramref name="refreshFriendlyName"/>
        /// should be predefined in the settings.
        /// </remarks>
        /// <param name="refreshFriendlyName">The friendly name for the event to be published.</param>
        public void Renew(string refreshFriendlyName)
        {
            try
            {
                // Only names in the set given to the constructor are published; any other name is
                // ignored without logging.
                if (_NotifyHashSet.Contains(refreshFriendlyName))
                {
                    // The null check guards only Dispatcher. A null Application.Current throws and
                    // is logged below. Invoke blocks the caller until the publish has run on the
                    // UI thread.
                    Application.Current.Dispatcher?.Invoke(
                        () => IoC.Get<IEventAggregator>().PublishOnUIThread(refreshFriendlyName));
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Failed to publish the refresh event " + refreshFriendlyName + ".", e);
            }
        }
    }
}
