namespace RalveZa.UI.Models
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using RalveZa.Contract.RalveZaConfiguration;

    /// <summary>
    /// Model for a suggestion to be displayed on Dashboard view.
    /// </summary>
    public class DashboardSuggestionModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets Priority.
        /// </summary>
        /// <value>
        /// Suggestion Priority.
        /// </value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets SuggestionText.
        /// </summary>
        /// <value>
        /// Suggestion Text.
        /// </value>
        public string SuggestionText { get; set; }

        /// <summary>
        /// Gets or sets the suggestion's context type.
        /// </summary>
        /// <value>
        /// The suggestion's context type.
        /// </value>
        public Type SuggestionContext { get; set; }

       /// <summary>
        /// Gets or sets the last fired suggestion's enum identifier.
        /// </summary>
        /// <value>
        /// The last fired suggestion's enum identifier.
        /// </value>
        public SuggestionId SuggestionId { get; set; }

        /// <summary>
        /// Gets or sets if the Suggestion is available in dashboard once and 
        /// after clicking "do not show again",  it will not be displayed in dashboard
        /// </summary>
        public bool IsOnetimeDisplay { get; set; }

        /// <summary>
        /// The auto-properties above raise no notification through this event, so a bound view
        /// reads their values only when it binds.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName fills in the calling member's name.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
