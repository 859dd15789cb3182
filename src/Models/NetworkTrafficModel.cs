namespace RalveZa.UI.Models
{
    using RalveZa.Contract.Network;

    /// <summary>
    /// Class to represent necessary network-traffic feature data fields
    /// in business use
    /// </summary>
    public class NetworkTrafficModel
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the traffic service name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the index: use this property to match the UI items
        /// with the corresponding traffic services
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the traffic type: use this property to identify the type
        /// of traffic service
        /// </summary>
        public TrafficType Type { get; set; }
        #endregion
    }
}
