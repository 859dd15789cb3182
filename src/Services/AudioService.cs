/*
 * Exposes the audio settings (3D audio, environment, jack notification, auto-mute) as typed
 * properties over the settings helpers inherited from BaseCoreService. Each setting is paired with
 * a Locked flag read from that setting's metadata. Reads go through GetSettingValue with a
 * default. Because IsSettingsAvailable is tied to IsDriverNotFound, a missing codec driver package
 * makes those reads return the default without touching the settings store. Driver state and the
 * auto-mute feature list come from an IAudio contract that is created once and shared through a
 * static field.
 */
using System;
using System.Linq;
using RalveZa.Contract.Audio;
using RalveZa.Contract.Common;
using Torritix.Asimov.Logger;
using RalveZa.UI.Strings;
using RalveZa.Contract;
using RalveZa.UI.Models;
using static RalveZa.Contract.Settings.SettingsChangeResultEx;

namespace RalveZa.UI.Services
{
    public class AudioService : BaseCoreService
    {
        /// <summary>
        /// Backing field for the Audio property; it is static, so one contract instance serves
        /// every AudioService.
        /// </summary>
        static IAudio _audio = null;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AudioService));

        public override string Name
        {
            get
            {
                return "Audio";
            }
        }

        public override string DisplayName
        {
            get
            {
                return Resources.Audio_Title;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.Audio_Description;
            }
        }

        protected override string StateSettingName
        {
            get
            {
                return "IAudio.State";
            }
        }

        // 3D Audio
        public bool Audio3D
        {
            get
            {
                // A null setting value casts to a null bool? and becomes false; when
                // IsSettingsAvailable is false, GetSettingValue returns the false default
                // directly.
                return (bool?)GetSettingValue("IAudio.Audio3D", false) ?? false;
            }
            set
            {
                SetSettingValue("IAudio.Audio3D", value);
            }
        }

        public bool Audio3DLocked
        {
            get
            {
                // GetSettingLocked rethrows when the item cannot be read; the failure is logged
                // here and reported as unlocked, so callers never see the exception.
                try
                {
                    return this.GetSettingLocked("IAudio.Audio3D");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: Audio3DLocked get failed", e);
                    return false;
                }
            }
        }

        public AudioEnvironment AudioEnvironment
        {
            get
            {
                AudioEnvironment audioEnv;
                // The stored value is read back as text and parsed, matching the setter, which
                // stores value.ToString(). For example, a stored "QuietRoom" parses to
                // AudioEnvironment.QuietRoom, while a string Enum.TryParse cannot read falls back
                // to QuietRoom.
                if (!Enum.TryParse(GetSettingValue("IAudio.Environment", AudioEnvironment.QuietRoom).ToString(), out audioEnv))
                    return AudioEnvironment.QuietRoom;

                return audioEnv;
            }
            set
            {
                SetSettingValue("IAudio.Environment", value.ToString());
            }
        }

        public bool AudioEnvironmentLocked
        {
            get
            {
                try
                {
                    return this.GetSettingLocked("IAudio.Environment");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: AudioEnvironmentLocked get failed", e);
                    return false;
                }
            }
        }

        public bool IsNxosEnabled
        {
            get
            {
                return (bool?)this.GetSettingValue("IAudio.IsNXOSEnabled", false) ?? false;
            }
        }
        
        public override bool IsSettingsAvailable
        {
            get
            {
                // Every GetSettingValue call with a non-null default and every GetSettingLocked
                // call consults this, so each of those reads first queries the plugin state
                // through IsDriverNotFound.
                return !this.IsDriverNotFound;
            }
        }

        // JackNotification
        public bool JackNotification
        {
            get
            {
                return (bool?)GetSettingValue("IAudio.JackNotification", false) ?? false;
            }
            set
            {
                SetSettingValue("IAudio.JackNotification", value);
            }
        }

        public bool JackNotificationLocked
        {
            get
            {
                try
                {
                    return GetSettingLocked("IAudio.JackNotification");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: JackNotificationLocked get failed", e);
                    return false;
                }
            }
        }

        // AutoMute
        public bool IsSupportAutoMuteFeature
        {
            get
            {
                try
                {
                    var featuresList = Audio.GetAudioSupportedFeaturesList();
                    // Counts exact, case-sensitive matches of "AutoMute", and any non-zero count
                    // means supported. Any exception, including a non-string entry failing
                    // Cast<string>, reports false.
                    var count = featuresList.Cast<string>().Where(feature => feature.Equals("AutoMute")).Count();
                    var ret = count != 0;
                    _Logger.Info($"Audio: IsSupportAutoMuteFeature Supported features list: {string.Join("|", featuresList)}, IsSupport: {ret}");
                    return ret;
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: IsSupportAutoMuteFeature get failed", e);
                    return false;
                }
            }
        }

        public bool AutoMuteEnabled
        {
            get
            {
                return (bool?)GetSettingValue("IAudio.AutoMute", false) ?? false;
            }
            set
            {
                SetSettingValue("IAudio.AutoMute", value);
            }
        }

        public bool AutoMuteLocked
        {
            get
            {
                try
                {
                    return GetSettingLocked("IAudio.AutoMute");
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: AutoMuteLocked get failed", e);
                    return false;
                }
            }
        }

        public bool IsDriverNotFound
        {
            get
            {
                try
                {
                    // Queried fresh on every read, so the result follows the current plugin state
                    // rather than a cached one.
                    var pluginState = ((IContract)Audio).GetPluginState();
                    _Logger.Info($"Audio: IsDriverNotFound: Plugin state info {pluginState}");
                    // True only when the plugin is enabled but its dependency failed with
                    // CodecNeedsDriverPackage. A null state, any other state or any other fail
                    // code gives false. A state object that is not a
                    // DependencyFailurePluginStateInfo fails the cast and lands in the catch,
                    // which also returns false.
                    if((null != pluginState)
                       && (pluginState.State == PluginState.EnabledButDependencyFailed)
                       && (((DependencyFailurePluginStateInfo)pluginState).FailCode == DependencyFailCode.CodecNeedsDriverPackage)
                       )
                        return true;

                    return false;
                }
                catch (Exception e)
                {
                    _Logger.Error("Audio: IsDriverNotFound get failed", e);
                    return false;
                }
            }
        }

        private static IAudio Audio
        {
            get
            {
                // Created on first access from the shared TheDoClient; later accesses reuse it.
                if (_audio == null)
                {
                    _audio = TheDoClient.Create<IAudio>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion));
                }
                return _audio;
            }
        }
    }
}
