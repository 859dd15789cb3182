namespace RalveZa.UI.Models
{
    /// <summary>
    /// Represents client annunciator message types.
    /// </summary>
    public enum ClientAnnunciatorMessageType
    {
        /// <summary>
        /// A setting has changed.
        /// </summary>
        SettingsChangedMessage = 1
    }
}
