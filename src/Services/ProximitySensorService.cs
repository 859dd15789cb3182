/*
 * Exposes the proximity sensor settings over the inherited settings helpers: the on/off state,
 * walk-away lock and its timer, snooze timer, wake on approach, external monitor and camera-based
 * detection, each with a Locked flag. Most setters send values to the settings store and, on a
 * cancel or fail result, raise the lasting ProximityPluginFailed flag instead of throwing;
 * camera-based detection throws instead. Value getters let exceptions reach the caller, while the
 * Locked getters that query the store swallow them and report unlocked. A lazily created
 * IProximitySensor contract answers the platform and onboarding calls.
 */
using RalveZa.Contract;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Contract.Settings;
using System;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Strings;
using RalveZa.Contract.RalveZaConfiguration;

namespace RalveZa.UI.Services
{
    public class ProximitySensorService : BaseCoreService
    {
        /// <summary>
        /// These hide the base class fields of the same names; this class's InitValues,
        /// IsAvailable, IsEnabled and StateLocked all use these copies, not the base ones.
        /// </summary>
        bool _isEnabled;
        bool _stateLocked;
        /// <summary>
        /// Set to true by any setter here that gets a cancel or fail result and never cleared in
        /// this class, so once set it stays true for the life of the instance.
        /// </summary>
        bool _proximityPluginFailed;
        /// <summary>
        /// Lock flag of the walk-away lock timer, captured by InitValues; LockTimerLocked returns
        /// this cached value, while LockTimerLockedFromSettings reads it fresh.
        /// </summary>
        bool _lockTimerLocked;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProximitySensorService));

        public override string Name
        {
            get
            {
                return "Proximity Sensor";
            }
        }

        public override string DisplayName
        {
            get
            {
                return Resources.ProximitySensor_Title;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.ProximitySensor_Description;
            }
        }

        public override void InitValues()
        {
            try
            {
                // The reads run in order and stop at the first failure. If the state read fails,
                // neither lock flag is read and all three fields keep their previous values.
                this._isEnabled = (bool)this.GetSettingValue(StateSettingName);
                this._stateLocked = this.GetSettingLocked(this.StateSettingName);
                this._lockTimerLocked = this.GetSettingLocked("IProximitySensor.WalkAwayLockTimer");
            }
            catch (Exception e)
            {
                _Logger.Error("Proximity: InitValues failed to get the settings.", e);
            }
        }

        static RalveZa.Contract.ProximitySensor.IProximitySensor _proximitySensor = null;
        static RalveZa.Contract.ProximitySensor.IProximitySensor ProximitySensor
        {
            get
            {
                if (_proximitySensor == null)
                {
                    // Created on first access and shared by all instances through the static
                    // field.
                    _proximitySensor = TheDoClient.Create<RalveZa.Contract.ProximitySensor.IProximitySensor>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion));
                }
                return _proximitySensor;
            }
        }

        public override bool IsAvailable
        {
            get
            {
                bool isAvailable = false;
                try
                {
                    //Refresh the state in class from TT
                    this._isEnabled = (bool)this.GetSettingValue(StateSettingName);
                    this._stateLocked = this.GetSettingLocked(StateSettingName);
                    // Same rule as the base class: available when enabled or when not locked, so a
                    // disabled and locked sensor gives false.
                    isAvailable = this._isEnabled || !this._stateLocked;
                }
                //Incase of exception to Get Available Settings, keeping IsEnabled to false
                catch (Exception e)
                {
                    _Logger.Info("isAvailable: GetSettingValue raised on exception for the setting " + StateSettingName + ".");
                    _Logger.Debug("isAvailable: Unexpected error.", e);
                    isAvailable = false;
                    this._isEnabled = false;
                    // Any failure reports unavailable and clears both cached values.
                    this._stateLocked = false;
                }
                _Logger.Info(string.Format("IsAvailable {0} {1}", StateSettingName, isAvailable));
                return isAvailable;
            }
        }


        public override bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                try
                {
                    Result result = SetSettingValue(StateSettingName, value);
                    // Unlike the base class, success is judged by result type. Only
                    // CancelChangeResult and FailResult count as failure, which sets the
                    // plugin-failed flag and leaves the cached state unchanged; any other result
                    // updates it.
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                    else
                    {
                        this._isEnabled = value;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public override bool StateLocked
        {
            get {
                return this._stateLocked;
            }
        }

        public bool ProximityPluginFailed
        {
            get
            {
                return this._proximityPluginFailed;
            }
        }

        public bool WalkAwayLock
        {
            get
            {
                try
                {
                    // The unchecked cast throws when the value is missing or not a bool, and the
                    // exception reaches the caller.
                    return (bool)GetSettingValue("IProximitySensor.WalkAwayLock");
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
            set
            {
                try
                {
                    Result result = SetSettingValue("IProximitySensor.WalkAwayLock", value);
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public bool WalkAwayLockLocked
        {
            get
            {
                // Any exception, including a missing setting item, is reported as unlocked.
                try
                {
                    //Refreshing is not required as this is a model and not the plugin settings
                    return this.GetSettingLocked("IProximitySensor.WalkAwayLock");
                }
                catch (Exception)
                {
                    //Old version of core services do not support this setting
                    return false;
                }
            }
        }
        public int SnoozeTimer
        {
            get
            {
                try
                {
                    // Cast to int, so a missing value or a boxed value of another numeric type
                    // such as long throws to the caller.
                    return (int)GetSettingValue("IProximitySensor.SnoozeTimer");
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
            set
            {
                try
                {
                    // The value is sent without range checks; the settings store decides whether
                    // to accept it, and a cancel or fail result only sets the plugin-failed flag.
                    Result result = SetSettingValue("IProximitySensor.SnoozeTimer", value);
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }
        public int LockTimer
        {
            get
            {
                // Reads the same WalkAwayLockTimer setting whose lock flag LockTimerLocked caches;
                // exceptions reach the caller.
                return (int)GetSettingValue("IProximitySensor.WalkAwayLockTimer");
            }
            set
            {
                try
                {
                    Result result = SetSettingValue("IProximitySensor.WalkAwayLockTimer", value);

                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public bool LockTimerLocked
        {
            get
            {
                // Cached when InitValues ran and not refreshed here; LockTimerLockedFromSettings
                // gives the current value.
                return this._lockTimerLocked;
            }
        }

        public bool LockTimerLockedFromSettings
        {
            get
            {
                try
                {
                    // Queries the store on each read; failures are logged and reported as
                    // unlocked.
                    return this.GetSettingLocked("IProximitySensor.WalkAwayLockTimer");
                }
                catch (Exception e)
                {
                    _Logger.Error("Proximity : Error in getting LockTimerLockedFromSettings : ", e);
                    return false;
                }
            }
        }

        public bool WakeOnApproach
        {
            get
            {
                try
                {
                    return (bool)GetSettingValue("IProximitySensor.WakeOnApproach");
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
            set
            {
                try
                {
                    Result result = SetSettingValue("IProximitySensor.WakeOnApproach", value);
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }

        
        public bool WakeOnApproachLocked
        {
            get
            {
                try
                {
                    // Doesn't require refreshing as settings name is same as before
                    return GetSettingLocked("IProximitySensor.WakeOnApproach");
                }
                catch (Exception)
                {
                    //Old version of core services do not support this setting
                    return false;
                }
            }
        }

        public bool EnableWithExternalMonitor
        {
            get
            {
                try
                {
                    return (bool)GetSettingValue("IProximitySensor.EnableWithExternalMonitor");
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
            set
            {
                try
                {
                    Result result = SetSettingValue("IProximitySensor.EnableWithExternalMonitor", value);
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        this._proximityPluginFailed = true;
                    }
                }
                catch (Exception)
                {
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public bool EnableWithExternalMonitorLocked
        {
            get
            {
                try
                {
                    //Refreshing is not required as this is a model and not the plugin settings
                    return this.GetSettingLocked("IProximitySensor.EnableWithExternalMonitor");
                }
                catch (Exception)
                {
                    //Old version of core services do not support this setting
                    return false;
                }
            }
        }

        public bool EnableWithCameraBasedDetection
        {
            get
            {
                try
                {
                    // On a platform that IsCVFPlatform rejects, the setting is not read and the
                    // getter returns false; IsCVFPlatform itself also returns false on error.
                    if(!this.IsCVFPlatform())
                    {
                        return false;
                    }
                    return (bool)GetSettingValue("IProximitySensor.CameraBasedDetection");
                }
                catch (Exception e)
                {
                    _Logger.Error("Proximity: GetSettingValue raised on exception for the setting IProximitySensor.CameraBasedDetection.", e);
                    throw; //As we have configured to think it is always available
                }
            }
            set
            {
                try
                {
                    // Non-CVF platforms reject writes with NotSupportedException; like the other
                    // errors in this setter, it is logged by the catch below and rethrown.
                    if (!this.IsCVFPlatform()) {
                          _Logger.Error("Trying to set CameraDetection on the platform which is not supported");
                          throw new NotSupportedException("CameraDetection is not supported");
                     }
                    Result result = SetSettingValue("IProximitySensor.CameraBasedDetection", value);
                    // Unlike the other setters, a cancel or fail result is raised as an
                    // InvalidOperationException naming the fail code or "Canceled", and
                    // ProximityPluginFailed is not set.
                    if (result is CancelChangeResult || result is FailResult)
                    {
                        String failMessage;
                        if(result is FailResult){
                              failMessage = string.Format("code: {0}",((FailResult)result).Code);
                        } else {
                              failMessage = string.Format("Canceled");
                        }
                        throw new InvalidOperationException("Proximity: Failed to set IProximitySensor.CameraBasedDetection, " + failMessage +".");
                    }
                    // Only turning detection on marks the presence sticky banner and the presence
                    // FTUE suggestion as displayed; turning it off changes neither.
                    if(value){
                         StickyBannerHelper.SetStatus(StickyBannerId.Presence, DisplayableElementStatus.Displayed);
                         SuggestionHelper.SetStatus(SuggestionId.PresenceImprovementsFTUE, DisplayableElementStatus.Displayed);
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error("Proximity: SetSettingValue raised on exception for the setting IProximitySensor.CameraBasedDetection.", e);
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public bool EnableWithCameraBasedDetectionLocked
        {
            get
            {
                // Short-circuits, so on non-CVF platforms the lock is not queried and false is
                // returned; any exception also gives false.
                try
                {
                    //Refreshing is not required as this is a model and not the plugin settings
                     return this.IsCVFPlatform() && this.GetSettingLocked("IProximitySensor.CameraBasedDetection");
                }
                catch (Exception e)
                {
                    _Logger.Error("Failed to getEnableWithCameraBasedDetectionLocked", e);
                    return false;
                }
            }
        }

        protected override string StateSettingName
        {
            get
            {
                return "IProximitySensor.State";
            }
        }

        public void SetOnBoardingFlag(bool flagStatus)
        {
            try
            {
                // Errors are logged and swallowed, so callers get no sign that the onboarding
                // status was not stored.
                ProximitySensor.SetOnboardingCompletionStatus(flagStatus);
            }
            catch (Exception e)
            {
                _Logger.Error("Proximity: SetOnBoardingFlag raised an exception.", e);
            }
        }

        public bool IsCVFPlatform()
        {
            try
            {
                // Asks the sensor contract on every call. A contract error is logged and treated
                // as not CVF, which makes the camera detection getter return false and its setter
                // throw NotSupportedException.
                return ProximitySensor.IsCVFPlatform();
            }
            catch (Exception ex)
            {
                _Logger.Error("Proximity: IsCVFPlatform raised an exception.\n" + ex.ToString());
                return false;
            }

        }
    }
}
