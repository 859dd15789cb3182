/*
 * Backs the network plugin settings page, with three features: conference bandwidth, automatic
 * network switching by SSID, and traffic optimization with a drag-reorderable priority list. Each
 * feature keeps its own backing flag, but the getters combine it with the plugin's IsEnabled state
 * and lock flags, so the view sees derived values. RefreshPage runs on enable/disable and on
 * Refresh. It reloads the flags from the plugin, rebuilds the bound collections on the UI thread
 * from the static NetworkService queries, and raises change notifications for the derived
 * properties. User actions write back through the plugin or NetworkService, and the drag manager
 * set up in OnViewReady persists reordered priorities.
 */
using Caliburn.Micro;
using Torritix.Asimov.Logger;
using RalveZa.Contract.RalveZaConfiguration;
using RalveZa.Contract.Network;
using RalveZa.UI.DragAndDrop;
using RalveZa.UI.Helpers;
using RalveZa.UI.Models;
using RalveZa.UI.Services;
using RalveZa.UI.Strings;
using RalveZa.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace RalveZa.UI.ViewModels
{
    /// <summary>
    /// Plugin, IsEnabled and the base refresh and enable/disable behaviour come from
    /// PluginViewModel.
    /// </summary>
    public class NetworkPluginSettingsViewModel : PluginViewModel<NetworkPlugin>
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(NetworkPluginSettingsViewModel));

        private bool _conferenceBandwidthEnabled;
        private bool _automaticNetworkSwitchingEnabled;
        private bool _additionalNetworkShowed;
        private bool _optimizeNetworkTrafficEnabled;

        /// <summary>
        /// Networks currently in range; each entry's Switchable flag marks membership in the
        /// preferred SSID list.
        /// </summary>
        public ObservableCollection<NetworkSwitchModel> ScoredNetworks
        {
            get => _scoredNetworks;
            set => this.SetProperty(ref _scoredNetworks, value, nameof(ScoredNetworks));
        }

        public ObservableCollection<NetworkSwitchModel> OutsideRangeNetworks
        {
            get => _outsideRangeNetworks;
            set => this.SetProperty(ref _outsideRangeNetworks, value, nameof(OutsideRangeNetworks));
        }

        /// <summary>
        /// Headers and sections render at full opacity when active and 0.4 when dimmed; the same
        /// pair of values is used for every opacity property below.
        /// </summary>
        public double EnabledOpacity
        {
            get { return IsEnabled ? 1.0 : 0.4; }
        }

        /// <summary>
        /// Dims the conference header both when the plugin is disabled and when traffic
        /// optimization is on, since optimization overrides that option.
        /// </summary>
        public double ConferenceBandwidthHeaderOpacity
        {
            get { return IsEnabled && !OptimizeNetworkTrafficEnabled ? 1.0 : 0.4; }
        }

        public bool ConferenceBandwidthEnabled
        {
            // The backing flag can stay true while this reports false, for instance when the
            // plugin is disabled or optimization is on.
            get { return _conferenceBandwidthEnabled && IsEnabled && !OptimizeNetworkTrafficEnabled; }
            set
            {
                this.SetProperty(ref _conferenceBandwidthEnabled, value, nameof(ConferenceBandwidthEnabled));
                // The header opacity depends on this property's inputs, so it is re-announced
                // whenever the flag changes.
                NotifyOfPropertyChange(() => ConferenceBandwidthHeaderOpacity);
            }
        }

        public bool ConferenceBandwidthToggleClickable
        {
            // The toggle is usable only when enabled, not overridden by optimization and not
            // locked by the plugin.
            get { return IsEnabled && !OptimizeNetworkTrafficEnabled && !ConferenceBandwidthLocked; }
        }

        public bool ConferenceBandwidthLocked
        {
            get => Plugin.ConferenceBandwidthLocked;
        }

        public double AutomaticNetworkSwitchingHeaderOpacity
        {
            get { return AutomaticNetworkSwitchingEnabled ? 1.0 : 0.4; }
        }

        public bool AutomaticNetworkSwitchingEnabled
        {
            // Reports false whenever the plugin is disabled, regardless of the stored flag.
            get { return _automaticNetworkSwitchingEnabled && IsEnabled; }
            set
            {
                this.SetProperty(ref _automaticNetworkSwitchingEnabled, value, nameof(AutomaticNetworkSwitchingEnabled));
                // Both the header opacity and the per-network clickability derive from this flag,
                // so each is re-announced.
                NotifyOfPropertyChange(() => AutomaticNetworkSwitchingHeaderOpacity);
                NotifyOfPropertyChange(() => NetworkItemClickable);
            }
        }

        /// <summary>
        /// Per-network preference items are clickable only while switching is effectively on and
        /// not locked.
        /// </summary>
        public bool NetworkItemClickable
        {
            get { return AutomaticNetworkSwitchingEnabled && !AutomaticNetworkSwitchingLocked; }
        }

        /// <summary>
        /// Unlike NetworkItemClickable, this ignores whether switching is on and checks only
        /// enabled and lock state.
        /// </summary>
        public bool NetworkItemToggleClickable
        {
            get { return IsEnabled && !AutomaticNetworkSwitchingLocked; }
        }

        /// <summary>
        /// Purely view state that shows or hides the additional networks section; it is not
        /// persisted.
        /// </summary>
        public bool AdditionalNetworkShowed
        {
            get { return _additionalNetworkShowed; }
            set => this.SetProperty(ref _additionalNetworkShowed, value, nameof(AdditionalNetworkShowed));
        }

        public bool AutomaticNetworkSwitchingLocked
        {
            get => Plugin.AutomaticNetworkSwitchingLocked;
        }

        public double OptimizeNetworkTrafficHeaderOpacity
        {
            get { return OptimizeNetworkTrafficEnabled ? 1.0 : 0.4; }
        }

        public bool OptimizeNetworkTrafficEnabled
        {
            // Also gates ConferenceBandwidthEnabled and its header, so turning optimization on
            // makes conference bandwidth read as off.
            get { return _optimizeNetworkTrafficEnabled && IsEnabled; }
            set
            {
                // The setter re-announces every property derived from this flag, including the
                // conference toggle's clickability.
                this.SetProperty(ref _optimizeNetworkTrafficEnabled, value, nameof(OptimizeNetworkTrafficEnabled));
                NotifyOfPropertyChange(() => OptimizeNetworkTrafficHeaderOpacity);
                NotifyOfPropertyChange(() => ConferenceBandwidthToggleClickable);
                NotifyOfPropertyChange(() => OptimizeNetworkTrafficItemClickable);
            }
        }

        public bool OptimizeNetworkTrafficLocked
        {
            get => Plugin.OptimizeNetworkTrafficLocked;
        }
        public bool OptimizeNetworkTrafficToggleClickable
        {
            get { return IsEnabled && !OptimizeNetworkTrafficLocked; }
        }

        public bool OptimizeNetworkTrafficItemClickable
        {
            // The priority list is interactive only while optimization is effectively on and the
            // plugin has not locked it.
            get { return OptimizeNetworkTrafficEnabled && !OptimizeNetworkTrafficLocked; }
        }

        /// <summary>
        /// Ordered traffic types whose Index values are 1-based positions, rebuilt by
        /// RefreshPriorityList.
        /// </summary>
        public ObservableCollection<NetworkTrafficModel> PriorityList
        {
            get => _priorityList;
            set => this.SetProperty(ref _priorityList, value, nameof(PriorityList));
        }

        public bool ShowBetaFeatures
        {
            get {
                // Three conditions must hold: beta features are on in configuration, the beta list
                // names "INetwork.OptimizeTraffic", and the plugin has optimization enabled; each
                // later check runs only if the earlier one passed.
                bool showBetaFeatures = RalveZaConfigurationService.ShowBetaFeatures();
                if (showBetaFeatures)
                {
                    string[] betaFeatureList = RalveZaConfigurationService.RetrieveBetaFeaturesList();
                    string betaFeature = Array.Find(betaFeatureList, element => element == "INetwork.OptimizeTraffic");
                    showBetaFeatures = !string.IsNullOrEmpty(betaFeature);
                    if (showBetaFeatures)
                    {
                        showBetaFeatures = Plugin.OptimizeTrafficEnable;
                    }
                }
                return showBetaFeatures;
            }
        }

        /// <summary>
        /// Created once and cleared and refilled in place on refresh, so bindings keep the same
        /// collection instances.
        /// </summary>
        private ObservableCollection<NetworkSwitchModel> _scoredNetworks = new ObservableCollection<NetworkSwitchModel>();
        private ObservableCollection<NetworkSwitchModel> _outsideRangeNetworks = new ObservableCollection<NetworkSwitchModel>();
        private ObservableCollection<NetworkTrafficModel> _priorityList = new ObservableCollection<NetworkTrafficModel>();

        public NetworkPluginSettingsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");

            // The null-conditional call skips initialization when no plugin is attached.
            Plugin?.CorePluginService.InitValues();
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            if (view != null)
            {
                // The view is kept so that the scroll, footer and drag handlers below can reach
                // its named controls.
                _view = (NetworkPluginSettingsView)view;

                // Set up drag and method overrides
                dragManager = new ListViewDragDropManager<NetworkTrafficModel>(_view.Priorities);
                // The Priorities ListView is both passed to the constructor and assigned here; the
                // drag adorner is drawn at 70% opacity.
                dragManager.ListView = _view.Priorities;
                dragManager.ShowDragAdorner = true;
                dragManager.DragAdornerOpacity = 0.7;

                // setup custom drag-drop events
                dragManager.ProcessDrop += DragManagerProcessDrop;
                _view.Priorities.DragEnter += new DragEventHandler(OnListViewDragEnter);
                _view.Priorities.Drop += new DragEventHandler(OnListViewDrop);

                // clear New Feature Indicator
                SuggestionHelper.SetStatus(SuggestionId.Network_SwitchToControl, DisplayableElementStatus.NotDisplayed);
                if (SuggestionHelper.GetStatus(SuggestionId.Network_Priorities) == DisplayableElementStatus.None)
                {
                    SuggestionHelper.SetStatus(SuggestionId.Network_Priorities, DisplayableElementStatus.Displayed);
                }

                // Set New Feature indicator ON until the user visits the page
                if (string.IsNullOrEmpty(PluginLocalAppSettingsHelper.GetLocalAppSetting("DisplayNewFeatureIndicator") as string) && IsEnabled)
                {
                    PluginLocalAppSettingsHelper.SetLocalAppSetting("DisplayNewFeatureIndicator", "true");
                }

                // Sets the initial scroll state, then recomputes it whenever the content panel
                // resizes.
                UpdateScrollVerticalScrollBar();
                _view.stackPanel.SizeChanged += StackPanel_SizeChanged;
            }
        }

        private void StackPanel_SizeChanged (object sender, SizeChangedEventArgs e)
        {
            UpdateScrollVerticalScrollBar();
        }

        /// <summary>
        /// The scrollbar and persistent footer appear only when the content is taller than the
        /// viewport; for example, viewport 600 and content 750 make both visible, while 750 and 600
        /// hide the scrollbar and collapse the footer.
        /// </summary>
        private void UpdateScrollVerticalScrollBar()
        {
            var viewportHeight = _view.OuterScrollViewer.ViewportHeight;
            var contentHeight = _view.stackPanel.ActualHeight;

            if(_view != null)
            {
                _view.OuterScrollViewer.VerticalScrollBarVisibility = viewportHeight < contentHeight ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;

                // Also handle persistent footer
                _view.FooterRectangle.Visibility = viewportHeight < contentHeight ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Initialize();
        }

        /// <summary>
        /// When a plugin is Disabled, reset the priorities suggestion status. So the suggestion will be shown again once it is re-enabled.
        /// </summary>
        public override void EnableDisablePluginView()
        {
            // Resetting the priorities suggestion to None lets OnViewReady mark it Displayed again
            // after the plugin is re-enabled.
            if (!IsEnabled)
            {
                SuggestionHelper.SetStatus(SuggestionId.Network_Priorities, DisplayableElementStatus.None);
            }

            base.EnableDisablePluginView();
            // Reloads everything after the base class updates the enabled state, because almost
            // every derived property reads IsEnabled.
            RefreshPage();
        }

        public override void Refresh()
        {
            // The page data is reloaded before the base refresh runs.
            RefreshPage();
            base.Refresh();
        }

        private void Initialize()
        { }


        private void RefreshAutomaticNetworkSwitchList()
        {
            // Both lists are rebuilt from scratch; a network counts as switchable when its SSID
            // matches an entry in the preferred list.
            ScoredNetworks.Clear();
            OutsideRangeNetworks.Clear();

            var preferredNetworks = NetworkService.GetNetworkSSIDPreferredList();

            var scoredNetworks = NetworkService.GetNetworkSSIDWithinRangeList();
            if(scoredNetworks != null)
                foreach(var item in scoredNetworks)
                {
                    NetworkSwitchModel network = new NetworkSwitchModel()
                    {
                        Switchable = (preferredNetworks.Find(prefer => prefer == item) != null),
                        Name = item,
                        AutomationID = "Network_Settings_SwitchingNetworkCheckbox_" + item
                    };
                    ScoredNetworks.Add(network);
                }

            var outsideRangeNetworks = NetworkService.GetNetworkSSIDOutOfRangeList();
            if(outsideRangeNetworks != null)
                foreach(var item in outsideRangeNetworks)
                {
                    NetworkSwitchModel network = new NetworkSwitchModel()
                    {
                        Switchable = (preferredNetworks.Find(prefer => prefer == item) != null),
                        Name = item,
                        AutomationID = "Network_Settings_SwitchingNetworkCheckbox_" + item
                    };
                    OutsideRangeNetworks.Add(network);
                }
        }

        private void RefreshPriorityList()
        {
            // Traffic types are added in the order NetworkService returns; unknown types are
            // skipped and do not use up an index, so indices stay contiguous, e.g. [Cloud,
            // Conference] gives Cloud=1, Conference=2.
            PriorityList.Clear();

            var networkPriorityList = NetworkService.GetNetworkTrafficPriority();

            if (networkPriorityList != null)
            {
                foreach (TrafficType priorityIndex in networkPriorityList)
                {
                    switch (priorityIndex)
                    {
                        case TrafficType.ConferenceApplications:
                            // Display names come from localized resources in the current resource
                            // culture.
                            PriorityList.Add(new NetworkTrafficModel() { Name = Resources.ResourceManager.GetString("Network_TrafficType_ConferenceApplications", Resources.Culture), Index = PriorityList.Count + 1, Type = TrafficType.ConferenceApplications });
                            break;
                        case TrafficType.StreamingServices:
                            PriorityList.Add(new NetworkTrafficModel() { Name = Resources.ResourceManager.GetString("Network_TrafficType_StreamingServices", Resources.Culture), Index = PriorityList.Count + 1, Type = TrafficType.StreamingServices });
                            break;
                        case TrafficType.CloudApplications:
                            PriorityList.Add(new NetworkTrafficModel() { Name = Resources.ResourceManager.GetString("Network_TrafficType_CloudApplications", Resources.Culture), Index = PriorityList.Count + 1, Type = TrafficType.CloudApplications });
                            break;
                        default:
                            break;
                    }
                }
            }
       }

        private void RefreshPage()
        {
            _Logger.Info("RefreshPage");

            /* 
             * The following need to be on the UI thread so that the bound collections are modified 
             * from the thread that owns them. 
             */
            Application.Current.Dispatcher.Invoke(() =>
            {
                ConferenceBandwidthEnabled = Plugin.ConferenceBandwidthPerformanceEnable;
                AutomaticNetworkSwitchingEnabled = Plugin.AutoSwitchEnable;
                OptimizeNetworkTrafficEnabled = Plugin.OptimizeTrafficEnable;

                // The lists are rebuilt after the flags are set.
                RefreshAutomaticNetworkSwitchList();

                RefreshPriorityList();
            });

            // update opacity on headers and disclaimers
            NotifyOfPropertyChange(() => ConferenceBandwidthHeaderOpacity);
            NotifyOfPropertyChange(() => AutomaticNetworkSwitchingHeaderOpacity);
            NotifyOfPropertyChange(() => NetworkItemClickable);
            NotifyOfPropertyChange(() => ConferenceBandwidthToggleClickable);
            NotifyOfPropertyChange(() => NetworkItemToggleClickable);
            NotifyOfPropertyChange(() => OptimizeNetworkTrafficToggleClickable);

            NotifyOfPropertyChange(() => EnabledOpacity);

        }
        public void ConferenceBandwidthEnabled_Click(object sender, EventArgs e)
        {
            // Toggles the effective value, not the backing field; if optimization is on the getter
            // reads false, so a click would write true to the plugin.
            ConferenceBandwidthEnabled = !ConferenceBandwidthEnabled;
            Plugin.ConferenceBandwidthPerformanceEnable = ConferenceBandwidthEnabled;
        }

        public void AutomaticNetworkSwitchingEnabled_Click(object sender, EventArgs e)
        {
            AutomaticNetworkSwitchingEnabled = !AutomaticNetworkSwitchingEnabled;
            // The effective switching value is written to the plugin after the toggle.
            Plugin.AutoSwitchEnable = AutomaticNetworkSwitchingEnabled;
        }

        public void ShowAdditional_Click(object sender, EventArgs e)
        {
            AdditionalNetworkShowed= !AdditionalNetworkShowed;
        }

        public void ShowAdditional_MouseEnter(object sender, EventArgs e)
        {
            // Focus on the Additional button so that it has 'tracking'.
            ((Button)sender).Focus();
        }

        /// <summary>
        /// The argument is not used; the full preferred list is rebuilt from the Switchable flags
        /// in both collections as they stand, in-range networks first, and replaces the stored
        /// list.
        /// </summary>
        public void NetworkItem_Click(NetworkSwitchModel networkSwitchModel)
        {
            List<string> preferList = new List<string>();
            foreach (NetworkSwitchModel item in ScoredNetworks)
            {
                if (item.Switchable)
                {
                    preferList.Add(item.Name);
                }
            }

            foreach (NetworkSwitchModel item in OutsideRangeNetworks)
            {
                if (item.Switchable)
                {
                    preferList.Add(item.Name);
                }
            }

            NetworkService.SetNetworkSSIDPreferredList(preferList);
        }

        public void OptimizeNetworkTrafficEnabled_Click(object sender, EventArgs e)
        {
            OptimizeNetworkTrafficEnabled = !OptimizeNetworkTrafficEnabled;
            Plugin.OptimizeTrafficEnable = OptimizeNetworkTrafficEnabled;
            // Re-reads the conference flag from the plugin, so the conference section matches what
            // the plugin reports after optimization changes.
            ConferenceBandwidthEnabled = Plugin.ConferenceBandwidthPerformanceEnable;
        }


        public void DragImagePreviewBtnDown(object sender, EventArgs e)
        {
            // Starts a drag of the priority row from its drag-handle button.
            dragManager.InitiateDrag(sender, e);
        }

        private void OnListViewDrop(object sender, DragEventArgs e)
        {

            // A drop that reports no effect is ignored.
            if (e.Effects == DragDropEffects.None)
            {
                // nothing, occurs for some reason when dropping after the drag is complete (past end of list element)
                return;
            }

            if (sender == _view.Priorities)
            {
                if (!dragManager.IsDragInProgress)
                {
                    return;
                }
            }
        }

        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            // Declares Move as the effect so drops onto the priority list are accepted.
            e.Effects = DragDropEffects.Move;
        }

        private void DragManagerProcessDrop(object sender, ProcessDropEventArgs<NetworkTrafficModel> e)
        {
            // When both indices are valid, the two Move calls swap the items at minIndex and
            // maxIndex and leave the items between them in place; for example, [A,B,C] with
            // OldIndex 0 and NewIndex 2 goes to [B,C,A] and then to [C,B,A].
            int maxIndex = Math.Max(e.OldIndex, e.NewIndex);
            int minIndex = Math.Min(e.OldIndex, e.NewIndex);

            // A negative index takes the insert path; the new item is placed at the other index,
            // and the priority is not sent to NetworkService on this path.
            if (minIndex < 0)
            {
                e.ItemsSource.Insert(maxIndex, e.DataItem);
            }
            else
            {
                // Null entries at either index stop the drop before anything is moved or saved.
                if (e.ItemsSource[minIndex] == null || e.ItemsSource[maxIndex] == null)
                {
                    return;
                }

                e.ItemsSource.Move(minIndex, maxIndex);
                e.ItemsSource.Move(maxIndex - 1, minIndex);

                // Build a new list ot the network traffic priority
                List<TrafficType> networkPriorityList = new List<TrafficType>();

                foreach (NetworkTrafficModel item in e.ItemsSource)
                {
                    networkPriorityList.Add(item.Type);
                }

                NetworkService.SetNetworkTrafficPriority(networkPriorityList);
                RefreshPriorityList();
            }
            e.Effects = DragDropEffects.Move;
        }

        // ****************************** Drag & Drop Members ******************************

        NetworkPluginSettingsView _view;
        ListViewDragDropManager<NetworkTrafficModel> dragManager;
    }
}
