/*
 * Pairs a client annunciator action type with a list of view-model types, both set once in the
 * constructor; the list reference is stored as passed, so the caller can still change its
 * contents.
 */
namespace RalveZa.UI.MessageTypes
{
    using RalveZa.UI.Models;
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///  Class for any action to the Client Annunciator View/ViewModel
    /// </summary>
    public class ClientAnnunciatorMessage
    {
        public ClientAnnunciatorMessageType ClientAnnunciatorMessageType { get; }

        public List<Type> ViewModelTypeList { get; }

        public ClientAnnunciatorMessage(ClientAnnunciatorMessageType clientAnnunciatorMessageType,
            List<Type> viewmodelTypeList)
        {
            this.ClientAnnunciatorMessageType = clientAnnunciatorMessageType;
            this.ViewModelTypeList = viewmodelTypeList;
        }
    }
}
