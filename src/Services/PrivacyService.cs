/*
 * Wraps the privacy plugin for the UI. It reports whether camera or microphone privacy and Safe
 * Screen are supported, and it reads and writes the privacy-notification setting and its lock
 * state. Each value is fetched once and cached in a nullable field on the instance, while the
 * plugin proxy itself is static and shared. Read failures are logged and answered with fixed
 * fallbacks rather than thrown.
 */
using System;
using Torritix.Asimov.Logger;
using RalveZa.Contract;
using RalveZa.Contract.Privacy;
using RalveZa.Contract.Settings;

using RalveZa.UI.Strings;
using RalveZa.UI.Models;

namespace RalveZa.UI.Services
{
    public class PrivacyService : BaseCoreService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PrivacyService));
        private static IPrivacy _Privacy = null;
        /// <summary>
        /// Members use Privacy without a null check, so a null proxy surfaces as an exception that
        /// the surrounding catch logs.
        /// </summary>
        private static IPrivacy Privacy => _Privacy ?? (_Privacy = TheDoClient.Create<IPrivacy>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion)));        

        public override string Name => "Privacy";

        /// <summary>
        /// Short-circuit evaluation means Safe Screen support is only queried when camera or
        /// microphone privacy is unsupported.
        /// </summary>
        public override bool IsAvailable => IsCameraOrMicrophonePrivacySupported || IsSafeScreenSupported;

        private bool? _IsCameraOrMicrophonePrivacySupported = null;
        /// <summary>
        /// Property indicates availability of camera or microphone privacy features
        /// </summary>
        public bool IsCameraOrMicrophonePrivacySupported
        {
            get
            {
                try
                {
                    // Only a successful answer is cached. After an exception the field stays null,
                    // so the next read asks the plugin again.
                    return (bool)(_IsCameraOrMicrophonePrivacySupported ?? (_IsCameraOrMicrophonePrivacySupported = Privacy.IsCameraOrMicrophonePrivacySupported()));
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{Name}: IsCameraOrMicrophonePrivacySupported raised on exception.", ex);
                }

                return false;
            }
        }

        private bool? _IsSafeScreenSupported = null;
        /// <summary>
        /// Property indicates availability of Safe Screen features.
        /// </summary>
        public bool IsSafeScreenSupported
        {
            get
            {
                try
                {
                    return (bool)(_IsSafeScreenSupported ?? (_IsSafeScreenSupported = Privacy.IsSafeScreenSupported()));
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{Name}: IsSafeScreenSupported raised on exception.", ex);
                }

                return false;
            }
        }

        private bool? _EnablePrivacyNotifications = null;
        public bool EnablePrivacyNotifications
        {
            get
            {
                try
                {
                    // The object from GetSettingValue is cast to bool, and a non-bool value throws
                    // here and leads to the fallback below.
                    return (bool)(_EnablePrivacyNotifications ?? (_EnablePrivacyNotifications = (bool)GetSettingValue("IPrivacy.EnablePrivacyNotifications")));
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{Name}: GetSettingValue raised on exception for the setting IPrivacy.EnablePrivacyNotifications", ex);
                }

                // If the setting cannot be read, notifications are reported as enabled.
                return true;
            }
            set
            {
                try
                {
                    // The cache is updated only when the change result reports success, so a
                    // rejected change leaves the previously cached value in place.
                    if (SettingsChangeResultEx.IsSucceeded(SetSettingValue("IPrivacy.EnablePrivacyNotifications", value)))
                        _EnablePrivacyNotifications = value;
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{Name}: SetSettingValue raised on exception for the setting IPrivacy.EnablePrivacyNotifications", ex);
                    // Unlike the getters, a write exception is rethrown after logging, so the
                    // caller sees the failure.
                    throw;
                }
            }
        }

        private bool? _EnablePrivacyNotificationsLocked = null;
        public bool EnablePrivacyNotificationsLocked
        {
            get
            {
                try
                {
                    return (bool)(_EnablePrivacyNotificationsLocked ?? (_EnablePrivacyNotificationsLocked = GetSettingLocked("IPrivacy.EnablePrivacyNotifications")));
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{Name}: GetSettingLocked raised on exception for the setting IPrivacy.EnablePrivacyNotifications", ex);
                }

                // An unreadable lock state is reported as locked. Like the value itself, the lock
                // flag is cached after the first successful read.
                return true;
            }
        }
    }
}
