// Stand-in for the RalveZa service's client-annunciator contract (RalveZa.Contract.ClientAnnunciator), written from
// RalveZa.UI's callers (ClientAnnunciatorService, ServiceMessageListener, MessageDispatcher).
namespace RalveZa.Contract.ClientAnnunciator
{
    using System.Collections.Generic;
    using RalveZa.Contract.Settings;

    /// <summary>
    /// Registers a client's message listener so the service can tell it about changes.
    /// </summary>
    public interface IClientAnnunciator
    {
        ConnectionContext RegisterClient(ClientDescriptor clientDescriptor);
    }

    /// <summary>
    /// Receives messages sent by the service.
    /// </summary>
    public interface IMessageListener
    {
        bool Receive(Message message);
    }

    /// <summary>
    /// Describes an opened listener (what <c>MessageListenerHost.Open</c> returns).
    /// </summary>
    public class ClientDescriptor
    {
        public ClientDescriptor(IMessageListener listener)
        {
            Listener = listener;
        }

        public IMessageListener Listener { get; }
    }

    /// <summary>
    /// The registration of one client with the service.
    /// </summary>
    public class ConnectionContext
    {
        public ConnectionContext(int clientId)
        {
            ClientId = clientId;
        }

        public int ClientId { get; }

        public bool IsOpen { get; set; } = true;
    }

    public class MessageSource
    {
        public MessageSource(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The contract that sent the message, e.g. "IProximitySensor".
        /// </summary>
        public string Name { get; }
    }

    public abstract class Message
    {
        protected Message(MessageSource source)
        {
            Source = source;
        }

        public MessageSource Source { get; }
    }

    public class SettingsChangedMessage : Message
    {
        public SettingsChangedMessage(MessageSource source, List<SettingsName> changedSettingsList) : base(source)
        {
            ChangedSettingsList = changedSettingsList;
        }

        public List<SettingsName> ChangedSettingsList { get; }
    }
}
