namespace RalveZa.UI.MessageTypes
{
    /// <summary>
    /// Message sent on a global preview mouse down for a view
    /// </summary>
    public class HandleGlobalPreviewMouseDn
    {
        /// <summary>
        /// Settable after construction and not checked, so receivers may get null.
        /// </summary>
        public string ViewName { get; set; }
    }
}
