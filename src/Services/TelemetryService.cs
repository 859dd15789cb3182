/*
 * Sends application session, configuration policy and GUI interaction events through an ITelemetry
 * contract created lazily from the shared client. Every sender is static and swallows all
 * exceptions, so a telemetry failure never reaches the caller.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract;
using RalveZa.Contract.Telemetry;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.Services
{
    public class TelemetryService : BaseCoreService
    {
        static ITelemetry _telemetry = null;
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BaseCoreService));

        public enum ControlAction
        {
            Click
        }

        public override string Name
        {
            get
            {
                return "Telemetry";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "";
            }
        }

        public override string Description
        {
            get
            {
                return "";
            }
        }

        protected override string StateSettingName
        {
            get
            {
                return "ITelemetry.State";
            }
        }

        private static ITelemetry Telemetry
        {
            get
            {
                if (_telemetry == null)
                {
                    // Created on first send and reused by all later sends through the static
                    // field.
                    _telemetry = TheDoClient.Create<ITelemetry>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion));
                }
                return _telemetry;
            }
        }

        public static void ApplicationStarted()
        { 
            try
            {
                // Paired with ApplicationClosed: both tag the event "AppSession" and differ only
                // in the value, "Started" or "Closed".
                Telemetry.Send(new ScalarEvent(new EventTag("AppSession"), new EventValue("Started")));
            }
            catch (Exception) { }
        }

        public static void ApplicationClosed()
        {
            try
            {
                Telemetry.Send(new ScalarEvent(new EventTag("AppSession"), new EventValue("Closed")));
            }
            catch (Exception) { }
        }

        public static void TrySendConfigPolicy()
        {
            try
            {
                Telemetry.SendConfigPolicyEvent();
            }
            catch (Exception) { }
        }

        public static void SendGuiEvent(string viewAutomationId, string controlAutomationId, ControlAction action)
        {
            try
            {
                // Three key/value pairs in a fixed order; the "G" format writes the enum member
                // name, so ControlAction.Click is sent as "Click".
                var telemetryDict = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("View-Auto ID", viewAutomationId),
                    new KeyValuePair<string, string>("Control-Auto ID", controlAutomationId),
                    new KeyValuePair<string, string>("Action", action.ToString("G"))
                };
                // Sent as one ComplexEvent tagged "DO-GUI"; if the send fails, the event is lost
                // silently.
                Telemetry.Send(new ComplexEvent(new EventTag("DO-GUI"), telemetryDict));
            }
            catch (Exception) { }
        }
    }
}
