namespace RalveZa.UI.Models
{
    using System;

    using RalveZa.UI.Services;
    using Torritix.Asimov.Logger;

    /// <summary>
    /// Declawred model for all Update UI actions
    /// </summary>
    /// <seealso cref="Plugin"/>
    public class UpdatePlugin : Plugin
    {
        /// <summary>
        /// Entries from this class are written under the BaseCoreService logger, not an
        /// UpdatePlugin one.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BaseCoreService));
        public UpdateService _updateService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatePlugin"/> class.
        /// </summary>
        public UpdatePlugin()
        {
            // The same UpdateService instance is stored in the base field and the typed field, so
            // both act on one service.
            _corePluginService = _updateService = new UpdateService();
        }

        /// <summary>
        /// Gets an indicator if an update is available.
        /// </summary>
        /// <returns>true if an update is available.</returns>
        public bool IsUpdateAvailable
        {
            get
            {
                // There is no try here, so exceptions from the service reach the caller.
                return _updateService.IsUpdateAvailable;
            }
        }

        /// <summary>
        /// Get the current state the update service
        /// </summary>
        /// <returns>UpdateService State</returns>
        public bool UpdateState
        {
            get
            {
                return _updateService.UpdateState;
            }
        }

        /// <summary>
        /// Defers DO Installation
        /// </summary>
        public void IsDeferredInstallation(bool value)
        {
            try
            {
                // Exceptions are logged and swallowed, so the caller gets no sign that deferral
                // failed.
                _updateService.DeferredInstallation(value);
            }
            catch (Exception updateServiceException)
            {
                _Logger.Error("UpdatePlugin: IsDeferredInstallation raised an exception.", updateServiceException);
            }
        }

        /// <summary>
        /// Begins the update state.
        /// </summary>
        public bool StartDownloadandInstallUpdate()
        {
            try
            {
               return _updateService.StartDownloadandInstallUpdate();
            }
            catch (Exception updateServiceException)
            {
                _Logger.Error("UpdatePlugin: StartDownloadandInstallUpdate: Update failed with following exception when download and install started:", updateServiceException);
            }

            // This line is reached only after the service threw, so false means either that the
            // service declined or that it failed.
            return false;
        }
    }
}
