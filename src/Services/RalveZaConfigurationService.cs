using RalveZa.Contract;
using RalveZa.Contract.RalveZaConfiguration;
using RalveZa.Contract.Settings;
using RalveZa.UI.Strings;
using System;

namespace RalveZa.UI.Services
{
    using Torritix.Asimov.Logger;
    /// <summary>
    /// Class to manage the communication with RalveZaConfiguration plugin.
    /// </summary>
    public class RalveZaConfigurationService : BaseCoreService
    {
        /// <summary>
        /// Shared by every caller; all members are static.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(RalveZaConfigurationService));
        private static IRalveZaConfiguration _ralveZaConfiguration = null;

        /// <summary>
        /// Created on first use and then reused. If Create throws, nothing is stored and the next
        /// access tries again.
        /// </summary>
        private static IRalveZaConfiguration RalveZaConfiguration => _ralveZaConfiguration ?? (_ralveZaConfiguration = TheDoClient.Create<IRalveZaConfiguration>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion)));
        

        public static bool ShowBetaFeatures()
        {
            bool isEnabled = false;

            
            try
            {
                // A missing or non-bool value makes the cast throw, which ends in the catch and
                // returns false.
                isEnabled = (bool)TheDoSettings.GetValue(new SettingsName("IRalveZaConfiguration.BetaFeatures"));
            }
            catch (Exception e)
            {
                _Logger.Error("Exception to Get setting: " + "IRalveZaConfiguration.BetaFeatures", e);
            }
            return isEnabled;
        }

        public static string[] RetrieveBetaFeaturesList()
        {
            try
            {
                // On failure callers get an empty array rather than an exception.
                return RalveZaConfiguration.RetrieveBetaFeaturesList(); 
            }
            catch (Exception e)
            {
                _Logger.Error("Exception on RetrieveBetaFeaturesList", e);
            }
            return new string[] { };
        }

		/// <summary>
		/// Start ShotSensitive Banner Timer.
		/// </summary>
		/// <param name="type">String of Sensitive type (microphone/camera).</param>
		/// <param name="id">Application that is requessting SSB.</param>
		/// <param name="duration">Time in seconds.</param>
		/// <param name="overwrite">Boolean value, true if you want your timer to overwrite a shorter timer that is in progress.</param>
		public static void StartSSBTimer(string type, string id, int duration, bool overwrite)
        {
            try
            {
                // Failures are only logged, so the caller cannot tell whether the timer started.
                RalveZaConfiguration.StartSSBTimer(type, id, duration, overwrite);
            }
            catch (Exception e)
            {
                _Logger.Error("Failed to call StartSSBTimer", e);
            }
        }

        public static void SetGUIOnboardingCompleted()
        {
            try
            {
                // Always passes true; nothing here clears the flag.
                RalveZaConfiguration.SetGUIOnboardingComplete(true);
            }
            catch (Exception e)
            {
                _Logger.Error("Failed to call SetGUIOnboardingComplete", e);
            }
        }
    }
}
