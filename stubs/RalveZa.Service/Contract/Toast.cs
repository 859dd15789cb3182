// Stand-in for the RalveZa service's toast contract (RalveZa.Contract.Toast), written from RalveZa.UI's callers
// (RalveZaUiProvider renders these models with the toast builder; DeepLinkManager keys on GenericToastAction).
namespace RalveZa.Contract.Toast
{
    using System;
    using System.Collections.Generic;

    public interface IToast
    {
        /// <summary>
        /// The toasts waiting to be shown.
        /// </summary>
        IEnumerable<ToastNotificationModel> GetList();

        bool RemoveAll();

        bool ActionTriggered(ActionInfo actionInfo);
    }

    /// <summary>
    /// What the user did on a shown toast (the values the UI put in the toast's arguments, and the user's input).
    /// </summary>
    public class ActionInfo
    {
        public string ActionId { get; set; }

        public string ToastId { get; set; }

        public string Contract { get; set; }

        public string FriendlyName { get; set; }

        public string BodyUrl { get; set; }

        public IDictionary<string, string> UserInputs { get; set; } = new Dictionary<string, string>();

        public override string ToString() => $"{Contract}/{FriendlyName} toast {ToastId} action {ActionId}";
    }

    public enum GenericToastAction
    {
        ProximityExternalMonitor,
        NetworkAnalysisComplete,
        AnalysisComplete,
        BatteryBoostAgentNotFound,
        BatteryBoostWeeklyCalibration,
        ProximityWalkAwayLock
    }

    public class ToastNotificationModel
    {
        public Guid Id { get; set; }

        public string FriendlyName { get; set; }

        public string Contract { get; set; }

        public string Url { get; set; }

        public bool IsWithdrawal { get; set; }

        public bool IsUpdate { get; set; }

        public TimeSpan Expiry { get; set; }

        public bool SuppressPopup { get; set; }

        public ToastPriority Priority { get; set; }

        public ToastScenarioOption ScenarioOption { get; set; }

        public ToastDisplayDuration DisplayDuration { get; set; }

        public DateTime DisplayTimestamp { get; set; }

        public ToastActionType ActionType { get; set; }

        public string LogoImageId { get; set; }

        public ToastLogoImageHintCrop AppLogoHintCrop { get; set; }

        public string HeroImageId { get; set; }

        public string AttributionText { get; set; }

        public bool ShowTextWithoutLookingUpAppResourceDictionary { get; set; }

        public List<KeyValuePair<string, string>> NotificationData { get; set; }

        public List<KeyValuePair<string, string>> WordingTokenDictionary { get; set; } = new List<KeyValuePair<string, string>>();

        public List<ToastTextBoxModel> TextBoxes { get; set; } = new List<ToastTextBoxModel>();

        public List<ToastDropdownModel> Dropdowns { get; set; } = new List<ToastDropdownModel>();

        public List<ToastButtonModel> Buttons { get; set; } = new List<ToastButtonModel>();

        public List<ToastContextMenuItemModel> ContextMenu { get; set; } = new List<ToastContextMenuItemModel>();

        /// <summary>
        /// ToastAdaptiveText, ToastAdaptiveProgressBar or ToastAdaptiveGroup items.
        /// </summary>
        public List<object> VisualChildren { get; set; } = new List<object>();
    }

    public class ToastTextBoxModel
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string PlaceholderText { get; set; }
    }

    public class ToastDropdownModel
    {
        public string DropdownId { get; set; }

        public string DropdownTitleId { get; set; }

        public string DropdownDefaultSelectionBoxItemId { get; set; }

        public List<ToastDropdownItemModel> DropdownItems { get; set; } = new List<ToastDropdownItemModel>();
    }

    public class ToastDropdownItemModel
    {
        public string ItemId { get; set; }

        public string Text { get; set; }
    }

    public class ToastButtonModel
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public ToastButtonType Type { get; set; }
    }

    public class ToastContextMenuItemModel
    {
        public string Id { get; set; }

        public string Text { get; set; }
    }

    public class ToastAdaptiveText
    {
        public string Text { get; set; }

        public ToastAdaptiveTextAlign HintAlign { get; set; }

        public int? HintMaxLines { get; set; }

        public int? HintMinLines { get; set; }

        public ToastAdaptiveTextStyle HintStyle { get; set; }

        public bool? HintWrap { get; set; }
    }

    public class ToastAdaptiveProgressBar
    {
        public string Status { get; set; }

        public string Title { get; set; }

        public string Value { get; set; }

        public string ValueStringOverride { get; set; }
    }

    public class ToastAdaptiveGroup
    {
        public List<ToastAdaptiveSubgroup> Children { get; set; } = new List<ToastAdaptiveSubgroup>();
    }

    public class ToastAdaptiveSubgroup
    {
        public int? HintWeight { get; set; }

        public ToastSubgroupTextStacking HintTextStacking { get; set; }

        /// <summary>
        /// ToastAdaptiveText or ToastAdaptiveImage items.
        /// </summary>
        public List<object> Children { get; set; } = new List<object>();
    }

    public class ToastAdaptiveImage
    {
        public string Source { get; set; }

        public string AlternateText { get; set; }

        public ToastAdaptiveImageAlign HintAlign { get; set; }

        public ToastAdaptiveImageCrop HintCrop { get; set; }

        public bool? HintRemoveMargin { get; set; }
    }

    public enum ToastActionType { Custom, Snooze }

    public enum ToastButtonType { Custom, Snooze, Dismiss }

    public enum ToastPriority { Default, High }

    public enum ToastScenarioOption { Default, Reminder, Alarm, IncomingCall }

    public enum ToastDisplayDuration { Short, Long }

    public enum ToastLogoImageHintCrop { Default, None, Circle }

    public enum ToastAdaptiveTextAlign { Default, Auto, Left, Center, Right }

    public enum ToastAdaptiveTextStyle
    {
        Default, Caption, Body, Base, Subtitle, Title, Subheader, Header, TitleNumeral, SubheaderNumeral, HeaderNumeral,
        CaptionSubtle, BodySubtle, BaseSubtle, SubtitleSubtle, TitleSubtle, SubheaderSubtle, SubheaderNumeralSubtle
    }

    public enum ToastAdaptiveImageAlign { Default, Stretch, Left, Right, Center }

    public enum ToastAdaptiveImageCrop { Default, Circle, None }

    public enum ToastSubgroupTextStacking { Default, Top, Center, Bottom }
}
