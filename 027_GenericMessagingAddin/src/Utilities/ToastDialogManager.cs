/*
 * Tracks shown toasts by dialog id in a static dictionary, so a later request can hide one by its
 * id.
 */
using System;
using System.Collections.Generic;
using Evritra.Modern.Notifications.Toast;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public class ToastDialogManager
    {
        private static Dictionary<Guid, ModernToast> _dicToast = new Dictionary<Guid, ModernToast>();

        public static void AddToast(Guid toastDialogId, ModernToast toast)
        {
            try
            {
                // A toast added under an existing id replaces the earlier one, which stays on
                // screen but can no longer be hidden through this class.
                _dicToast[toastDialogId] = toast;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Failed to add toast. error: {ex.Message}");
            }
        }

        /// <summary>
        /// Hides the toast and forgets it, so a second call with the same id returns false. The
        /// result pairs a success flag with the message that was logged.
        /// </summary>
        public static Tuple<bool, string> HideToast(Guid toastDialogId)
        {
            if (_dicToast.ContainsKey(toastDialogId))
            {
                _dicToast[toastDialogId].Hide();
                _dicToast.Remove(toastDialogId);
                var success = $"Success to hide toast. ToastDialogId {toastDialogId}";
                LogUtil.Logger.Info(success);
                return new Tuple<bool, string>(true, success);
            }
            else
            {
                var errorMsg = $"ToastDialogId don't exist. ToastDialogId {toastDialogId}";
                LogUtil.Logger.Info(errorMsg);
                return new Tuple<bool, string>(false, errorMsg);
            }
        }
    }
}
