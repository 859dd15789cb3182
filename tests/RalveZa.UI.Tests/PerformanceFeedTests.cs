/*
 * Checks the performance feed in three parts: reading a log of JSON lines into groups by day,
 * building a feed's message from resource ids or else from its raw text with formatted data, and
 * the observable dictionary that holds the days. The reader test writes a temporary log, deletes
 * it in finally, and then reads the missing file as well.
 */
namespace RalveZa.UI.Tests {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using RalveZa.UI.Helpers;
    using RalveZa.UI.Models;
    using Xunit;

    public class PerformanceFeedTests {
        [Fact]
        public void FeedLog_IsAggregatedByIdAndGroupedByDate() {
            string log = Path.GetTempFileName();
            // The log has two entries sharing the aggregate id learn-1, a line that is not JSON,
            // an entry whose message ids are joined by a semicolon, and one entry on the earlier
            // day.
            File.WriteAllLines(log, new[] {
                "{\"AggregateId\":\"learn-1\",\"Timestamp\":\"2026-12-01T09:00:00\",\"Status\":\"Info\",\"CategoryId\":\"PerfFeed_Feature_Title_Applications\",\"MessageId\":\"PerfFeed_AppPerformance_LearningInProgress\"}",
                "not a feed line",
                "{\"AggregateId\":\"learn-1\",\"Timestamp\":\"2026-12-02T10:00:00\",\"Status\":\"Info\",\"CategoryId\":\"PerfFeed_Feature_Title_Applications\",\"MessageId\":\"PerfFeed_AppPerformance_LearningComplete\"}",
                "{\"Timestamp\":\"2026-12-02T08:00:00\",\"Status\":\"Warning\",\"CategoryId\":\"PerfFeed_Feature_Title_Power\",\"MessageId\":\"PerfFeed_Power_ChangeToAC;PerfFeed_AppPerformance_Optimized\"}",
                "{\"Timestamp\":\"2026-12-01T07:00:00\",\"Status\":\"Error\",\"CategoryId\":\"PerfFeed_Feature_Title_Audio\",\"MessageId\":\"PerfFeed_Audio_MissingAudioDriver\"}"
            });
            try {
                var feeds = new PerformanceFeedReader(log).ReadAggregatedByDate();

                // Days come newest first, and the unparsable line is skipped; the two learn-1
                // entries collapse into one entry on the later day carrying the later,
                // learning-complete message.
                Assert.Equal(new[] { new DateTime(2026, 12, 2), new DateTime(2026, 12, 1) }, feeds.Keys.ToArray());
                var latestDay = feeds[new DateTime(2026, 12, 2)];
                // The semicolon-joined ids resolve to their two texts joined by a newline, and
                // that entry keeps its Warning status; the earlier day holds only the audio entry,
                // whose category id resolves to Audio.
                Assert.Equal(new[] { "WAS Learning Phase Complete", "Connect your laptop to the AC charger for enhanced performance\nApplication Optimized" },
                    latestDay.Select(f => f.GetMessage).ToArray());
                Assert.Equal(PerformanceFeedStatus.Warning, latestDay[1].Status);
                Assert.Equal("Audio", feeds[new DateTime(2026, 12, 1)].Single().GetCategory);
            } finally {
                File.Delete(log);
            }

            // Once the file is gone, reading yields an empty dictionary rather than throwing.
            Assert.Empty(new PerformanceFeedReader(log).ReadAggregatedByDate());
        }

        [Fact]
        public void FeedMessage_WithoutKnownIds_FallsBackToTheRawTextWithItsData() {
            var feed = new PerformanceFeedModel {
                MessageId = "PerfFeed_Unknown",
                Message = "Battery at {level}\n   charge soon",
                Category = "Power events",
                CategoryId = "PerfFeed_Unknown_Category"
            };
            feed.Data["level"] = "0.15";
            feed.DataType["level"] = "double";
            feed.DataFormatter["level"] = "P0";

            // With no known ids the raw Message is used: {level} becomes 0.15 read as a double and
            // formatted with P0 in the current culture, and the spaces that start the second line
            // are trimmed; Category is used as given.
            Assert.Equal("Battery at " + 0.15.ToString("P0") + "\ncharge soon", feed.GetMessage);
            Assert.Equal("Power events", feed.GetCategory);
        }

        [Fact]
        public void FeedsByDate_IndexerAddsANewDayAndReplacesAnExistingOne_TellingBindings() {
            var day = new DateTime(2026, 12, 1);
            var feeds = new ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>>(new Dictionary<DateTime, ObservableCollection<PerformanceFeedModel>>());
            var actions = new List<NotifyCollectionChangedAction>();
            feeds.CollectionChanged += (sender, e) => actions.Add(e.Action);
            var latest = new ObservableCollection<PerformanceFeedModel>();

            // The first set on a new key raises Add, and the second set on the same key raises
            // Replace and stores the new collection.
            feeds[day] = new ObservableCollection<PerformanceFeedModel>();
            feeds[day] = latest;

            Assert.Same(latest, feeds[day]);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace }, actions.ToArray());
        }
    }
}
