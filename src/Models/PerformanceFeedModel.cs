namespace RalveZa.UI.Models
{
    using RalveZa.UI.Strings;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;

    /// <summary>
    /// PerformanceFeedModel is the model for a particular item containing performance feed
    /// </summary>
    public class PerformanceFeedModel
    {
        /// <summary>
        /// Gets or sets the Level
        /// </summary>
        /// <value>
        /// Level
        /// </value>
        public string Level { get; set; }

        /// <summary>
        /// Gets or sets the status of the performance
        /// </summary>
        /// <value>
        /// Status
        /// </value>
        public PerformanceFeedStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the timestamp
        /// </summary>
        /// <value>
        /// timestamp
        /// </value>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the type of category
        /// </summary>
        /// <value>
        /// Category ID
        /// </value>
        public string CategoryId { get; set; }

        /// <summary>
        /// Gets or sets the type of category
        /// </summary>
        /// <value>
        /// Category
        /// </value>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the type of messages
        /// </summary>
        /// <value>
        /// message ID
        /// </value>
        public string MessageId { get; set; }

        /// <summary>
        /// Gets or sets the Message
        /// </summary>
        /// <value>
        /// Message
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the display name that designates the url link
        /// </summary>
        /// <value>
        /// The url link display name
        /// </value>
        public string UrlDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the url the message will use to navigate to driver support
        /// </summary>
        /// <value>
        /// The url navigation link
        /// </value>
        public string UrlNavigationLink { get; set; }

        /// <summary>
        /// Gets a dictionary with the data for the current message.
        /// </summary>
        public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Keyed like Data. It only takes effect together with an entry for the same key in
        /// DataFormatter.
        /// </summary>
        public Dictionary<string, string> DataType { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Keyed like Data. It holds numeric format strings that are applied only when DataType
        /// also names the key.
        /// </summary>
        public Dictionary<string, string> DataFormatter { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the value of the category ID 
        /// Used for for sorting and filtering
        /// </summary>
        /// <value>
        /// Category
        /// </value>
        public string GetCategory
        {
            get
            {
                var rm = Resources.ResourceManager;
                // This sets IgnoreCase on the shared Resources.ResourceManager, so it stays on for
                // every later lookup made through it.
                rm.IgnoreCase = true;

                var result = rm.GetString(CategoryId, Resources.Culture);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // A missing or empty resource for CategoryId falls back to the stored Category
                // text.
                return Category;
            }
        }

        /// <summary>
        /// Gets the value of the string Message
        /// </summary>
        /// <value>
        /// Message
        /// </value>
        public string GetMessage
        {
            get
            {
                // Split messageIds and get from resource
                var messageList = MessageId.Split(';').Select(x => Resources.ResourceManager.GetString(x, Resources.Culture)).ToList();

                // If any of the message IDs didn't exist in the resource an does not have
                // a match, just return the raw message or the default value
                if (messageList.Contains(null))
                {
                    // The raw message uses "{key}" placeholders, while resource texts use
                    // "{%key%}".
                    return ConsolidateRawMessage(Message);
                }

                // Concatenate selected messages
                var lines = string.Join("\n", messageList);

                // For each data replace the values
                foreach (var data in Data)
                {
                    // Get default data value (Original Value)
                    string cleanValue = data.Value;

                    // A value is formatted only when both DataType and DataFormatter have its key.
                    // Otherwise the raw Data value is inserted.
                    if (DataType.TryGetValue(data.Key, out var dataType)
                        && DataFormatter.TryGetValue(data.Key, out var dataFormat))
                    {
                        // Replace the data with formatted value
                        cleanValue = GetReplaceValue(data.Value, dataType, dataFormat);
                    }

                    // Replace the data with value
                    lines = lines.Replace("{%" + data.Key + "%}", cleanValue);
                }

                return lines;
            }
        }

        public void ClickHereToDownload(object sender, EventArgs e)
        {
            if (sender is Button control)
            {
                var link = control.Tag?.ToString();
                // Nothing opens unless the Tag text matches this whole anchored pattern: https
                // only, a fixed host and path, a service tag of one or more word characters, and
                // the exact trailing query. Any other value is ignored.
                if (!string.IsNullOrEmpty(link) && Regex.Match(link, @"^https:\/\/www\.vendor-support\.example\/support\/home\/en\-US\/product\-support\/servicetag\/[\w]+\/drivers\?ref=ralveza$").Success)
                {
                    var processStartInfo = new ProcessStartInfo(link);
                    // Process.Start can return null when no new process is started, so the result
                    // is disposed only if present.
                    Process.Start(processStartInfo)?.Dispose();
                }
            }
        }

        private string GetReplaceValue(string original, string dataType, string formatter)
        {
            // Do processing based on data type
            if (string.Compare(dataType, "double", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Parsing uses the current culture. For example, "3.14159" with formatter "F2"
                // gives "3.14". Text that fails to parse is returned as it was given.
                if (!double.TryParse(original, out var parsedValue))
                {
                    return original;
                }

                return parsedValue.ToString(formatter);
            }

            return original;
        }

        private string ConsolidateRawMessage(string message)
        {
            // With no data, the message is returned without line-break normalisation.
            if (Data.Count == 0)
            {
                return message;
            }

            string result = message;
            foreach (var data in this.Data)
            {
                string cleanValue = data.Value;
                if (this.DataType.TryGetValue(data.Key, out string dataType) && this.DataFormatter.TryGetValue(data.Key, out string dataFormat))
                {
                    cleanValue = GetReplaceValue(data.Value, dataType, dataFormat);
                }

                result = result.Replace("{" + data.Key + "}", cleanValue);
            }

            // Each line break of any style, plus the spaces after it, becomes one "\n". For
            // example, "a\r\n   b" becomes "a\nb".
            return Regex.Replace(result, @"(\r\n|\n|\r) *", "\n");
        }
    }
}
