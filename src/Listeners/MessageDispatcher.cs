namespace RalveZa.UI.Listeners
{
    using RalveZa.Contract.ClientAnnunciator;

    /// <summary>
    ///  Define delegate for message dispatching.
    /// </summary>
    /// <param name="message">messsage of type client annunciator messsage.</param>
    /// <returns>true, if message have been handled.</returns>
    public delegate bool MessageDispatcher(Message message);
}
