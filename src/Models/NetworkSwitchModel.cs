namespace RalveZa.UI.Models
{
    using Caliburn.Micro;

    /// <summary>
    /// Model class to cache the networks list used for Idle Network Switching
    /// </summary>
    public class NetworkSwitchModel : PropertyChangedBase
    {
        /// <summary>
        /// Network switchable indicator
        /// </summary>
        private bool _switchable;

        /// <summary>
        /// Connection name
        /// </summary>
        private string _name;

        /// <summary>
        /// Connection identifier
        /// </summary>
        private string _automationID;

        /// <summary>
        /// Gets or sets a value indicating whether it to switch or not
        /// </summary>
        /// <value>
        ///   <c>true</c> if switchable; otherwise, <c>false</c>.
        /// </value>
        public bool Switchable
        {
            get
            {
                return _switchable;
            }

            set
            {
                // The setter goes through SetProperty so bound controls get change notification.
                // Assigning the field directly would leave the view stale.
                this.SetProperty(ref _switchable, value);
            }
        }

        /// <summary>
        /// Gets or sets the connection name
        /// </summary>
        /// <value>
        /// The connection name.
        /// </value>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Same notifying setter as Switchable; keep it for the name shown in bound lists.
                this.SetProperty(ref _name, value);
            }
        }

        /// <summary>
        /// Gets or sets the automation identifier.
        /// </summary>
        /// <value>
        /// The automation identifier of the connection.
        /// </value>
        public string AutomationID
        {
            get
            {
                return _automationID;
            }

            set
            {
                // Notifies like the other setters so bindings to the identifier stay current.
                this.SetProperty(ref _automationID, value);
            }
        }
    }
}
