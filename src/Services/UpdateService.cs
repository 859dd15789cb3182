/*
 * Exposes update actions and the IUpdate.State setting to the UI through one lazily created
 * IUpdate client shared by all instances. UpdateState and IsUpdateAvailable cache their first
 * successful answer per instance. Each call logs exceptions and absorbs them, returning a fixed
 * fallback instead.
 */
using Torritix.Asimov.Logger;
using RalveZa.Contract.Update;
using System;

namespace RalveZa.UI.Services
{
    public class UpdateService : BaseCoreService
    {
        #region Static

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BaseCoreService));

        private static IUpdate _update = null;

        #endregion

        #region Fields

        /// <summary>
        /// Null until the first successful read, and never refreshed afterwards, so only a new
        /// instance sees a changed value.
        /// </summary>
        bool? _UpdateState;
        bool? _IsUpdateAvailable;
        #endregion

        #region Properties

        override public string Name
        {
            get { return "Update"; }
        }

        override public string DisplayName
        {
            get { return ""; }
        }

        override public string Description
        {
            get { return ""; }
        }

        override protected string StateSettingName
        {
            get { return "IUpdate.State"; }
        }

        static private IUpdate Update
        {
            get { return _update ?? (_update = TheDoClient.Create<IUpdate>(new RalveZa.Contract.ClientInfo(App.RalveZaClientName, App.CurrentVersion))); }
        }
        #endregion

        #region Methods

        public bool StartDownloadandInstallUpdate()
        {
            try
            {
                return Update.StartDownloadAndInstallUpdate();
            }
            catch (Exception ex)
            {
                _Logger.Error(Name + ": StartDownloadandInstallUpdate raised on exception.", ex);
            }
            // Returns the client's answer, or false when the call throws.
            return false;
        }

        public bool UpdateState
        {
            get
            {
                try
                {
                    // The setting object is cast to bool, so a missing or non-bool value throws
                    // and lands in the catch.
                    return (bool)(_UpdateState ?? (_UpdateState = (bool)GetSettingValue("IUpdate.State")));
                }
                catch (Exception ex)
                {
                    _Logger.Error(Name + ": GetSettingValue raised on exception for the setting IUpdate.State", ex);
                }
                // On failure nothing is cached and true is returned, so the next read tries the
                // setting again.
                return true;
            }
        }
        public bool IsUpdateAvailable
        {
            get
            {
                try
                {
                    // Same caching as UpdateState, but the fallback is false; a call that throws
                    // is retried on the next read.
                    return (bool)(_IsUpdateAvailable ?? (_IsUpdateAvailable = Update.IsUpdateAvailable()));
                }
                catch (Exception ex)
                {
                    _Logger.Error(Name + ": IsUpdateAvailable raised on exception.", ex);
                }
                return false;
            }
        }


        /// <summary>
        /// Returns nothing to the caller, so a failure shows up only in the log.
        /// </summary>
        public void DeferredInstallation(bool value)
        {
            try
            { 
                Update.SetDeferredInstallation(value);
            }
            catch (Exception ex)
            {
                _Logger.Error("Update: DeferredInstallation raised an exception.", ex);
            }
        }
        #endregion
    }
}
