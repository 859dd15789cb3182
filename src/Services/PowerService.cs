/*
 * Presents the IBatteryExtender.State and IDynamicCharge.State settings as one power feature with
 * a combined on/off state and a control for each setting. The two Check methods read each
 * setting's value and lock into cached fields and turn failures into a status. InitValues and the
 * IsAvailable getter run those checks, and the IsEnabled, DynamicChargeEnabled and StateLocked
 * members then work from the cached statuses and flags. Setter exceptions are logged and
 * swallowed, so the cached flags keep their last known values.
 */
using Torritix.Asimov.Logger;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Fault;
using RalveZa.UI.Models;
using RalveZa.UI.Strings;
using System;
using System.ServiceModel;


namespace RalveZa.UI.Services
{
    public class PowerService : BaseCoreService
    {
        #region Static

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerService));

        #endregion

        #region Fields

        private bool _adaptiveBatteryPluginAvailability;
        private DynamicChargeStatus _dynamicChargePluginStatus;
        private AdaptiveBatteryStatus _adaptiveBatteryPluginStatus;
        /// <summary>
        /// True when either feature is enabled; recomputed by InitValues, by the IsAvailable getter
        /// past its early return, and after changes made through the setters.
        /// </summary>
        private bool _isEnabled;

        private bool _adaptiveBatteryEnabled;
        private bool _adaptiveBatteryLocked;
        private bool _dynamicChargeEnabled;
        private bool _dynamicChargeLocked;
        private bool _isDynamicChargeInSoftDependencyFailure;
        private bool _isDynamicChargeControlDisabled;
        private string _dynamicChargeFailureInfoText;
        
        #endregion

        #region Properties

        override public string Name
        {
            get { return "Power"; }
        }

        override public string DisplayName
        {
            get { return Resources.SmartPower_Title; }
        }

        override public string Description
        {
            get { return Resources.Power_Description; }
        }

        public bool AdaptiveBatteryPluginAvailability
        {
            get { return _adaptiveBatteryPluginAvailability; }
            set { _adaptiveBatteryPluginAvailability = value; }
        }

        public DynamicChargeStatus DynamicChargePluginStatus
        {
            get { return _dynamicChargePluginStatus; }
            set { _dynamicChargePluginStatus = value; }
        }

        public AdaptiveBatteryStatus AdaptiveBatteryPluginStatus
        {
            get { return _adaptiveBatteryPluginStatus; }
            set { _adaptiveBatteryPluginStatus = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The status checks must run before _isEnabled is computed, because they fill the two
        /// enabled flags it reads. Both checks also catch their own failures.
        /// </summary>
        public override void InitValues()
        {
            try
            {
                _dynamicChargeFailureInfoText = string.Empty;
                _isDynamicChargeInSoftDependencyFailure = false;
                _adaptiveBatteryPluginStatus = CheckAdaptiveBatteryPluginAvailable();
                _dynamicChargePluginStatus = CheckDynamicChargePluginAvailable();
                _isEnabled = _adaptiveBatteryEnabled || _dynamicChargeEnabled;
            }
            catch { }
        }

        /// <summary>
        /// Reads the value and then the lock. Any exception, including a value that is not a bool,
        /// clears both flags and gives SoftDependencyFailure; success gives Normal.
        /// </summary>
        private AdaptiveBatteryStatus CheckAdaptiveBatteryPluginAvailable()
        {
            try
            {
                _adaptiveBatteryEnabled = (bool)GetSettingValue("IBatteryExtender.State");
                _adaptiveBatteryLocked = GetSettingLocked("IBatteryExtender.State");
            }
            catch (Exception ex)
            {
                _adaptiveBatteryEnabled = false;
                _adaptiveBatteryLocked = false;
                _Logger.Info("IsAvailable BatteryExtender.State is not available");
                return AdaptiveBatteryStatus.SoftDependencyFailure;
            }
            _Logger.Info("IsAvailable BatteryExtender.State is available");
            return AdaptiveBatteryStatus.Normal;



        }

        private DynamicChargeStatus CheckDynamicChargePluginAvailable()
        {
            // These fields are reset first so failure text or the soft-failure flag from an
            // earlier call does not survive a later successful read.
            _isDynamicChargeInSoftDependencyFailure = false;
            _dynamicChargeFailureInfoText = string.Empty;
            try
            {
                _dynamicChargeEnabled = (bool)GetSettingValue("IDynamicCharge.State");
                _dynamicChargeLocked = GetSettingLocked("IDynamicCharge.State");
            }
            catch (FaultException<DependencyFailurePluginStateDetail> ex)
            {

                // The fault's fail code picks the status. The three listed codes are soft
                // failures, each with its own info text and status, and any other code becomes
                // DependencyFailure.
                var dependencyFailure = ex.Detail;
                var code = dependencyFailure.FailCode;
                var state = dependencyFailure.State;

                _dynamicChargeEnabled = false;
                _dynamicChargeLocked = false;

                if( code == RalveZa.Contract.Common.DependencyFailCode.DynamicCharge_LclBatteryFailure)
                {
                    _isDynamicChargeInSoftDependencyFailure = true;
                    _dynamicChargeFailureInfoText = Resources.Power_DynamicCharge_Info_LCLBattery;
                    _Logger.Info("IsAvailable DynamicCharge.State is SoftDependencyFailure for Lcl Battery");
                    return DynamicChargeStatus.LclBattery;
                }
                else if (code == RalveZa.Contract.Common.DependencyFailCode.DynamicCharge_CustomChargeModeAlreadySetFailure)
                {
                    _isDynamicChargeInSoftDependencyFailure = true;
                    _dynamicChargeFailureInfoText = Resources.Power_DynamicCharge_Info_CustomChargeMode;
                    _Logger.Info("IsAvailable DynamicCharge.State is SoftDependencyFailure for Custom Charge Mode being set.");
                    return DynamicChargeStatus.CustomChargeMode;
                }
                else if (code == RalveZa.Contract.Common.DependencyFailCode.DynamicCharge_StandardChargingModeFailure)
                {
                    _isDynamicChargeInSoftDependencyFailure = true;
                    _dynamicChargeFailureInfoText = Resources.Power_DynamicCharge_Info_AdvancedChargeMode;
                    _Logger.Info("IsAvailable DynamicCharge.State is SoftDependencyFailure for Advanced Charge Mode being set.");
                    return DynamicChargeStatus.AdvancedChargeMode;
                }
                else
                { 
                    // For this code the soft-failure flag stays false and the info text stays
                    // empty; only the reported plugin state is logged.
                    _Logger.Info(String.Format("IsAvailable DynamicCharge.State is {0}",state));
                    return DynamicChargeStatus.DependencyFailure;
                }
            }
            catch
            {
                // Any other exception, a failed cast included, is treated as a plain
                // DependencyFailure.
                _dynamicChargeEnabled = false;
                _dynamicChargeLocked = false;
                _Logger.Info("IsAvailable DynamicCharge.State is SoftDependencyFailure");
                return DynamicChargeStatus.DependencyFailure;
            }
            _Logger.Info("IsAvailable DynamicCharge.State is Normal");
            return DynamicChargeStatus.Normal;

        }


        /// <summary>
        /// Re-reads both settings on every call, so reading this property also refreshes the cached
        /// statuses, flags and info text. Returns false when neither plugin is Normal. Otherwise
        /// the feature is available when something is enabled or when it is not locked out. For
        /// example, both Normal, both locked and both disabled gives false, while the same with the
        /// battery enabled gives true.
        /// </summary>
        override public bool IsAvailable
        {
            get
            {
                var isAvailable = false;
                var isLockedOut = false;
                _adaptiveBatteryPluginStatus = CheckAdaptiveBatteryPluginAvailable();
                _dynamicChargePluginStatus = CheckDynamicChargePluginAvailable();
                // if there is no plugins that are working then return false
                if( (_dynamicChargePluginStatus != Models.DynamicChargeStatus.Normal) && 
                    (_adaptiveBatteryPluginStatus != Models.AdaptiveBatteryStatus.Normal))
                {
                    return false;
                }

                isLockedOut = IsLockedout_helperfn();


                _isEnabled = (_adaptiveBatteryEnabled || _dynamicChargeEnabled);
                isAvailable = (_isEnabled || !isLockedOut);

                _Logger.Info(String.Format("IsAvailable {0} {1}",StateSettingName,isAvailable));
                return isAvailable;
            }
        }

        override public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                try
                {
                    
                    // adaptive Battery control algorithm
                    /* These facts *are* true for Discrete features: Battery-life & DynamicCharge
                        They currently operate in virtual lock-step
                    */
                    /* fact #0:  Global state is the compilation of all downstream discretes.
                       fact #1:  Discretes share the same interface idea. 
                       fact #2:  In UI, when global was OFF it was initted w/ downstream discretes.
                       fact #3:  UI, as such, when Global was OFF, would flip global ON and set all downstream discretes ON.
                       fact #4:  UI, when Global was ON, would perform the obvious - turn OFF all discretes for global OFF.

                       fact #5:  UI, with Singular feature, would simply enable/disable Global state.
                    */

                    if ( _dynamicChargePluginStatus != Models.DynamicChargeStatus.Normal)
                    {                       
                        // Locks are re-read first because the helper skips locked features. When
                        // dynamic charge is not Normal, only the battery setting is touched, and
                        // only if it differs from the requested value.
                        _adaptiveBatteryLocked = GetSettingLocked("IBatteryExtender.State");
                        if (value ^ _adaptiveBatteryEnabled)//apply for singular toggle
                            IsEnabled_helperfn(value,true);
                    }
                    else
                    {
                        _adaptiveBatteryLocked = GetSettingLocked("IBatteryExtender.State");
                        _dynamicChargeLocked = GetSettingLocked("IDynamicCharge.State");

                        // Turning on acts only when both features are off, and then tries to
                        // enable both. Battery on with dynamic charge off is left unchanged.
                        if (value)
                        {
                            if (!_adaptiveBatteryEnabled && !_dynamicChargeEnabled)
                                IsEnabled_helperfn(true);      // enable both
                        }
                        else
                        {
                            // Turning off tries to disable each feature but skips locked ones, so
                            // a locked feature can keep the combined state on.
                            IsEnabled_helperfn(value);     // disable both where not locked
                        }                      
                    }

                    // set power plug-in IsEnabled state
                   
                    if (_dynamicChargeEnabled || _adaptiveBatteryEnabled)
                    {
                        _isEnabled = true;
                    }
                    else
                    {
                        _isEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    // Whatever the helper set before the exception stays in the cached flags.
                    _Logger.Error("PowerService : IsEnabled set threw exception");
                    _Logger.Debug("PowerService : IsEnabled set", ex);
                }

            }
        }

        /// <summary>
        /// The XOR means a setting is written only when the request differs from its cached value,
        /// and a locked feature is never written. Each cached flag changes only when
        /// SettingsChangeResultEx reports success, so a refused write keeps the old value.
        /// </summary>
        private void IsEnabled_helperfn(bool value,bool AdaptiveBatteryOnly = false)
        {         
            // set adaptive battery if needed   
            if ((value ^ _adaptiveBatteryEnabled) && !(_adaptiveBatteryLocked))
            {
                if (SettingsChangeResultEx.IsSucceeded(SetSettingValue("IBatteryExtender.State", value)))
                    _adaptiveBatteryEnabled = value;
            }

            if (AdaptiveBatteryOnly)//avoid if adaptive battery and dynamic charging are switch options.
                return;

            // set dynamic charge if needed
            if ((value ^ _dynamicChargeEnabled) && !(_dynamicChargeLocked))
            {
                if (SettingsChangeResultEx.IsSucceeded(SetSettingValue("IDynamicCharge.State", value)))
                    _dynamicChargeEnabled = value;
            }
        }

        /// <summary>
        /// True when no working feature can be changed: the working feature is locked while the
        /// other has failed, or both are locked. A failed feature's lock was cleared by its check.
        /// For example, dynamic charge in LclBattery failure with the battery locked gives true.
        /// </summary>
        private bool IsLockedout_helperfn()
        {
            var isLockedOut = false;
            // determine if plugins' global state is locked
            if (((_dynamicChargePluginStatus != Models.DynamicChargeStatus.Normal) && _adaptiveBatteryLocked)
                || ((_adaptiveBatteryPluginStatus != Models.AdaptiveBatteryStatus.Normal) && _dynamicChargeLocked)
                || (_dynamicChargeLocked && _adaptiveBatteryLocked))
            {
                isLockedOut = true;
            }
            return isLockedOut;
        }


        /// <summary>
        /// Uses the cached statuses and locks without re-reading the settings, so it reflects
        /// whatever the last InitValues, IsAvailable or IsEnabled call stored.
        /// </summary>
        override public bool StateLocked
        {
            get
            {
                return IsLockedout_helperfn();               
            }
        }


        public bool AdaptiveBatteryEnabled
        {
            get { return _adaptiveBatteryEnabled; }
            set
            {
                try
                {
                    // Writes the battery setting without checking its lock or plugin status,
                    // unlike DynamicChargeEnabled. The cached flag and the combined state change
                    // only on a successful write.
                    if (SettingsChangeResultEx.IsSucceeded(SetSettingValue("IBatteryExtender.State", value)))
                    {
                        _adaptiveBatteryEnabled = value;
                        _isEnabled = _adaptiveBatteryEnabled || _dynamicChargeEnabled;
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Debug("PowerService : AdaptiveBatteryEnabled set", ex);
                    _Logger.Error("PowerService : AdaptiveBatteryEnabled set threw exception");
                }


            }
        }

        public bool AdaptiveBatteryLocked
        {
            get { return _adaptiveBatteryLocked; }
        }


        public bool DynamicChargeEnabled
        {
            get { return _dynamicChargeEnabled; }
            set
            {

                try
                {

                    
                    // only attempt to set the state if is failure free.
                    if(_dynamicChargePluginStatus == DynamicChargeStatus.Normal)
                    {
                        // Only a Normal status allows the write. Any failure status leaves the
                        // value and the combined state unchanged and only logs the status.
                        if (SettingsChangeResultEx.IsSucceeded(SetSettingValue("IDynamicCharge.State", value)))
                        {
                            _dynamicChargeEnabled = value;
                            _isEnabled = _adaptiveBatteryEnabled || _dynamicChargeEnabled;
                        }
                    }
                    else
                    {
                        _Logger.Info(String.Format("PowerService: DynamicCharge cannot be changed, status {0}", _dynamicChargePluginStatus));
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Debug("PowerService : DynamicChargeEnabled set", ex);
                    _Logger.Error("PowerService : DynamicChargeEnabled set threw exception");
                }


            }
        }
        public bool DynamicChargeLocked
        {
            get { return _dynamicChargeLocked; }
        }
        public bool IsDynamicChargeInSoftDependencyFailure
        {
            get { return _isDynamicChargeInSoftDependencyFailure; }
        }
        /// <summary>
        /// True during one of the three soft failures, or while the setting is locked.
        /// </summary>
        public bool IsDynamicChargeControlDisabled
        {
            get { return _isDynamicChargeInSoftDependencyFailure || _dynamicChargeLocked; }
        }
        /// <summary>
        /// Empty unless the last dynamic charge check hit one of the three soft-failure codes; then
        /// it holds that code's resource text.
        /// </summary>
        public string DynamicChargeFailureInfoText
        {
            get { return _dynamicChargeFailureInfoText; }
        }
        #endregion
    }
}
