/*
 * Turns a log with one JSON object per line into PerformanceFeedModel objects grouped by calendar
 * date. ReadAggregatedByDate opens the file, parses each non-blank line into a FeedEntry and
 * converts it with ToModel, which fills the model's dictionaries through Copy. An entry without an
 * AggregateId is kept as is, while entries sharing an AggregateId collapse to the one read last.
 * Lines that fail to parse or convert are logged and skipped. The survivors are sorted newest
 * first and then grouped, so each date's list is newest first.
 */
using Torritix.Asimov.Logger;
using RalveZa.UI.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Reads the performance feed log the service writes.
    /// </summary>
    /// <remarks>
    /// The log holds one JSON object per line:
    /// {"AggregateId":"...","Timestamp":"2024-05-02T10:15:00Z","Level":"...","Status":"Info","CategoryId":"PerfFeed_...",
    /// "Category":"...","MessageId":"id1;id2","Message":"raw text with {key}","UrlDisplayName":"...","UrlNavigationLink":"...",
    /// "Data":{"key":"value"},"DataType":{"key":"double"},"DataFormatter":{"key":"P0"}}.
    /// A later line with the same AggregateId replaces the earlier one.
    /// </remarks>
    public class PerformanceFeedReader : IPerformanceFeedReader
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PerformanceFeedReader));

        private readonly string _LogFilePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceFeedReader"/> class.
        /// </summary>
        /// <param name="logFilePath">The path of the performance feed log.</param>
        public PerformanceFeedReader(string logFilePath)
        {
            _LogFilePath = logFilePath;
        }

        /// <summary>
        /// Reads the performance feed entries, one per aggregated id, grouped by date; the latest date and entry first.
        /// </summary>
        /// <returns>The entries by date; empty if there is no log.</returns>
        public Dictionary<DateTime, List<PerformanceFeedModel>> ReadAggregatedByDate()
        {
            var feeds = new List<PerformanceFeedModel>();
            var aggregatedFeeds = new Dictionary<string, PerformanceFeedModel>();

            // A missing log yields an empty dictionary, not an exception, so callers need no file
            // check.
            if (!File.Exists(_LogFilePath))
            {
                _Logger.Info($"No performance feed at {_LogFilePath}");
                return new Dictionary<DateTime, List<PerformanceFeedModel>>();
            }

            // UseSimpleDictionaryFormat lets Data, DataType and DataFormatter be read from plain
            // JSON objects such as {"key":"value"} instead of arrays of key/value pairs.
            var serializer = new DataContractJsonSerializer(typeof(FeedEntry), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
            // FileShare.ReadWrite lets the log be opened while another process still holds it open
            // for writing.
            using (var stream = new FileStream(_LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    PerformanceFeedModel model;
                    FeedEntry entry;
                    try
                    {
                        // Each line is a separate JSON document, so it gets its own stream;
                        // ToModel sits inside the try so a missing or malformed Timestamp also
                        // skips just that line.
                        entry = (FeedEntry)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(line)));
                        model = ToModel(entry);
                    }
                    catch (Exception e)
                    {
                        _Logger.Warn($"Skipped performance feed line: {line}", e);
                        continue;
                    }

                    // With lines A (AggregateId "x", 10:00), B (no id) and C (AggregateId "x",
                    // 10:05), the result holds B and C; C replaced A because it came later in the
                    // file, whatever the timestamps say.
                    if (string.IsNullOrEmpty(entry.AggregateId))
                    {
                        feeds.Add(model);
                    }
                    else
                    {
                        aggregatedFeeds[entry.AggregateId] = model;
                    }
                }
            }

            // GroupBy keeps source order inside each group, so sorting first keeps every date's
            // list newest first.
            return feeds.Concat(aggregatedFeeds.Values)
                .OrderByDescending(feed => feed.Timestamp)
                .GroupBy(feed => feed.Timestamp.Date)
                .ToDictionary(group => group.Key, group => group.ToList());
        }

        private static PerformanceFeedModel ToModel(FeedEntry entry)
        {
            // Status is matched case-insensitively, and an unknown or absent value becomes OK; a
            // timestamp without a zone is read as local time.
            var model = new PerformanceFeedModel
            {
                Level = entry.Level,
                Status = Enum.TryParse(entry.Status, true, out PerformanceFeedStatus status) ? status : PerformanceFeedStatus.OK,
                Timestamp = DateTime.Parse(entry.Timestamp, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal),
                CategoryId = entry.CategoryId,
                Category = entry.Category,
                MessageId = entry.MessageId,
                Message = entry.Message,
                UrlDisplayName = entry.UrlDisplayName,
                UrlNavigationLink = entry.UrlNavigationLink
            };

            Copy(entry.Data, model.Data);
            Copy(entry.DataType, model.DataType);
            Copy(entry.DataFormatter, model.DataFormatter);
            return model;
        }

        /// <summary>
        /// A dictionary the JSON line omits arrives as null and is treated as empty; a key already
        /// in the target is overwritten.
        /// </summary>
        private static void Copy(Dictionary<string, string> source, Dictionary<string, string> target)
        {
            foreach (var pair in source ?? new Dictionary<string, string>())
            {
                target[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// One line of the performance feed log.
        /// </summary>
        [DataContract]
        private class FeedEntry
        {
            /// <summary>
            /// The JSON member names must match these property names, which DataMember uses by
            /// default; Timestamp stays a string until ToModel parses it.
            /// </summary>
            [DataMember] public string AggregateId { get; set; }
            [DataMember] public string Timestamp { get; set; }
            [DataMember] public string Level { get; set; }
            [DataMember] public string Status { get; set; }
            [DataMember] public string CategoryId { get; set; }
            [DataMember] public string Category { get; set; }
            [DataMember] public string MessageId { get; set; }
            [DataMember] public string Message { get; set; }
            [DataMember] public string UrlDisplayName { get; set; }
            [DataMember] public string UrlNavigationLink { get; set; }
            [DataMember] public Dictionary<string, string> Data { get; set; }
            [DataMember] public Dictionary<string, string> DataType { get; set; }
            [DataMember] public Dictionary<string, string> DataFormatter { get; set; }
        }
    }
}
