/*
 * Turns toast requests arriving on URI routes into Windows toast notifications and in-app
 * navigation messages. Notify waits up to ten seconds for the Windows service named RalveZa to
 * report Running through WMI. It then drains every pending toast model from ToastService, and for
 * each one either withdraws an earlier toast, refreshes a view, updates the data of a shown toast,
 * or builds and shows a new one. Every toast is tagged with its FriendlyName in one shared group,
 * which is how withdrawal and update find the toast they act on. All visible text passes through
 * GetDisplayText for resource lookup and token replacement.
 */
using Caliburn.Micro;
using C1.WPF.Pdf;
using System;
using System.Collections.Generic;
using System.Globalization;
using Torritix.Asimov.Logger;
using System.Management;
using System.Windows;
using System.Linq;
using Windows.UI.Notifications;
using Torritix.Asimov.FrameworkCore.RequestHandler;
using Microsoft.Toolkit.Uwp.Notifications;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using RalveZa.Contract;
using RalveZa.Contract.Toast;
using RalveZa.UI.Toast;
using Microsoft.QueryStringDotNET;
using System.Threading.Tasks;
using System.Threading;

namespace RalveZa.UI
{
    /// <summary>
    /// Public entry points are Notify and Navigate, routed by their UriPathInvoke patterns, plus
    /// GetToast and GetDisplayText; the rest are builders that map contract models to toolkit toast
    /// types.
    /// </summary>
    public class RalveZaUiProvider
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the provider.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(RalveZaUiProvider));

        /// <summary>
        /// Group given to every toast this class shows, updates or withdraws; together with the
        /// FriendlyName tag it is the key that Update and History.Remove match on.
        /// </summary>
        private readonly string TOAST_GROUP_NAME = "ralveza";
        /// <summary>
        /// Query-string keys written into activation arguments by GetActionQueryString, so whatever
        /// handles an activation can read back which action, toast, contract and friendly name it
        /// came from.
        /// </summary>
        private readonly string TOAST_ACTION_ID = "actionId";
        private readonly string TOAST_ID = "toastId";
        private readonly string TOAST_CONTRACT = "contract";
        /// <summary>
        /// The only argument Notify accepts, compared case-insensitively, so "Default" and
        /// "DEFAULT" both pass.
        /// </summary>
        private readonly string TOAST_DEFAULT = "default";

        /// <summary>
        /// Poll period for the service check; with the ten-second timeout below this gives roughly
        /// ten WMI checks before Notify gives up.
        /// </summary>
        private readonly TimeSpan CHECK_DO_SERVICE_STARTED_INTERVAL = TimeSpan.FromSeconds(1);
        private readonly TimeSpan WAIT_DO_SERVICE_TIMEOUT = TimeSpan.FromSeconds(10);

        private const string FRIENDLYNAME = "friendlyName";
        /// <summary>
        /// Action id placed in the Launch arguments of every toast, which sets a click on the toast
        /// body apart from buttons and menu items, since those carry their own model Id instead.
        /// </summary>
        private const string CLICK_ON_TOAST_ACTION_ID = "F6153A96-A46E-497E-9C5C-E03E9D7C0610";
        private const string BODY_URL = "bodyUrl";

        /// <summary>
        /// Friendly names that never produce a visible toast; Notify hands them to RefreshView, and
        /// the same set is passed to RenewViewHelper.
        /// </summary>
        private readonly HashSet<string> _RefreshUIFriendlyNameSet = new HashSet<string>
        {
            "AppPerformanceDataChanged",
            "SnoozeTimerExpired",
            "AnalyticsDataChanged"
        };



        /// <summary>
        /// Maps the argument of /navigate/&lt;arg&gt; to the message published to the UI. The keys
        /// are const fields declared further down, which the initializer can use because constants
        /// are fixed at compile time. Lookup uses the default string comparer, so keys must match
        /// case exactly.
        /// </summary>
        private readonly Dictionary<string, string> _NavigationToastDictionary = new Dictionary<string, string>
        {
            { ProximityExternalMonitorToastInvoke, "GoToProximityExternalScreenSetting" },
            { ProximityWalkAwayLockToastInvoke, "GoToProximityWalkAwayLockSetting" },
            { AnalysisWorkloadCompleteToastInvoke, "DisplayWorkloadAnalysisReportView"},
            { AnalysisSystemCompleteToastInvoke, "DisplaySystemAnalysisReportView"},
            { PrivacyTutorialToastInvoke, "DisplayPrivacyTutorialView" },
            { PrivacySafeScreenTutorialToastInvoke, "DisplayPrivacySafeScreenTutorialView" },
            {NetworkBetterScoringToastInvoke, "DisplayNetworkSettingPage"}
        };

        /// <summary>
        /// Friendly names of onboarding toasts, which Notify skips once local settings record that
        /// the UI has launched.
        /// </summary>
        private readonly HashSet<string> _OnBoardingToastFriendlyNameSet = new HashSet<string>
        {
            "DiscoverabilityNotification"
        };



        /// <summary>
        /// Navigation keys for _NavigationToastDictionary; the last three are internal so other
        /// code in the assembly can build the same navigate arguments.
        /// </summary>
        private const string ProximityExternalMonitorToastInvoke = "proximityExternalMonitorToastInvoke";
        private const string ProximityWalkAwayLockToastInvoke = "proximityWalkAwayLockToastInvoke";
        private const string AnalysisWorkloadCompleteToastInvoke = "analysisWorkloadCompleteToastInvoke";
        private const string AnalysisSystemCompleteToastInvoke = "analysisSystemCompleteToastInvoke";
        internal const string PrivacyTutorialToastInvoke = "privacyTutorialToastInvoke";
        internal const string PrivacySafeScreenTutorialToastInvoke = "privacySafeScreenTutorialToastInvoke";
        internal const string NetworkBetterScoringToastInvoke = "networkBetterScoringToastInvoke";
        /// <summary>
        /// Returns false for any argument other than TOAST_DEFAULT, true once all models are
        /// handled, and throws InvalidOperationException if the service is not running within the
        /// timeout. A failure on one toast is logged and does not stop the others.
        /// </summary>
        [UriPathInvoke("/notify/<arg>")]
        public object Notify(string arg)
        {
            _Logger.Info("Notify by arg: " + arg);
            // Check arg
            if (string.Compare(arg, TOAST_DEFAULT, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase) != 0)
            {
                _Logger.Error("Invalid toast arg");
                return false;
            }

            // The cancellation source is the only way to end the polling loop when the service
            // never starts; without it the task would keep querying WMI after Notify had thrown.
            var waitServiceCancellation = new CancellationTokenSource();
            Task waitServiceTask = Task.Run(() =>
            {
                while (!waitServiceCancellation.IsCancellationRequested)
                {
                    if (IsRalveZaServiceStarted()) break;

                    // Sleeps on a thread-pool thread, so the wait does not block the caller; the
                    // caller blocks below instead.
                    Thread.Sleep(CHECK_DO_SERVICE_STARTED_INTERVAL);
                }
            });

            // Wait for DO service up
            Task winTask = Task.WhenAny(waitServiceTask, Task.Delay(WAIT_DO_SERVICE_TIMEOUT)).Result;
            // WhenAny races the poller against a ten-second delay and .Result blocks until one
            // finishes. If the service reaches Running after about three seconds, the poller
            // completes first and processing continues; if the delay wins, the poller is cancelled
            // and Notify throws.
            if (winTask != waitServiceTask)
            {
                // The loop sees the cancellation at its next check, so at most one more WMI query
                // and one more sleep follow.
                waitServiceCancellation.Cancel();
                // TimeSpan.Seconds is the seconds component, which prints 10 for this value; it
                // would not give the total for a timeout of a minute or more.
                _Logger.Error($"Timeout after {WAIT_DO_SERVICE_TIMEOUT.Seconds} seconds waiting for RalveZa service launch");
                throw new InvalidOperationException($"Timeout after {WAIT_DO_SERVICE_TIMEOUT.Seconds} seconds waiting for RalveZa service launch");
            }

            // Check GetToasts / removeAllToast
            _Logger.Info("Try to fetch toasts");
            // Models are fetched and then removed at once, before the headless check, so in
            // headless mode pending toasts are discarded rather than kept for a later call.
            ToastService toastService = new ToastService();
            var toastModels = toastService.GetToastNotifications();
            toastService.RemoveAll();
            _Logger.Info($"Provider got {toastModels?.Count} toasts");

            // Headless mode checking
            if (CheckHeadlessMode())
            {
                _Logger.Info("In headless mode, do not popup any toast");
                // True because the request was handled; nothing is shown and the fetched models
                // are already gone.
                return true;
            }

            // iterate all toast
            foreach (var toast in toastModels)
            {
                // The try is per model, so one bad model is logged by friendly name and the loop
                // moves on to the next.
                try
                {
                    // Checks run in a fixed order: withdrawal, view refresh, data update,
                    // onboarding skip, then show. A model that matches an earlier case never
                    // reaches a later one, so a withdrawal flag beats a refresh name.
                    if (toast.IsWithdrawal)
                    {
                        // Removes the toast tagged with this friendly name from notification
                        // history in the shared group.
                        WithdrawByFriendlyName(toast.FriendlyName);
                        continue;
                    }

                    if (_RefreshUIFriendlyNameSet.Contains(toast.FriendlyName))
                    {
                        RefreshView(toast.FriendlyName);
                        continue;
                    }

                    // Update changes only the binding values of a toast already shown with this
                    // tag and group, for example the progress bar fields built in
                    // GetAdaptiveProgressBar; the rest of the model is not rebuilt.
                    if (toast.IsUpdate)
                    {
                        var notificationData = GetNotificationData(toast);
                        ToastNotificationManager.CreateToastNotifier().Update(notificationData, toast.FriendlyName, TOAST_GROUP_NAME);
                        continue;
                    }

                    if (_OnBoardingToastFriendlyNameSet.Contains(toast.FriendlyName))
                    {
                        try
                        {
                            Windows.Storage.ApplicationDataContainer localSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

                            // Only a stored string equal to "true", ignoring case, suppresses the
                            // toast; a missing key, a value of another type or any other text
                            // falls through and shows it.
                            if (localSettings.Values["UiHasLaunched"] is String uiHasLaunched && !String.IsNullOrEmpty(uiHasLaunched) &&
                                uiHasLaunched.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                            {
                                _Logger.Info("OnBoarding toast has been shown, skip it");
                                // The continue leaves the inner try and moves on to the next model
                                // in the foreach.
                                continue;
                            }
                        }
                        catch
                        {
                            //fail to read ui launch bool, display onboarding toast
                        }
                    }

                    // Every model that passes all the checks above is built in full and shown as a
                    // new toast.
                    ToastNotification windowsToast = GetToast(toast);
                    ToastNotificationManager.CreateToastNotifier().Show(windowsToast);
                }
                catch (Exception e)
                {
                    _Logger.Error($"Unable to show toast {toast.FriendlyName}", e);
                }
            }
            return true;
        }

        /// <summary>
        /// Queries WMI for the Windows service named RalveZa and returns true only when its State
        /// is "Running". No matching service, another state or any WMI exception gives false, so
        /// the poller keeps trying until the timeout.
        /// </summary>
        private static bool IsRalveZaServiceStarted()
        {
            try
            {
                using (ManagementObjectSearcher service = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name = 'RalveZa'"))
                {
                    foreach (ManagementObject feature in service.Get().Cast<ManagementObject>())
                    {
                        // Returns from inside the loop, so only the first matching service object
                        // is inspected.
                        return (Convert.ToString(feature.GetPropertyValue("State")) == "Running");
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
        /// <summary>
        /// Returns false when Application.Current is not the App type, including when no WPF
        /// application exists; otherwise the App decides.
        /// </summary>
        private bool CheckHeadlessMode()
        {
            App app = Application.Current as App;

            if (app == null)
            {
                return false;
            }

            return app.CheckHeadlessMode();
        }

        /// <summary>
        /// An unknown argument returns false and publishes nothing. For example
        /// "privacyTutorialToastInvoke" publishes the string "DisplayPrivacyTutorialView" on the UI
        /// thread. If the container has no event aggregator, the ?. skips publishing but true is
        /// still returned.
        /// </summary>
        [UriPathInvoke("/navigate/<arg>")]
        public object Navigate(string arg)
        {
            if (!_NavigationToastDictionary.TryGetValue(arg, out var message))
            {
                return false;
            }

            IEventAggregator eventAggregator = IoC.Get<IEventAggregator>();
            eventAggregator?.PublishOnUIThread(message);
            return true;
        }

        /// <summary>
        /// Always returns true; Notify ignores the value.
        /// </summary>
        private bool WithdrawByFriendlyName(string friendlyName)
        {
            DesktopNotificationManager.History.Remove(friendlyName, TOAST_GROUP_NAME);
            return true;
        }

        /// <summary>
        /// Builds the activation arguments for one action from five keys: the action id, the model
        /// Id as a string, the contract, the friendly name and the body URL. The body click passes
        /// CLICK_ON_TOAST_ACTION_ID; buttons and context menu items pass their own Id.
        /// </summary>
        private QueryString GetActionQueryString(ToastNotificationModel toastNotificationModel, string actionId)
        {
            QueryString queryString = new QueryString();
            queryString.Add(TOAST_ACTION_ID, actionId);
            queryString.Add(TOAST_ID, toastNotificationModel.Id.ToString()); 
            queryString.Add(TOAST_CONTRACT, toastNotificationModel.Contract);
            queryString.Add(FRIENDLYNAME, toastNotificationModel.FriendlyName);
            queryString.Add(BODY_URL, toastNotificationModel.Url);
            return queryString;
        }

        /// <summary>
        /// A new helper is created for each refresh and given the same name set Notify uses to pick
        /// refresh models.
        /// </summary>
        private void RefreshView(string toastFriendlyName)
        {
            IRenewViewHelper renewViewHelper = new RenewViewHelper(_RefreshUIFriendlyNameSet);
            renewViewHelper.Renew(toastFriendlyName);
        }

        /// <summary>
        /// The toolkit content is serialized to XML and loaded into a Windows XmlDocument because
        /// ToastNotification is built from an XML document. Tag and Group are set here so later
        /// Update and withdrawal calls can find this toast.
        /// </summary>
        public Windows.UI.Notifications.ToastNotification GetToast(ToastNotificationModel toastModel)
        {
            Windows.Data.Xml.Dom.XmlDocument toastXml = new Windows.Data.Xml.Dom.XmlDocument();
            toastXml.LoadXml(GetToastContent(toastModel).GetContent());
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(toastXml);
            toast.Tag = toastModel.FriendlyName;
            toast.Group = TOAST_GROUP_NAME;
            // Expiry counts from local now; with an Expiry of one hour, a toast built at 14:00
            // expires at 15:00.
            toast.ExpirationTime = DateTime.Now + toastModel.Expiry;
            toast.SuppressPopup = toastModel.SuppressPopup;
            // Supplies initial values for the bindable fields, which Update can later replace.
            toast.Data = GetNotificationData(toastModel);
            toast.Priority = GetToastNotificationPriority(toastModel.Priority);
            return toast;
        }

        /// <summary>
        /// A null dictionary gives empty data. Null or empty values are stored as empty strings,
        /// and every other value goes through GetDisplayText, so a value may be a resource id or
        /// literal text with tokens.
        /// </summary>
        private Windows.UI.Notifications.NotificationData GetNotificationData(ToastNotificationModel toastModel)
        {
            Windows.UI.Notifications.NotificationData notificationData = new Windows.UI.Notifications.NotificationData();

            if (toastModel.NotificationData == null)
            {
                return notificationData;
            }

            foreach (var keyValuePair in toastModel.NotificationData)
            {
                if (string.IsNullOrEmpty(keyValuePair.Value))
                {
                    notificationData.Values[keyValuePair.Key] = string.Empty;
                }
                else
                {
                    notificationData.Values[keyValuePair.Key] = GetDisplayText(toastModel, keyValuePair.Value);
                }
            }
            return notificationData;
        }

        /// <summary>
        /// Launch holds the body-click arguments, so clicking the toast itself activates with
        /// CLICK_ON_TOAST_ACTION_ID.
        /// </summary>
        private ToastContent GetToastContent(ToastNotificationModel toastModel)
        {
            ToastContent toastContent = new ToastContent()
            {
                Visual = GetToastVisual(toastModel),
                Actions = GetToastActions(toastModel),
                Launch = GetActionQueryString(toastModel, CLICK_ON_TOAST_ACTION_ID).ToString(),
                Scenario = GetScenario(toastModel.ScenarioOption),
                Duration = GetDuration(toastModel.DisplayDuration)
            };


            // DisplayTimestamp is only set when the model carries a real time; the default
            // DateTime.MinValue leaves it unset.
            if (toastModel.DisplayTimestamp > DateTime.MinValue)
            {
                toastContent.DisplayTimestamp = toastModel.DisplayTimestamp;
            }

            return toastContent;
        }

        /// <summary>
        /// The Snooze action type ignores the model's text boxes, dropdowns, buttons and context
        /// menu and uses the system snooze and dismiss set. Otherwise all four collections are
        /// enumerated directly, so each must be non-null, and text boxes are added to Inputs before
        /// dropdowns, which fixes their order on the toast.
        /// </summary>
        private IToastActions GetToastActions(ToastNotificationModel toastModel)
        {
            if (toastModel.ActionType == ToastActionType.Snooze)
            {
                return new ToastActionsSnoozeAndDismiss();
            }
            else
            {
                ToastActionsCustom toastActionsCustom = new ToastActionsCustom();
                //input
                foreach (var toastTextBoxModel in toastModel.TextBoxes)
                {
                    toastActionsCustom.Inputs.Add(GetToastTextBox(toastModel, toastTextBoxModel));
                }

                foreach (var toastDropdownModel in toastModel.Dropdowns)
                {
                    toastActionsCustom.Inputs.Add(GetToastSelectionBox(toastModel, toastDropdownModel));
                }

                foreach (var toastButtonModel in toastModel.Buttons)
                {
                    toastActionsCustom.Buttons.Add(GetToastButton(toastModel, toastButtonModel));
                }

                foreach (var toastContextMenuItemModel in toastModel.ContextMenu)
                {
                    toastActionsCustom.ContextMenuItems.Add(GetToastContextMenuItem(toastModel, toastContextMenuItemModel));
                }

                return toastActionsCustom;
            }
        }

        /// <summary>
        /// Title and placeholder go through GetDisplayText; the Id is kept as given so the input
        /// value can be matched on activation.
        /// </summary>
        private ToastTextBox GetToastTextBox(ToastNotificationModel toastModel, ToastTextBoxModel toastTextBoxModel)
        {
            return new ToastTextBox(toastTextBoxModel.Id)
            {
                Title = GetDisplayText(toastModel, toastTextBoxModel.Title),
                PlaceholderContent = GetDisplayText(toastModel, toastTextBoxModel.PlaceholderText)
            };
        }
        /// <summary>
        /// The title and each item text are resolved through GetDisplayText, while the box, item
        /// and default-selection ids pass through unchanged, so the default id must equal one of
        /// the item ids to select anything.
        /// </summary>
        private ToastSelectionBox GetToastSelectionBox(ToastNotificationModel toastModel, ToastDropdownModel dropdown)
        {
            ToastSelectionBox toastSelectionBox = new ToastSelectionBox(dropdown.DropdownId)
            {
                Title = GetDisplayText(toastModel, dropdown.DropdownTitleId),
                DefaultSelectionBoxItemId = dropdown.DropdownDefaultSelectionBoxItemId
            };

            foreach (var item in dropdown.DropdownItems)
            {
                toastSelectionBox.Items.Add(new ToastSelectionBoxItem(item.ItemId, GetDisplayText(toastModel, item.Text)));
            }

            return toastSelectionBox;
        }

        /// <summary>
        /// The button label is looked up directly in the resources with no token replacement and no
        /// fallback, so a missing resource gives an empty name and the system default label. Snooze
        /// and Dismiss become system buttons only when the model has exactly one dropdown, and
        /// snooze reads its interval from that dropdown. Otherwise, for example a Snooze button
        /// with two dropdowns, a plain button is built whose text goes through GetDisplayText and
        /// whose arguments carry the button Id.
        /// </summary>
        private IToastButton GetToastButton(ToastNotificationModel toastModel, ToastButtonModel toastButtonModel)
        {
            string buttonName = string.Empty;
            if (toastButtonModel.Text != null)
            {
                buttonName = RalveZa.UI.Strings.Resources.ResourceManager.GetString(toastButtonModel.Text, RalveZa.UI.Strings.Resources.Culture);
            }

            if (toastButtonModel.Type == ToastButtonType.Snooze && toastModel.Dropdowns.Count == 1)
            {
                return string.IsNullOrEmpty(buttonName) ? new ToastButtonSnooze() { SelectionBoxId = toastModel.Dropdowns[0].DropdownId } :
                    new ToastButtonSnooze(buttonName) { SelectionBoxId = toastModel.Dropdowns[0].DropdownId };
            }
            else if (toastButtonModel.Type == ToastButtonType.Dismiss && toastModel.Dropdowns.Count == 1)
            {
                return string.IsNullOrEmpty(buttonName) ? new ToastButtonDismiss() : new ToastButtonDismiss(buttonName);
            }

            return new ToastButton(GetDisplayText(toastModel, toastButtonModel.Text), GetActionQueryString(toastModel, toastButtonModel.Id).ToString());
        }

        /// <summary>
        /// Menu items activate in the background with the item Id in their arguments, so choosing
        /// one does not bring an app window forward.
        /// </summary>
        private ToastContextMenuItem GetToastContextMenuItem(ToastNotificationModel toastModel, ToastContextMenuItemModel contextMenu)
        {
            return new ToastContextMenuItem(GetDisplayText(toastModel, contextMenu.Text), GetActionQueryString(toastModel, contextMenu.Id).ToString())
            {
                ActivationOptions = new ToastActivationOptions()
                {
                    AfterActivationBehavior = ToastAfterActivationBehavior.Default,
                },
                ActivationType = ToastActivationType.Background
            };
        }

        private ToastVisual GetToastVisual(ToastNotificationModel toastModel)
        {
            return new ToastVisual()
            {
                BindingGeneric = GetToastBindingGeneric(toastModel)
            };
        }

        /// <summary>
        /// Children keep the model's order. Text children with empty text are dropped, progress
        /// bars and groups are always added, and any other child type is ignored. Logo and hero ids
        /// are used as image sources unchanged, and only the attribution text is resolved through
        /// GetDisplayText.
        /// </summary>
        private ToastBindingGeneric GetToastBindingGeneric(ToastNotificationModel toastModel)
        {
            ToastBindingGeneric toastBindingGeneric = new ToastBindingGeneric();
            foreach (var visualChild in toastModel.VisualChildren)
            {
                if (visualChild is ToastAdaptiveText toastAdaptiveText)
                {
                    AdaptiveText adaptiveText = GetAdaptiveText(toastModel, toastAdaptiveText);
                    if (adaptiveText != null)
                    {
                        toastBindingGeneric.Children.Add(adaptiveText);
                    }
                }
                else if (visualChild is ToastAdaptiveProgressBar toastAdaptiveProgressBar)
                {
                    AdaptiveProgressBar adaptiveProgressBar = GetAdaptiveProgressBar(toastAdaptiveProgressBar);
                    if (adaptiveProgressBar != null)
                    {
                        toastBindingGeneric.Children.Add(adaptiveProgressBar);
                    }
                }
                else if (visualChild is ToastAdaptiveGroup toastAdaptiveGroup)
                {
                    AdaptiveGroup adaptiveGroup = GetAdaptiveGroup(toastModel, toastAdaptiveGroup);
                    toastBindingGeneric.Children.Add(adaptiveGroup);
                }
            }

            if (!string.IsNullOrEmpty(toastModel.LogoImageId))
            {
                toastBindingGeneric.AppLogoOverride = new ToastGenericAppLogo()
                {
                    Source = toastModel.LogoImageId,
                    HintCrop = GetToastGenericAppLogoCrop(toastModel.AppLogoHintCrop)
                };
            }

            if (!string.IsNullOrEmpty(toastModel.HeroImageId))
            {
                toastBindingGeneric.HeroImage = new ToastGenericHeroImage()
                {
                    Source = toastModel.HeroImageId
                };
            }

            if (!string.IsNullOrEmpty(toastModel.AttributionText))
            {
                toastBindingGeneric.Attribution = new ToastGenericAttributionText() { Text = GetDisplayText(toastModel, toastModel.AttributionText) };
            }

            return toastBindingGeneric;
        }

        /// <summary>
        /// Returns null for empty text so the caller can leave the element out.
        /// </summary>
        private AdaptiveText GetAdaptiveText(ToastNotificationModel toastModel, ToastAdaptiveText toastAdaptiveText)
        {
            if (!string.IsNullOrEmpty(toastAdaptiveText.Text))
            {
                return new AdaptiveText()
                {
                    Text = GetDisplayText(toastModel, toastAdaptiveText.Text)
                };
            }

            return null;
        }

        /// <summary>
        /// The BindableString and BindableProgressBarValue constructors take binding names, not
        /// text, so Status, Title and Value here name keys whose values come from the toast Data
        /// that GetNotificationData fills and Update replaces. ValueStringOverride is bound only
        /// when a name is given.
        /// </summary>
        private AdaptiveProgressBar GetAdaptiveProgressBar(ToastAdaptiveProgressBar toastAdaptiveProgressBar)
        {
            AdaptiveProgressBar adaptiveProgressBar = new AdaptiveProgressBar()
            {
                Status = new BindableString(toastAdaptiveProgressBar.Status),
                Title = new BindableString(toastAdaptiveProgressBar.Title),
                Value = new BindableProgressBarValue(toastAdaptiveProgressBar.Value)
            };

            if (!string.IsNullOrEmpty(toastAdaptiveProgressBar.ValueStringOverride))
            {
                adaptiveProgressBar.ValueStringOverride = new BindableString(toastAdaptiveProgressBar.ValueStringOverride);
            }

            return adaptiveProgressBar;
        }

        /// <summary>
        /// Every subgroup is added even if all its children were skipped. Text with empty content
        /// is dropped, images are copied as given, and any other child type is ignored.
        /// </summary>
        private AdaptiveGroup GetAdaptiveGroup(ToastNotificationModel toastModel, ToastAdaptiveGroup toastAdaptiveGroup)
        {
            AdaptiveGroup adaptiveGroup = new AdaptiveGroup();
            foreach (var toastSubgroup in toastAdaptiveGroup.Children)
            {
                AdaptiveSubgroup adaptiveSubgroup = new AdaptiveSubgroup()
                {
                    HintWeight = toastSubgroup.HintWeight,
                    HintTextStacking = GetAdaptiveSubgroupTextStacking(toastSubgroup.HintTextStacking)

                };

                foreach (var subgroupChild in toastSubgroup.Children)
                {
                    switch (subgroupChild)
                    {
                        case ToastAdaptiveText adaptiveText:
                            if (!string.IsNullOrEmpty(adaptiveText.Text))
                            {
                                adaptiveSubgroup.Children.Add(new AdaptiveText()
                                {
                                    Text = GetDisplayText(toastModel, adaptiveText.Text),
                                    HintAlign = GetAdaptiveTextAlign(adaptiveText.HintAlign),
                                    HintMaxLines = adaptiveText.HintMaxLines,
                                    HintMinLines = adaptiveText.HintMinLines,
                                    HintStyle = GetAdaptiveTextStyle(adaptiveText.HintStyle),
                                    HintWrap = adaptiveText.HintWrap
                                });
                            }
                            break;
                        case ToastAdaptiveImage adaptiveImage:
                            adaptiveSubgroup.Children.Add(new AdaptiveImage()
                            {
                                Source = adaptiveImage.Source,
                                AlternateText = adaptiveImage.AlternateText,
                                HintAlign = GetAdaptiveImageAlign(adaptiveImage.HintAlign),
                                HintCrop = GetAdaptiveImageCrop(adaptiveImage.HintCrop),
                                HintRemoveMargin = adaptiveImage.HintRemoveMargin
                            });
                            break;
                        default:
                            break;
                    }
                }
                adaptiveGroup.Children.Add(adaptiveSubgroup);
            }

            return adaptiveGroup;
        }

        /// <summary>
        /// Each mapper below translates a contract enum to its toolkit counterpart; the default
        /// label shares the first case, so any value without its own case falls back to the toolkit
        /// default.
        /// </summary>
        private ToastScenario GetScenario(ToastScenarioOption option)
        {
            switch (option)
            {
                case ToastScenarioOption.Default:
                default:
                    return ToastScenario.Default;
                case ToastScenarioOption.Reminder:
                    return ToastScenario.Reminder;
                case ToastScenarioOption.Alarm:
                    return ToastScenario.Alarm;
                case ToastScenarioOption.IncomingCall:
                    return ToastScenario.IncomingCall;
            }
        }

        /// <summary>
        /// Any value other than Long, including unknown ones, gives a short display duration.
        /// </summary>
        private ToastDuration GetDuration(ToastDisplayDuration displayDuration)
        {
            switch (displayDuration)
            {
                case ToastDisplayDuration.Short:
                default:
                    return ToastDuration.Short;
                case ToastDisplayDuration.Long:
                    return ToastDuration.Long;
            }
        }

        private AdaptiveTextAlign GetAdaptiveTextAlign(ToastAdaptiveTextAlign align)
        {
            switch (align)
            {
                case ToastAdaptiveTextAlign.Default:
                default:
                    return AdaptiveTextAlign.Default;
                case ToastAdaptiveTextAlign.Auto:
                    return AdaptiveTextAlign.Auto;
                case ToastAdaptiveTextAlign.Left:
                    return AdaptiveTextAlign.Left;
                case ToastAdaptiveTextAlign.Center:
                    return AdaptiveTextAlign.Center;
                case ToastAdaptiveTextAlign.Right:
                    return AdaptiveTextAlign.Right;
            }
        }

        /// <summary>
        /// Values not listed, and any added to the contract enum later, map to
        /// AdaptiveTextStyle.Default.
        /// </summary>
        private AdaptiveTextStyle GetAdaptiveTextStyle(ToastAdaptiveTextStyle style)
        {
            switch (style)
            {
                case ToastAdaptiveTextStyle.Default:
                default:
                    return AdaptiveTextStyle.Default;
                case ToastAdaptiveTextStyle.Caption:
                    return AdaptiveTextStyle.Caption;
                case ToastAdaptiveTextStyle.Body:
                    return AdaptiveTextStyle.Body;
                case ToastAdaptiveTextStyle.Base:
                    return AdaptiveTextStyle.Base;
                case ToastAdaptiveTextStyle.Subtitle:
                    return AdaptiveTextStyle.Subtitle;
                case ToastAdaptiveTextStyle.Title:
                    return AdaptiveTextStyle.Title;
                case ToastAdaptiveTextStyle.Subheader:
                    return AdaptiveTextStyle.Subheader;
                case ToastAdaptiveTextStyle.Header:
                    return AdaptiveTextStyle.Header;
                case ToastAdaptiveTextStyle.TitleNumeral:
                    return AdaptiveTextStyle.TitleNumeral;
                case ToastAdaptiveTextStyle.SubheaderNumeral:
                    return AdaptiveTextStyle.SubheaderNumeral;
                case ToastAdaptiveTextStyle.HeaderNumeral:
                    return AdaptiveTextStyle.HeaderNumeral;
                case ToastAdaptiveTextStyle.CaptionSubtle:
                    return AdaptiveTextStyle.CaptionSubtle;
                case ToastAdaptiveTextStyle.BodySubtle:
                    return AdaptiveTextStyle.BodySubtle;
                case ToastAdaptiveTextStyle.BaseSubtle:
                    return AdaptiveTextStyle.BaseSubtle;
                case ToastAdaptiveTextStyle.SubtitleSubtle:
                    return AdaptiveTextStyle.SubtitleSubtle;
                case ToastAdaptiveTextStyle.TitleSubtle:
                    return AdaptiveTextStyle.TitleSubtle;
                case ToastAdaptiveTextStyle.SubheaderSubtle:
                    return AdaptiveTextStyle.SubheaderSubtle;
                case ToastAdaptiveTextStyle.SubheaderNumeralSubtle:
                    return AdaptiveTextStyle.SubheaderSubtle;
            }
        }

        private AdaptiveImageAlign GetAdaptiveImageAlign(ToastAdaptiveImageAlign align)
        {
            switch (align)
            {
                case ToastAdaptiveImageAlign.Default:
                default:
                    return AdaptiveImageAlign.Default;
                case ToastAdaptiveImageAlign.Stretch:
                    return AdaptiveImageAlign.Stretch;
                case ToastAdaptiveImageAlign.Left:
                    return AdaptiveImageAlign.Left;
                case ToastAdaptiveImageAlign.Right:
                    return AdaptiveImageAlign.Right;
                case ToastAdaptiveImageAlign.Center:
                    return AdaptiveImageAlign.Center;
            }
        }

        private AdaptiveImageCrop GetAdaptiveImageCrop(ToastAdaptiveImageCrop crop)
        {
            switch (crop)
            {
                case ToastAdaptiveImageCrop.Default:
                default:
                    return AdaptiveImageCrop.Default;
                case ToastAdaptiveImageCrop.Circle:
                    return AdaptiveImageCrop.Circle;
                case ToastAdaptiveImageCrop.None:
                    return AdaptiveImageCrop.None;
            }
        }            

        /// <summary>
        /// Maps text stacking for a subgroup; unmatched values stack by the toolkit default.
        /// </summary>
        private AdaptiveSubgroupTextStacking GetAdaptiveSubgroupTextStacking (ToastSubgroupTextStacking textStacking)
        {
            switch (textStacking)
            {
                case ToastSubgroupTextStacking.Default:
                default:
                    return AdaptiveSubgroupTextStacking.Default;
                case ToastSubgroupTextStacking.Top:
                    return AdaptiveSubgroupTextStacking.Top;
                case ToastSubgroupTextStacking.Center:
                    return AdaptiveSubgroupTextStacking.Center;
                case ToastSubgroupTextStacking.Bottom:
                    return AdaptiveSubgroupTextStacking.Bottom;
            }
        }

        /// <summary>
        /// Crop for the app logo set in GetToastBindingGeneric; unmatched values use the default
        /// crop.
        /// </summary>
        private ToastGenericAppLogoCrop GetToastGenericAppLogoCrop(ToastLogoImageHintCrop hintCrop)
        {
            switch (hintCrop)
            {
                case ToastLogoImageHintCrop.Default:
                default:
                    return ToastGenericAppLogoCrop.Default;
                case ToastLogoImageHintCrop.None:
                    return ToastGenericAppLogoCrop.None;
                case ToastLogoImageHintCrop.Circle:
                    return ToastGenericAppLogoCrop.Circle;
            }
        }

       

        /// <summary>
        /// Only High raises priority; every other value gives the default priority.
        /// </summary>
        private ToastNotificationPriority GetToastNotificationPriority(ToastPriority priority)
        {
            switch (priority)
            {
                case ToastPriority.Default:
                default:
                    return ToastNotificationPriority.Default;
                case ToastPriority.High:
                    return ToastNotificationPriority.High;
            }
        }

        /// <summary>
        /// An empty id gives an empty string. With ShowTextWithoutLookingUpAppResourceDictionary
        /// set, the id itself is the text and only tokens are replaced. Otherwise the id is looked
        /// up in the resources for Resources.Culture; a hit has its tokens replaced, while a miss
        /// returns the id unchanged with its tokens untouched. WordingTokenDictionary is enumerated
        /// directly on both token paths, so it must be non-null there.
        /// </summary>
        public string GetDisplayText(ToastNotificationModel toastNotificationModel, string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                return string.Empty;
            }

            if (toastNotificationModel.ShowTextWithoutLookingUpAppResourceDictionary)
            {
                foreach (var item in toastNotificationModel.WordingTokenDictionary)
                {
                    // Tokens are replaced one entry at a time in dictionary order, each pass
                    // working on the result of the one before.
                    resourceId = Helpers.TokenHelper.ReplaceToken(resourceId, item.Key, item.Value);
                }
                return resourceId;
            }

            string displayText = RalveZa.UI.Strings.Resources.ResourceManager.GetString(resourceId, RalveZa.UI.Strings.Resources.Culture);
            
            // A null or empty resource result is treated as a miss and the raw id is shown
            // instead.
            if (string.IsNullOrEmpty(displayText))
            {
                displayText = resourceId;
            }
            else
            {
                // Replace tokens if get string from resource successfully
                foreach (var item in toastNotificationModel.WordingTokenDictionary)
                {
                    displayText = Helpers.TokenHelper.ReplaceToken(displayText, item.Key, item.Value);
                }
            }

            return displayText;
        }
    }
}
