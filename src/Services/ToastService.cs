/*
 * Wraps the toast contract for the UI: listing, clearing and acting on toast notifications, plus
 * the global notification setting and its lock flag. The contract is created lazily from the
 * shared client and kept in a static field. The setting and its lock flag are cached per instance
 * after their first successful read. A failed read reports true and leaves the cache empty, so the
 * next read retries.
 */
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using System.Collections.Generic;
using System;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.Services
{
    public class ToastService : BaseCoreService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ToastService));
        static IToast _toast = null;

        private static IToast GetToastContract()
        {
            if (_toast == null)
            {
                // Created on first use and shared by all instances.
                _toast = TheDoClient.Create<IToast>(new ClientInfo(App.RalveZaClientName, App.CurrentVersion));
            }
            return _toast;
        }

        public List<ToastNotificationModel> GetToastNotifications()
        {
            // Copies the contract's list into a new List; exceptions from the contract or from the
            // copy reach the caller.
            List<ToastNotificationModel> toastList = new List<ToastNotificationModel>(GetToastContract().GetList());
            _Logger.Info($"Got { toastList?.Count } toasts");
            return toastList;
        }

        public bool RemoveAll()
        {
            // Returns the contract's own success flag, which is only logged here; exceptions from
            // the contract propagate, unlike in the setting properties below.
            var result = GetToastContract().RemoveAll();
            _Logger.Info("Flush toast " + (result ? "success" : "failed"));
            return result;
        }

        public bool ActionTriggered(ActionInfo actionInfo)
        {
            var result = GetToastContract().ActionTriggered(actionInfo);
            _Logger.Info("Toast action triggered " + (result ? "success" : "failed"));
            return result;
        }
        
        #region ToastGlobalNotification
        /// <summary>
        /// Null until the first successful read or successful set. Once filled, reads no longer
        /// query the store, so later changes made elsewhere are not seen by this instance.
        /// </summary>
        private bool? _EnableToastGlobalNotification = null;

        private bool? _EnableToastGlobalNotificationLocked = null;

        public bool GlobalNotification
        {
            get
            {
                    try
                    {
                        if (this._EnableToastGlobalNotification == null)
                        {
                            this._EnableToastGlobalNotification = (bool)GetSettingValue("IToast.GlobalNotification");
                        }
                        return (bool)this._EnableToastGlobalNotification;
                    }
                    catch (Exception e)
                    {
                        _Logger.Error(this.Name + ": GetSettingValue raised on exception for the setting IToast.GlobalNotification", e);
                    }
                    // Reached only after a failed read: notifications are reported as on without
                    // caching, so the next read queries again.
                    return true;
            }
            set
            {
                try
                {
                    var result = SetSettingValue("IToast.GlobalNotification", value);
                    // The cache takes the new value only on a successful result, so a failed or
                    // cancelled change keeps the old cached value.
                    if (SettingsChangeResultEx.IsSucceeded(result))
                    {
                        _EnableToastGlobalNotification = value;
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error(this.Name + ": SetSettingValue raised on exception for the setting IToast.GlobalNotification", e);
                    throw; //As we have configured to think it is always available
                }
            }
        }

        public bool GlobalNotificationLocked
        {
            get
            {
                    try
                    {
                        if (this._EnableToastGlobalNotificationLocked == null)
                        {
                            this._EnableToastGlobalNotificationLocked = GetSettingLocked("IToast.GlobalNotification");
                        }
                        return (bool)this._EnableToastGlobalNotificationLocked;
                    }
                    catch (Exception e)
                    {
                        _Logger.Error(this.Name + ": GetSettingLocked raised on exception for the setting IToast.GlobalNotification", e);
                    }
                    // A failed lock read reports the setting as locked, the opposite of the audio
                    // and proximity services, which report unlocked on failure.
                    return true;
            }
        }
        #endregion

    }
}
