/*
 * Base for the UI's feature services: it holds the shared, lazily created client and settings
 * contract, and gives subclasses typed access to named settings through GetSettingValue,
 * SetSettingValue and GetSettingLocked. Each subclass names its on/off setting through
 * StateSettingName. The enabled and locked values of that setting are cached per instance by
 * InitValues and IsAvailable, then served by IsEnabled and StateLocked. Subclasses can override
 * IsSettingsAvailable so that reads with a default fall back to it and lock checks report
 * unlocked.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.Client;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using System;
using ILog = Torritix.Asimov.Logger.ILog;
using LogManager = Torritix.Asimov.Logger.LogManager;

namespace RalveZa.UI.Services
{
    public abstract class BaseCoreService
    {
        /// <summary>
        /// Cached value of the StateSettingName setting; refreshed only by InitValues, IsAvailable
        /// and a successful IsEnabled set.
        /// </summary>
        bool _isEnabled;
        /// <summary>
        /// Cached lock flag of the StateSettingName setting, refreshed by InitValues and
        /// IsAvailable.
        /// </summary>
        bool _stateLocked;
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BaseCoreService));
        static RalveZaClient _theDoClient = null;
        static ISettings _theDoSettings = null;

        public virtual string Name
        {
            get;
        }

        public virtual string DisplayName
        {
            get;
        }

        public virtual string Description
        {
            get;
        }

        public virtual void InitValues()
        {
            try
            {
                // The unchecked bool cast throws when the stored value is missing or not a bool.
                // The catch only logs, so both cached fields keep their previous values (false on
                // a new instance), and if the first read fails the lock flag is not read at all.
                this._isEnabled = (bool)this.GetSettingValue(StateSettingName);
                this._stateLocked = this.GetSettingLocked(StateSettingName);
            }
            catch (Exception e)
            {
                _Logger.Error("InitValues: failed to get the setting " + StateSettingName + ".", e);
            }
        }

        public virtual bool IsAvailable
        {
            get
            {
                bool isAvailable = false;
                try
                {
                    //Refresh the state in class from TT
                    this._isEnabled = (bool)this.GetSettingValue(StateSettingName);
                    this._stateLocked = this.GetSettingLocked(StateSettingName);
                    // Available when enabled, or when disabled but not locked. For example,
                    // enabled=false with locked=true gives false, enabled=false with locked=false
                    // gives true, and enabled=true gives true whatever the lock.
                    isAvailable = this._isEnabled || !this._stateLocked;
                }
                //Incase of exception to Get Available Settings, keeping IsEnabled to false
                catch (Exception e)
                {
                    _Logger.Info("isAvailable: GetSettingValue raised on exception for the setting " + StateSettingName + ".");
                    _Logger.Debug("isAvailable: Unexpected error.", e);
                    isAvailable = false;
                    // Any read failure reports unavailable and clears both cached values, so
                    // IsEnabled and StateLocked then return false.
                    this._isEnabled = false;
                    this._stateLocked = false;
                }
                _Logger.Info(string.Format("IsAvailable {0} {1}", StateSettingName, isAvailable));
                return isAvailable;
            }
        }

        public virtual bool IsEnabled
        {
            get
            {
                // Returns the cached value without querying the settings store; InitValues or
                // IsAvailable must run first to refresh it.
                return _isEnabled;
            }

            set
            {
                try
                {
                    //Incase of exception to Set Setting value, keep IsEnabled unchanged
                    Result result = SetSettingValue(StateSettingName, value);
                    // The cache changes only on a successful result, so a failed or cancelled
                    // change leaves IsEnabled at its old value. SetSettingValue turns exceptions
                    // into a failure result, so most errors end up here rather than in the catch.
                    if (SettingsChangeResultEx.IsSucceeded(result))
                    {
                        this._isEnabled = value;
                    }
                    _Logger.Info("Proximity: SetSettingValue returns Type: " + result.GetType().ToString() + " for " + this.StateSettingName + ".");
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public virtual bool StateLocked
        {
            get
            {
                return this._stateLocked;
            }
        }

        public static RalveZaClient TheDoClient
        {
            get
            {
                if (_theDoClient == null)
                {
                    // Created once on first access and shared by every service subclass through
                    // this static field.
                    _theDoClient = new RalveZaClient("CommandRouter", true);
                }

                return _theDoClient;
            }
        }

        public static ISettings TheDoSettings
        {
            get
            {
                if (_theDoSettings == null)
                {
                    // Built on the shared client; the subclasses create their own feature
                    // contracts from TheDoClient the same way.
                    _theDoSettings = TheDoClient.Create<ISettings>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion));
                }

                return _theDoSettings;
            }
        }

        protected virtual string StateSettingName
        {
            get;
        }

        /// <summary>
        /// By default there are no new features, and the setter discards its value, so subclasses
        /// that do not override it ignore writes.
        /// </summary>
        public virtual bool HasNewFeatures
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool IsSettingsAvailable
        {
            get
            {
                return true;
            }
        }

        protected object GetSettingValue(string settingName, object defaultValue = null)
        {
            try
            {
                _Logger.Debug("GetSettingValue---" + settingName);
                // A null default means the caller wants the stored value regardless, so the store
                // is queried even when IsSettingsAvailable is false. For example, with settings
                // unavailable, defaultValue false returns false untouched while defaultValue null
                // still calls GetValue.
                if (this.IsSettingsAvailable || defaultValue == null)
                {
                    return TheDoSettings.GetValue(new SettingsName(settingName));
                }
                else
                {
                    return defaultValue;
                }
            }
            catch (Exception)
            {
                _Logger.Error("Exception to Get setting: " + settingName);
                // Exceptions are logged with the setting name and rethrown unchanged to the
                // caller.
                throw;
            }
        }
        
        protected Result SetSettingValue(string settingName, object settingValue)
        {
            try
            {
                return TheDoSettings.SetValue(new SettingsName(settingName), settingValue);
            }
            catch (Exception e)
            {
                _Logger.Error("Exception to Set setting: " + settingName);
                _Logger.Debug(e.Message ?? "");
                // The failure is shown to the user by publishing "GenericErrorMsg" on the UI
                // thread when an event aggregator is registered. The method then returns a failure
                // result carrying the exception message instead of throwing.
                var eventAggregator = IoC.Get<IEventAggregator>();
                if (eventAggregator == null)
                {
                   //continue with event aggregator set to null and subsequently return failed result.
                }
                else
                {
                    eventAggregator.PublishOnUIThread("GenericErrorMsg");
                }
                return SettingsChangeResult.Fail(FailCode.ToastServicesNotRunning, new DisplayableValue<string>(e.Message));
            }
        }

        protected bool GetSettingLocked(string settingName)
        {
            try
            {
                // When a subclass marks settings unavailable, every setting reports unlocked
                // without a call to the store.
                if (IsSettingsAvailable)
                {
                    SettingsItem settingItem = TheDoSettings.GetItem(new SettingsName(settingName));
                    if (settingItem == null)
                    {
                        _Logger.Error("Could not obtain the setting from core: " + settingName + ".");
                        // A missing item is treated as an error rather than as unlocked: it is
                        // thrown, logged again by the catch below and rethrown to the caller.
                        throw new Exception("Could not obtain the setting from core: " + settingName + ".");
                    }
                    return settingItem.Metadata.IsLocked;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                _Logger.Error("Exception to get setting from core: " + settingName + ".");
                throw;
            }
        }


    }
}
