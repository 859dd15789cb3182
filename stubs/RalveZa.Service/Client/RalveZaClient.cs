// Stand-in for the RalveZa service client (RalveZa.Client), written from RalveZa.UI's callers: contract proxies are
// in-process implementations that share one service state, and listeners get the service's messages in-process.
namespace RalveZa.Client
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using RalveZa.Contract;
    using RalveZa.Contract.ClientAnnunciator;

    /// <summary>
    /// Opens contracts of the RalveZa service.
    /// </summary>
    public class RalveZaClient
    {
        public RalveZaClient(string endpointName, bool autoStart)
        {
            EndpointName = endpointName;
        }

        public string EndpointName { get; }

        /// <summary>
        /// Returns a proxy of contract <typeparamref name="T"/>, or null when the service has no such contract.
        /// </summary>
        public T Create<T>(ClientInfo clientInfo) where T : class
        {
            var proxy = new InProcessService(typeof(T).Name) as T;
            Trace.TraceInformation($"RalveZa service: {clientInfo?.ClientName} {clientInfo?.Version} opened {typeof(T).Name} on {EndpointName}" + (proxy == null ? " (no such contract)" : ""));
            return proxy;
        }
    }

    /// <summary>
    /// Base of a client's listener: the service's messages reach <see cref="Dispatch"/> once every attached behavior accepts them.
    /// </summary>
    public abstract class MessageListener : IMessageListener
    {
        private readonly List<ValidateMessageBehavior> _Behaviors = new List<ValidateMessageBehavior>();

        protected abstract bool Dispatch(Message message);

        public void Attach(ValidateMessageBehavior behavior)
        {
            lock (_Behaviors)
            {
                _Behaviors.Add(behavior);
            }
        }

        bool IMessageListener.Receive(Message message)
        {
            lock (_Behaviors)
            {
                if (!_Behaviors.TrueForAll(behavior => behavior.Validate(message)))
                {
                    return false;
                }
            }

            return Dispatch(message);
        }
    }

    /// <summary>
    /// Accepts messages only while the client's registration with the service is open.
    /// </summary>
    public class ValidateMessageBehavior
    {
        private readonly ConnectionContext _ConnectionContext;

        public ValidateMessageBehavior(ConnectionContext connectionContext)
        {
            _ConnectionContext = connectionContext;
        }

        public bool Validate(Message message) => _ConnectionContext != null && _ConnectionContext.IsOpen;
    }

    /// <summary>
    /// Hosts a listener: <see cref="Open"/> describes it for IClientAnnunciator.RegisterClient, <see cref="Close"/> ends its registration.
    /// </summary>
    public class MessageListenerHost
    {
        private readonly IMessageListener _Listener;

        public MessageListenerHost(IMessageListener listener)
        {
            _Listener = listener;
        }

        public ClientDescriptor Open() => new ClientDescriptor(_Listener);

        public void Close() => ServiceState.Current.Unregister(_Listener);
    }
}
