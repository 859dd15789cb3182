namespace RalveZa.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Caliburn.Micro;

    using C1C = C1.WPF.C1Chart;

    using Torritix.Asimov.Logger;
    using RalveZa.Contract.RalveZaConfiguration;

    using RalveZa.UI.Helpers;
    using RalveZa.UI.Models;
    using RalveZa.UI.Services;
    using RalveZa.UI.Views;

    using Windows.Storage;

    using Constants = RalveZa.UI.Constants;
    using ILog = Torritix.Asimov.Logger.ILog;

    /// <summary>
    /// Dashboard screen: activated plugins, active suggestions, performance feed unread state, and
    /// the proximity sensor snooze menu.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        private ObservableCollection<Plugin> _userPlugins;
        private ObservableCollection<DashboardSuggestionModel> _DashboardSuggestions;
        private bool _displaySnoozeMenu;
        private DashboardView _view;
        private ProximitySensorPlugin _ProximityPlugIn;

        public ObservableCollection<Plugin> UserPlugins
        {
            get { return _userPlugins; }
            set
            {
                this.SetProperty(ref _userPlugins, value);
            }
        }

        public ObservableCollection<DashboardSuggestionModel> DashboardSuggestions
        {
            get
            {
                // Every get re-queries the helper and caches the result. AreSuggestionsAvailable
                // reads that cache, so it reflects the last fetch.
                return _DashboardSuggestions = SuggestionHelper.GetActiveSuggestionsForDashboard();
            }
        }

        /// <summary>
        /// False until DashboardSuggestions has been read at least once, and false when the list is
        /// empty.
        /// </summary>
        public bool AreSuggestionsAvailable { get { return _DashboardSuggestions?.Count > 0; } }

        public bool IsSuggestionsEnabled { get { return SuggestionHelper.IsSuggestionsEnabled; } }

        public ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>> PerformanceFeeds
        {
            get
            {
                // The feed log is read from disk on every get. Callers fetch it once and reuse the
                // result.
                var dictionary = new PerformanceFeedReader(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "Torritix",
                        "RalveZa",
                        "PerformanceFeed.log")).ReadAggregatedByDate();

                var obsDictionary = new Dictionary<DateTime, ObservableCollection<PerformanceFeedModel>>();
                foreach (var pair in dictionary)
                {
                    // Each date's entries are wrapped in an ObservableCollection. Add throws on a
                    // duplicate key.
                    obsDictionary.Add(pair.Key, new ObservableCollection<PerformanceFeedModel>(pair.Value));
                }

                return new ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>>(obsDictionary);
            }
        }

        /// <summary>
        /// Takes the newest key, then the newest Timestamp among that key's entries. With keys D1
        /// &lt; D2, only D2's entries are examined. Max throws on an empty dictionary or an empty
        /// entry collection.
        /// </summary>
        private DateTime GetLatestDateTimeInPerformanceFeeds(
            ObservableDictionary<DateTime, ObservableCollection<PerformanceFeedModel>> models)
        {
            var latestHour = models.Select(x => x.Key).Max();
            return models[latestHour].Select(x => x.Timestamp).Max();
        }

        /// <summary>
        /// Reports unread when no read timestamp is stored, when the stored one is older than the
        /// newest feed entry, or when anything throws. Errors therefore count as unread.
        /// </summary>
        public bool HasUnreadPerformanceFeeds
        {
            get
            {
                bool isNewPerformanceFeedAvailable;
                try
                {
                    var localSettings = ApplicationData.Current.LocalSettings;
                    if (!localSettings.Containers.ContainsKey("PerformanceFeed"))
                    {
                        // The container is created on first use so the indexer lookups below find
                        // it.
                        localSettings.CreateContainer("PerformanceFeed", ApplicationDataCreateDisposition.Always);
                    }

                    if (localSettings.Containers["PerformanceFeed"].Values.ContainsKey("PerformanceFeedReadTimestampKey"))
                    {
                        // The stored value must be a string in invariant-culture format. Any other
                        // type becomes null, and the parse then throws, which is caught below.
                        var lastReadTS = DateTime.Parse(
                            localSettings.Containers["PerformanceFeed"].Values["PerformanceFeedReadTimestampKey"] as string, 
                            CultureInfo.InvariantCulture);

                        // The feed timestamp is converted to UTC before comparing. The stored
                        // value is compared as parsed, so it has to be written in the same UTC
                        // form.
                        var latestUnreadTS = GetLatestDateTimeInPerformanceFeeds(PerformanceFeeds).ToUniversalTime();

                        isNewPerformanceFeedAvailable = lastReadTS < latestUnreadTS;
                    }
                    else
                    {
                        isNewPerformanceFeedAvailable = true;
                    }
                }
                catch (Exception)
                {
                    isNewPerformanceFeedAvailable = true;
                }

                return isNewPerformanceFeedAvailable;
            }
        }

        /// <summary>
        /// Screen coordinates of current snooze menu location
        /// </summary>
        private Point _snoozeLocation = new Point(0,0);

        public DashboardViewModel(
            IWindowManager windowManager,
            IEventAggregator eventAggregator,
            IPluginService pluginService)
            : base(windowManager, eventAggregator, pluginService)
        {
        }

        /// <summary>
        /// Screen activated
        /// </summary>
        protected override void OnActivate()
        {
            _eventAggregator.PublishOnUIThread("DisableCaptionBar");
            base.OnActivate();

            _Logger.Info("Dashboard activate - Getting Available Plugin states:");           
            // Plugins without a display name are excluded. The field is assigned directly, so no
            // change notification is raised here.
            _userPlugins = new ObservableCollection<Plugin>(_pluginService.GetActivatedPlugins().Where(x => !string.IsNullOrEmpty(x.DisplayName)));

            // An empty plugin list publishes the generic error overlay message.
            if (_userPlugins.Count == 0)
            {
                _eventAggregator.PublishOnUIThread("DisplayGenericUiErrorOverlay");
            }

            PrivacyService privacySvc = new PrivacyService();

            // Supported privacy features reset their suggestions to NotDisplayed on every
            // activation. Unsupported ones are disabled.
            SuggestionHelper.SetStatus(SuggestionId.SuggestPrivacySafeScreen, privacySvc.IsSafeScreenSupported ? DisplayableElementStatus.NotDisplayed : DisplayableElementStatus.Disabled);
            SuggestionHelper.SetStatus(SuggestionId.SuggestPrivacyCameraMicrophone, privacySvc.IsCameraOrMicrophonePrivacySupported ? DisplayableElementStatus.NotDisplayed : DisplayableElementStatus.Disabled);

            // Only a positive gain changes the Wi-Fi suggestion. A zero gain leaves its previous
            // status.
            if (NetworkService.GetAPSwitchGainInfo().GainPercentage > 0)
            {
                // Calculate the Access point switch gain when the dashboard is loaded and update the suggestion availability
                SuggestionHelper.SetStatus(SuggestionId.SuggestOptimalWiFiConnection, DisplayableElementStatus.NotDisplayed);
                NotifyOfPropertyChange(() => DashboardSuggestions);
            }

            // Published last, after plugins and suggestion statuses are set.
            _eventAggregator.PublishOnUIThread("StopWait");
        }

        /// <summary>
        /// Returns true if Snooze Menu is visible
        /// </summary>
        public bool DisplaySnoozeMenu
        {
            get
            {
                return _displaySnoozeMenu;
            }
            set
            {
                _displaySnoozeMenu = value;
                NotifyOfPropertyChange("DisplaySnoozeMenu");
                // SnoozeMargin is derived from _snoozeLocation, so it is refreshed together with
                // visibility.
                NotifyOfPropertyChange("SnoozeMargin");
            }
        }

        /// <summary>
        /// Snooze Menu top-left corner position
        /// </summary>
        public Thickness SnoozeMargin
        {
            get
            {
                // Places the menu 35 units above the snooze button's top-left corner in dashboard
                // coordinates. For example, a button at (120, 200) gives the margin (120, 165, 0,
                // 0).
                return new Thickness(this._snoozeLocation.X, this._snoozeLocation.Y - 35, 0, 0);
            }
        }

        /// <summary>
        /// The suggestion is dismissed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void SuggestionDismissClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            if (btn != null)
            {
                var suggestion = btn.DataContext;
                // Exact type match, so subclasses of DashboardSuggestionModel are ignored.
                if (suggestion.GetType() == typeof(DashboardSuggestionModel))
                {
                    DashboardSuggestionModel DSModel = (DashboardSuggestionModel)suggestion;
                    // One-time suggestions become Dismissed, others Disabled.
                    DisplayableElementStatus status = DSModel.IsOnetimeDisplay ? DisplayableElementStatus.Dismissed : DisplayableElementStatus.Disabled;
                    SuggestionHelper.SetStatus(DSModel.SuggestionId, status);
                }
            }

            // The list is notified before availability, because availability reads the list cached
            // by the DashboardSuggestions getter.
            this.NotifyOfPropertyChange(() => DashboardSuggestions);
            this.NotifyOfPropertyChange(() => AreSuggestionsAvailable);

            // Stops further routing of the click. This also applies when called from
            // NavigateToSuggestionGenerator.
            e.Handled = true;
        }

        /// <summary>
        /// Navigates to plug-in view model from flyout.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void NavigateToPluginViewModel(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            if (btn != null)
            {
                Type plugInType = btn.DataContext.GetType();
                // Only types derived from Plugin qualify, not Plugin itself.
                if (plugInType.IsSubclassOf(typeof(Plugin)))
                {
                    // Settings screens are found by naming convention in the plugin's own
                    // assembly. For example, NetworkPlugin maps to
                    // RalveZa.UI.ViewModels.NetworkPluginSettingsViewModel. If no such type
                    // exists, GetType throws TypeLoadException, which is logged.
                    string targetViewModel = $"RalveZa.UI.ViewModels.{plugInType.Name}SettingsViewModel, {plugInType.Assembly}";
                    _Logger.Info("Navigate to : " + plugInType.Name);
                    try
                    {
                        IoC.Get<IActiveItemNavigationService>()?.NavigateTo(Type.GetType(targetViewModel, true));
                    }
                    catch (TypeLoadException)
                    {
                        _Logger.Error(" Could not retrieve the ViewModel of " + plugInType.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Clicking on the suggestion from the Optimization suggestions on the Dashboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NavigateToSuggestionGenerator(object sender, RoutedEventArgs e)
        {
            // when clicked on the Close button, we do not need to navigate. Remove the suggestion from the dashboard.
            if ((e.OriginalSource as Button).Name.Equals("CloseButton"))
            {
                SuggestionDismissClick(sender, e);
                return;
            }

            Button btn = (Button)sender;
            if (btn != null)
            {
                DashboardSuggestionModel suggestionModel;
                if ((suggestionModel = btn.DataContext as DashboardSuggestionModel) != null)
                {
                    // If the suggestion is meant for one time display, set it to Dismissed. Otherwise retain it's last state
                    if (suggestionModel.IsOnetimeDisplay)
                    {
                        SuggestionHelper.SetStatus(suggestionModel.SuggestionId, DisplayableElementStatus.Dismissed);
                    }

                    _Logger.Info("Navigate to : " + suggestionModel.SuggestionContext.Name);

                    // The privacy and presence cases publish messages instead of navigating. All
                    // other suggestions navigate to their SuggestionContext.
                    switch (suggestionModel.SuggestionId)
                    {
                        case SuggestionId.SuggestPrivacySafeScreen:
                            _eventAggregator.PublishOnUIThread("DisplayPrivacySafeScreenTutorialViewFromSuggestion");
                            NotifyOfPropertyChange(() => DashboardSuggestions);
                            break;
                        case SuggestionId.SuggestPrivacyCameraMicrophone:
                            _eventAggregator.PublishOnUIThread("DisplayPrivacyTutorialViewFromSuggestion");
                            NotifyOfPropertyChange(() => DashboardSuggestions);
                            break;
                        case SuggestionId.SuggestPresenceDetectionSecondaryScreen:                            
                            _eventAggregator.PublishOnUIThread("DisplayProximitySensorTutorialView");
                            NotifyOfPropertyChange(() => DashboardSuggestions);
                            break;
                        case SuggestionId.SuggestPresenceDetectionOnPrimaryScreen:
                            // Unlike the other message cases, this one does not refresh
                            // DashboardSuggestions.
                            _eventAggregator.PublishOnUIThread("PresenceDetectionSecondaryScreen");
                            break;
                        // The logic to handle task completion(removed from dashboard) is in NetworkService.onBitwiseSettingChangedEvent
                        case SuggestionId.SuggestOptimalWiFiConnection:
                            break;
                        default:
                            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(suggestionModel.SuggestionContext, false);
                            break;
                    }
                    // Availability is re-notified whichever case ran.
                    NotifyOfPropertyChange(() => AreSuggestionsAvailable);
                }
            }
        }

        /// <summary>
        /// Enable Plugin.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Enable_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn?.DataContext is Plugin plugIn)
            {
                _Logger.Info(plugIn.Name + " Enable Clicked");
                var cursor = Mouse.OverrideCursor;
                // The wait cursor covers only the IsEnabled assignment. The previous override is
                // restored afterwards.
                Mouse.OverrideCursor = Cursors.Wait;
                // The plugin is removed before enabling and re-added only if it is still available
                // afterwards, so a plugin that became unavailable leaves the dashboard.
                UserPlugins.Remove(plugIn);                
                plugIn.IsEnabled = true;                
                Mouse.OverrideCursor = cursor;
                
                // A proximity failure is reported, but the plugin is still re-added if it is
                // available.
                if (plugIn is ProximitySensorPlugin plugin && plugin.ProximityPluginFailed)
                {
                    _Logger.Error("Proximity Plugin Failed.");                   
                    _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                }

                // crashes occured when state was changed in DDPM.
                // i.e., plug-in is allowed in DDPM but not in Optimizer then user enables the the power mode and plug-in was added to dashboard.
                if (plugIn.IsAvailable)
                {
                    _Logger.Info(plugIn.Name + " is Enabled");
                    UserPlugins.Add(plugIn);
                }
                else
                {
                    _Logger.Info(plugIn.Name + " is no longer available, removed from the Dashboard during Enable click");
                }

                this.NotifyOfPropertyChange(() => UserPlugins);
            }
        }

        /// <summary>
        /// Navigates to App performance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelectApp_Click(object sender, EventArgs e)
        {
            _Logger.Info("Select App button clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(AppPerformanceSelectViewModel));
        }

        /// <summary>
        /// Set focus to first button on Snooze overlay when overlay is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SnoozeOverlay_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Panel pPanel)
            {
                // Focuses the first child that is a UIElement. With no children, nothing is
                // focused.
                pPanel.Children.OfType<UIElement>().FirstOrDefault()?.Focus();
            }
        }

        /// <summary>
        /// Allow up/down arrows for selecting overlay elements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SnoozeOverlay_PreviewKeyDown(object sender, EventArgs e)
        {
            if (sender is Panel pPanel)
            {
                if (0 > pPanel.Children.Count)
                {
                    return;
                }

                // FirstOrDefault stops at the focused child, so the counter ends at that child's
                // index. If none is focused, it ends at Count - 1, and Down then wraps to 0.
                int focusedIndex = -1;
                pPanel.Children.OfType<UIElement>().FirstOrDefault((x) => { focusedIndex++; return x.IsFocused; } );

                if (focusedIndex >= pPanel.Children.Count)
                {
                    return;
                }

                KeyEventArgs keyEvent = (KeyEventArgs)e;
                // Wraps at both ends. With 4 children and index 0 focused, Up gives 3. With index
                // 3 focused, Down gives 0. Other keys re-focus the current child.
                if (Key.Down == keyEvent.Key)
                {
                    if (++focusedIndex >= pPanel.Children.Count)
                    {
                        focusedIndex = 0;
                    }
                }
                else if (Key.Up == keyEvent.Key)
                {
                    if (--focusedIndex < 0)
                    {
                        focusedIndex = pPanel.Children.Count - 1;
                    }
                }

                pPanel.Children[focusedIndex].Focus();
            }
        }

        /// <summary>
        /// Saves the View so that it can be used later
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);
            if (view != null)
            {
                // The view is kept as the reference for translating snooze button coordinates.
                _view = (DashboardView)view;
            }
        }

        /// <summary>
        /// Click of snooze button. Reposition flyout around the button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Snooze_Click(object sender, EventArgs e)
        {
            _Logger.Info("In VM Snooze Click");

            Button snoozeBtn = sender as Button;
            if (snoozeBtn == null)
            {
                return;
            }

            // The location must be set before showing the menu, because the DisplaySnoozeMenu
            // setter raises SnoozeMargin.
            UpdateSnoozeMenuLocation(snoozeBtn);

            DisplaySnoozeMenu = true;

            // Remembered for the menu item click. If the button is not on a proximity plugin, this
            // is null and a menu choice only hides the menu.
            _ProximityPlugIn = snoozeBtn.DataContext as ProximitySensorPlugin;
        }

       private void UpdateSnoozeMenuLocation(Button snoozeBtn)
        {
            _snoozeLocation = snoozeBtn.TranslatePoint(new Point(0, 0), _view);
        }
        
        /// <summary>
        /// Menu item selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Snooze_MenuItem_Click(object sender, EventArgs e)
        {
            _Logger.Info("In VM Snooze Menu Item Click");

            Button menuItemBtn = sender as Button;
            if (menuItemBtn == null)
            {
                return;
            }

            // An unrecognised button name leaves 0 minutes, the same value StopSnooze_Click
            // assigns.
            int snoozeMinutes = 0;
            string menuItem = menuItemBtn.Name;
            switch (menuItem)
            {
                case "ProximitySensor_Snooze_Option1":
                    snoozeMinutes = (int)TimeSpan.FromMinutes(30).TotalMinutes;
                    break;
                case "ProximitySensor_Snooze_Option2":
                    snoozeMinutes = (int)TimeSpan.FromMinutes(60).TotalMinutes;
                    break;
                case "ProximitySensor_Snooze_Option3":
                    snoozeMinutes = (int)TimeSpan.FromMinutes(90).TotalMinutes;
                    break;
                case "ProximitySensor_Snooze_Option4":
                    snoozeMinutes = (int)TimeSpan.FromMinutes(120).TotalMinutes;
                    break;
            }

            DisplaySnoozeMenu = false;

            if (_ProximityPlugIn != null)
            {                
                // Removed and re-added around the timer change. It is re-added even when the
                // plugin reports a failure.
                UserPlugins.Remove(_ProximityPlugIn);
                _Logger.Info($"Snooze Menu Item Click - getting minutes - {snoozeMinutes}");
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;                
                _ProximityPlugIn.SnoozeTimer = snoozeMinutes;
                Mouse.OverrideCursor = cursor;

                if (_ProximityPlugIn.ProximityPluginFailed)
                {
                    _Logger.Error("Proximity Plugin Failed.");                    
                    _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                }

                UserPlugins.Add(_ProximityPlugIn);

                this.NotifyOfPropertyChange(() => UserPlugins);
            }
        }

        /// <summary>
        /// Stop snooze Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void StopSnooze_Click(object sender, EventArgs e)
        {
            _Logger.Info("Stop Snooze clicked");            
            // This overwrites the plugin remembered by Snooze_Click.
            _ProximityPlugIn = (sender as Button)?.DataContext as ProximitySensorPlugin;
            if (_ProximityPlugIn != null)
            {
                // Remove this one and re-add it
                UserPlugins.Remove(_ProximityPlugIn);
                var cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                // Disable the Snooze timerate on this PlugIn and restart
                _ProximityPlugIn.SnoozeTimer = 0;
                Mouse.OverrideCursor = cursor;
                if (_ProximityPlugIn.ProximityPluginFailed)
                {
                    _Logger.Error("Proximity Plugin Failed.");                    
                    _eventAggregator.PublishOnUIThread("GenericErrorMsg");
                }

                UserPlugins.Add(_ProximityPlugIn);

                this.NotifyOfPropertyChange(() => UserPlugins);
            }
        }

        /// <summary>
        /// This will be entered when user clicks the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PerformanceFeed_Click(object sender, EventArgs e)
        {
            _Logger.Info("Performance Feed display clicked");
            IoC.Get<IActiveItemNavigationService>()?.NavigateTo(typeof(PerformanceFeedViewModel));
        }

        private static readonly ILog _Logger = Torritix.Asimov.Logger.LogManager.GetLogger(typeof(DashboardViewModel));
    }
}
