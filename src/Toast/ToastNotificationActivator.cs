using Torritix.Asimov.Logger;
using Microsoft.QueryStringDotNET;
using RalveZa.Contract.Toast;
using RalveZa.UI.Helpers;
using RalveZa.UI.Services;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace RalveZa.UI.Toast
{
    /// <summary>
    /// A key and value the user entered in a toast (text box or selection box).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        /// <summary>
        /// Both strings are marshalled as native wide-character pointers to match the layout
        /// Windows passes.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }

    /// <summary>
    /// The Windows COM interface called when a toast or one of its buttons is clicked.
    /// </summary>
    [ComImport, Guid("53E31837-6600-4A81-9395-75CFFE746F94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INotificationActivationCallback
    {
        /// <summary>
        /// The parameter order and types must stay as they are, since Windows calls this through
        /// the interface with this GUID. SizeParamIndex 3 sizes the data array from count.
        /// </summary>
        void Activate(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
            [In, MarshalAs(UnmanagedType.U4)] uint count);
    }

    /// <summary>
    /// Handles the clicks on the application's toasts: reads back the arguments the toast was built with
    /// (<see cref="RalveZaUiProvider"/>) and the user's input, tells the service which action was triggered
    /// and opens the page of a deep link.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B1F0C3E2-7A4D-4C59-9E2B-5D8A6F1C3E47")]
    public class ToastNotificationActivator : INotificationActivationCallback
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ToastNotificationActivator));

        /// <summary>
        /// These argument names must match the ones the toast arguments were built with, or the
        /// values read back as null.
        /// </summary>
        private const string TOAST_ACTION_ID = "actionId";
        private const string TOAST_ID = "toastId";
        private const string TOAST_CONTRACT = "contract";
        private const string FRIENDLYNAME = "friendlyName";
        private const string BODY_URL = "bodyUrl";
        /// <summary>
        /// Action id that marks a click on the toast body rather than on a button.
        /// </summary>
        private const string CLICK_ON_TOAST_ACTION_ID = "F6153A96-A46E-497E-9C5C-E03E9D7C0610";

        /// <summary>
        /// Called by Windows when a toast or one of its buttons is clicked.
        /// </summary>
        /// <param name="appUserModelId">The application user model id of the toast.</param>
        /// <param name="invokedArgs">The arguments of the clicked toast or button.</param>
        /// <param name="data">The user's input.</param>
        /// <param name="count">The number of inputs.</param>
        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint count)
        {
            _Logger.Info($"Toast activated: {invokedArgs}");
            // Windows calls in on a COM thread. Invoke runs the handling on the UI thread and
            // waits for it to finish before returning to Windows.
            Application.Current.Dispatcher.Invoke(() => OnActivated(invokedArgs, data, count));
        }

        private void OnActivated(string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint count)
        {
            // Arguments missing from the string come back as null through GetValue.
            QueryString args = QueryString.Parse(invokedArgs);
            var actionInfo = new ActionInfo
            {
                ActionId = GetValue(args, TOAST_ACTION_ID),
                ToastId = GetValue(args, TOAST_ID),
                Contract = GetValue(args, TOAST_CONTRACT),
                FriendlyName = GetValue(args, FRIENDLYNAME),
                BodyUrl = GetValue(args, BODY_URL)
            };
            // The marshaller sizes data from count. A duplicate key keeps the value of the later
            // entry.
            for (int i = 0; i < count; i++)
            {
                actionInfo.UserInputs[data[i].Key] = data[i].Value;
            }

            try
            {
                // A failure here is logged and does not stop the deep link from opening.
                new ToastService().ActionTriggered(actionInfo);
            }
            catch (Exception e)
            {
                _Logger.Error($"Failed to hand on toast action {actionInfo}", e);
            }

            // A click on the toast body carries its deep link in the body url, a button its deep link as action id.
            string deepLinkId = actionInfo.ActionId == CLICK_ON_TOAST_ACTION_ID ? actionInfo.BodyUrl : actionInfo.ActionId;

            // The cast yields null if the current application is not an App, and then the link
            // opens directly.
            var app = Application.Current as App;
            if (app != null && app.IsUiFirstInstanceTriggeredByActionCenter)
            {
                // The process was started only for this activation: end it, and open the page once it let go of the single instance.
                app.Exit += (sender, e) => LaunchDeepLink(deepLinkId);
                app.Shutdown();
            }
            else
            {
                LaunchDeepLink(deepLinkId);
            }
        }

        private static void LaunchDeepLink(string deepLinkId)
        {
            try
            {
                // A null or empty id does nothing. Success is logged only when LaunchIfExisted
                // reports true.
                if (!string.IsNullOrEmpty(deepLinkId) && new DeepLinkManager().LaunchIfExisted(deepLinkId))
                {
                    _Logger.Info($"Deep link {deepLinkId} launched");
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"Failed to launch deep link {deepLinkId}", e);
            }
        }

        private static string GetValue(QueryString args, string name)
        {
            // Returns null instead of throwing when the name is absent.
            return args.TryGetValue(name, out string value) ? value : null;
        }
    }
}
