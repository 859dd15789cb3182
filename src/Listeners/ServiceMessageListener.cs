namespace RalveZa.UI.Listeners
{
    using System;
    using System.ServiceModel;
    using global::RalveZa.Client;
    using global::RalveZa.Contract.ClientAnnunciator;

    /// <summary>
    /// This class handles receive service callback from service.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ServiceMessageListener
        : MessageListener
    {
        #region Private Fields

        private readonly MessageDispatcher _MessageDispatcher;

        #endregion

        /// <summary>
        /// Initializes a new instance of the ServiceMessageListener class.
        /// </summary>
        public ServiceMessageListener(MessageDispatcher messageDispatcher)
        {
            if (messageDispatcher == null)
            {
                throw new ArgumentNullException("messageDispatcher");
            }

            _MessageDispatcher = messageDispatcher;
        }

        #region MessageListener overrides

        /// <summary>
        /// Dispatch service callback
        /// </summary>
        /// <param name="message">The message to dispatch.</param>
        /// <returns>True if the message was handled, otherwise False.</returns>
        protected override bool Dispatch(Message message)
        {
            return _MessageDispatcher.Invoke(message);
        }
        #endregion
    }
}
