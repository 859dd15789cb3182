/*
 * Opens a listener channel through which incoming messages reach the UI, and turns settings-change
 * messages into Caliburn.Micro events that tell specific view models to refresh. The client,
 * annunciator proxy, listener host and message listener are each created lazily in static fields
 * and shared for the life of the process. StartServiceListenerChannel must run before messages can
 * arrive, and CloseServiceListenerChannel closes the same host.
 */
using System;
using RalveZa.UI.Listeners;
using RalveZa.UI.Models;
using RalveZa.UI.ViewModels;
using RalveZa.Client;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.Settings;
using Caliburn.Micro;
using RalveZa.UI.MessageTypes;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.Services
{
    public class ClientAnnunciatorService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ClientAnnunciatorService));
        private static IClientAnnunciator _clientAnnunciator = null;
        private static MessageListenerHost _messageListenerHost = null;
        private static ServiceMessageListener _serviceMessageListener = null;
        private static RalveZaClient _theDoClient = null;

        private static IClientAnnunciator ClientAnnunciator => _clientAnnunciator ?? (_clientAnnunciator = TheDoClient.Create<IClientAnnunciator>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion)));
        /// <summary>
        /// The host wraps the same listener instance that StartServiceListenerChannel later
        /// attaches validation to.
        /// </summary>
        private static MessageListenerHost MessageListenerHost => _messageListenerHost ?? (_messageListenerHost = new MessageListenerHost(GetServiceMessageListener));
        /// <summary>
        /// Every message the dispatcher receives is handed to ReadMessage.
        /// </summary>
        private static ServiceMessageListener GetServiceMessageListener => _serviceMessageListener ?? (_serviceMessageListener = new ServiceMessageListener(new MessageDispatcher(message =>
        {
            return ReadMessage(message);
        })));
        /// <summary>
        /// This property is public and created on first access, so any caller reaching it shares
        /// one client instance.
        /// </summary>
        public static RalveZaClient TheDoClient => _theDoClient ?? (_theDoClient = new RalveZaClient("CommandRouter", true));


        public static void StartServiceListenerChannel()
        {
            try
            {
                // The order matters. Open yields the descriptor that RegisterClient needs, and
                // RegisterClient returns the connection context that ValidateMessageBehavior is
                // built from, so the behavior can only be attached after registration.
                var messageListener = GetServiceMessageListener;
                var clientDescriptor = MessageListenerHost.Open();
                var connectionContext = ClientAnnunciator.RegisterClient(clientDescriptor);
                messageListener.Attach(new ValidateMessageBehavior(connectionContext));
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the application keeps running without
                // receiving messages on this channel.
                _Logger.Error("ClientAnnunciator: ApplicationStarted: ClientAnnunciator failed to open listner channel", e);
            }
        }

        /// <summary>
        /// Always returns true, whether or not the message was a settings change it recognizes.
        /// </summary>
        private static bool ReadMessage(Message message)
        {

            if (message is SettingsChangedMessage)
            {
                SettingsChangedMessage eventMessage = message as SettingsChangedMessage;
                var eventAggregator = IoC.Get<IEventAggregator>();
                // This is a lazy LINQ sequence, and each Contains below enumerates the changed
                // settings again.
                var settingNameList = eventMessage.ChangedSettingsList.Select(x => x.Name);

                // The source's name decides which view models get a refresh event. For example, a
                // StickyBanners change from IRalveZaConfiguration publishes one message listing
                // both AppPerformancePluginSettingsViewModel and
                // ProximitySensorPluginSettingsViewModel.
                switch (message.Source.Name)
                {
                    // Any setting change from this source triggers a refresh, without checking
                    // which setting it was.
                    case "IProximitySensor":
                        // The marshal callback runs each subscriber through Task.Factory.StartNew
                        // with AttachedToParent, rather than directly on the calling thread.
                        eventAggregator.Publish(new MessageTypes.ClientAnnunciatorMessage(ClientAnnunciatorMessageType.SettingsChangedMessage, new List<Type>() { typeof(ProximitySensorPluginSettingsViewModel) }), action => Task.Factory.StartNew(action, TaskCreationOptions.AttachedToParent));
                        break;
                    case "IToast":
                        if (settingNameList.Contains("IToast.GlobalNotification") == true)
                        {
                            //Update Preferences viewmodel with whatever setting has changed.
                            eventAggregator.Publish(new MessageTypes.ClientAnnunciatorMessage(ClientAnnunciatorMessageType.SettingsChangedMessage, new List<Type>() { typeof(PreferencesViewModel) }), action => Task.Factory.StartNew(action, TaskCreationOptions.AttachedToParent));
                        }
                        break;
                    case "IRalveZaConfiguration":
                        // The two checks are independent, so one message that changes both
                        // Suggestions and StickyBanners publishes two events.
                        if (settingNameList.Contains("IRalveZaConfiguration.Suggestions") == true)
                        {
                            eventAggregator.Publish(new MessageTypes.ClientAnnunciatorMessage(ClientAnnunciatorMessageType.SettingsChangedMessage, new List<Type>() { typeof(DashboardViewModel) }), action => Task.Factory.StartNew(action, TaskCreationOptions.AttachedToParent));
                        }
                        if (settingNameList.Contains("IRalveZaConfiguration.StickyBanners") == true)
                        {
                            eventAggregator.Publish(new MessageTypes.ClientAnnunciatorMessage(ClientAnnunciatorMessageType.SettingsChangedMessage, new List<Type>() { typeof(AppPerformancePluginSettingsViewModel), typeof(ProximitySensorPluginSettingsViewModel) }), action => Task.Factory.StartNew(action, TaskCreationOptions.AttachedToParent));
                        }
                        break;
                    default:
                        break;

                }
            }
            return true;
        }

        public static void CloseServiceListenerChannel()
        {
            try
            {
                // Reading the property creates a host if none exists yet, so calling this before
                // StartServiceListenerChannel closes a freshly created host.
                MessageListenerHost.Close();
            }
            catch (Exception e)
            {
                _Logger.Error("ClientAnnunciator: ApplicationClosed: ClientAnnunciator failed to close listner channel", e);
            }
        }

    }
}
