/*
 * Shows a date-grouped activity feed read from a log file in common application data, filtered by
 * feature category. OnActivate creates a reader and loads _Feeds; the availability properties and
 * PerformanceFeeds both iterate _Feeds, so they depend on activation having run. Each
 * IsXFilterAvailable scans all entries for its category so the view can show only toggles that
 * have data, and IsFilterPanelVisible combines them. The enable flags are plain auto-properties;
 * the view learns of a change only when a filter click handler raises PerformanceFeeds, which
 * rebuilds the filtered dictionary from _Feeds on every read.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace RalveZa.UI.ViewModels
{
    public class PerformanceFeedViewModel : BaseViewModel, INotifyPropertyChanged
    {

        private IPerformanceFeedReader _PerformanceFeedReader;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PerformanceFeedViewModel));
        /// <summary>
        /// Entries grouped by date as returned by ReadAggregatedByDate; replaced on each activation
        /// and never modified by the filters.
        /// </summary>
        private Dictionary<DateTime, List<PerformanceFeedModel>> _Feeds;
        private string _PerformanceFeedLogPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "RalveZa", "PerformanceFeed.log");

        /// <summary>
        /// These four flags raise no change notice of their own; their effect shows only after a
        /// click handler refreshes PerformanceFeeds.
        /// </summary>
        public bool IsAudioFilterEnabled { get; set; } = true;
        public bool IsProximityFilterEnabled { get; set; } = true;
        public bool IsPowerFilterEnabled { get; set; } = true;
        public bool IsAppFilterEnabled { get; set; } = true;

        public PerformanceFeedViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService) : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");

        }

        public override string Title
        {
            get { return Resources.ActivityFeed_Title; }
        }

        public override bool ViewHasActiveCaption => true;

        public override string ViewActiveCaptionTitle
        {
            get { return Resources.ActivityFeed_Title; }
        }

        /// <summary>
        /// Counts as a non-plugin view exactly when it has no enable button.
        /// </summary>
        public override bool IsNonPluginView => !ViewHasEnableButton;

        public override Brush HeaderBackground
        {
            get { return (Brush)Application.Current.FindResource("GradientBlueBrush"); }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _Logger.Info("OnActivate");
            // A new reader is created on each activation, so the log file is reread every time the
            // view is shown.
            _PerformanceFeedReader = new PerformanceFeedReader(_PerformanceFeedLogPath);
            try
            {
                _Feeds = _PerformanceFeedReader.ReadAggregatedByDate();
            }
            catch (Exception ex)
            {
                _Logger.Error("Failed to read feeds from the file.");
                _Logger.Debug($"{ex}");
                // After logging, the exception is rethrown; _Feeds then keeps whatever it held
                // before this activation.
                throw;
            }
        }

        public bool IsFilterPanelVisible
        {
            get
            {
                // The panel shows if at least one known category occurs anywhere in the feed.
                return IsProximityFilterAvailable ||
                    IsPowerFilterAvailable ||
                    IsAppFilterAvailable ||
                    IsAudioFilterAvailable;
            }
        }

        /// <summary>
        /// Returns at the first entry whose category matches, across all dates; the comparison
        /// ignores case, so "perffeed_feature_title_audio" matches the audio category.
        /// </summary>
        private bool CheckAvailableCategory(string categoryId)
        {
            foreach(var keypair in _Feeds)
            {
                foreach(var feed in keypair.Value)
                {
                    if(String.Compare(feed.CategoryId, categoryId, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsProximityFilterAvailable
        {
            get { return CheckAvailableCategory("PerfFeed_Feature_Title_ProximitySensor"); }
        }

        public bool IsAudioFilterAvailable
        {
            get { return CheckAvailableCategory("PerfFeed_Feature_Title_Audio"); }
        }

        public bool IsPowerFilterAvailable
        {
            get { return CheckAvailableCategory("PerfFeed_Feature_Title_Power"); }
        }

        public bool IsAppFilterAvailable
        {
            get { return CheckAvailableCategory("PerfFeed_Feature_Title_Applications"); }
        }

        public void PerfFeed_Filter_App_Click(object sender, EventArgs e)
        {
            _Logger.Info("Applications filter clicked");
            // None of the click handlers change a flag; they rely on the binding having already
            // toggled it and only force the view to re-read the filtered feed.
            NotifyOfPropertyChange("PerformanceFeeds");
        }

        public void PerfFeed_Filter_Power_Click(object sender, EventArgs e)
        {
            _Logger.Info("Power filter clicked");
            NotifyOfPropertyChange("PerformanceFeeds");
        }

        public void PerfFeed_Filter_ProximitySensor_Click(object sender, EventArgs e)
        {
            _Logger.Info("ProximitySensor filter clicked");
            NotifyOfPropertyChange("PerformanceFeeds");
        }

        public void PerfFeed_Filter_Audio_Click(object sender, EventArgs e)
        {
            _Logger.Info("Audio filter clicked");
            NotifyOfPropertyChange("PerformanceFeeds");
        }
       
        /// <summary>
        /// Builds a new filtered dictionary on every read, so each refresh hands the binding a
        /// fresh object instead of mutating the old one.
        /// </summary>
        public ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>> PerformanceFeeds
        {
            get
            {
                var origList = _Feeds;
                var filterList = new Dictionary<DateTime, ObservableCollection<PerformanceFeedModel>>();

                foreach (KeyValuePair<DateTime, List<PerformanceFeedModel>> keyPair in origList)
                {
                    ObservableCollection<PerformanceFeedModel> lstInside = new ObservableCollection<PerformanceFeedModel>();
                    foreach(var feed in keyPair.Value)
                    {
                        // Welcome entries are checked first and always kept, whatever the filter
                        // flags say.
                        if (String.Compare(feed.CategoryId, "PerfFeed_Welcome_Title", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            lstInside.Add(feed);
                        }
                        else if (IsProximityFilterEnabled && 
                            (String.Compare(feed.CategoryId, "PerfFeed_Feature_Title_ProximitySensor", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            lstInside.Add(feed);
                        }
                        else if (IsAudioFilterEnabled &&
                            (String.Compare(feed.CategoryId, "PerfFeed_Feature_Title_Audio", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            lstInside.Add(feed);
                        }
                        else if (IsPowerFilterEnabled &&
                            (String.Compare(feed.CategoryId, "PerfFeed_Feature_Title_Power", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            lstInside.Add(feed);
                        }
                        else if (IsAppFilterEnabled &&
                            (String.Compare(feed.CategoryId, "PerfFeed_Feature_Title_Applications", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            lstInside.Add(feed);
                        }
                    }

                    // Dates left without entries are dropped; a date holding only audio entries
                    // disappears when IsAudioFilterEnabled is false.
                    if(lstInside.Count > 0)
                    {
                        filterList.Add(keyPair.Key, new ObservableCollection<PerformanceFeedModel>(lstInside));
                    }              
                }
                return new ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>>(filterList);
            }
        }

      

    }
}
