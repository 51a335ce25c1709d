using System;
using Evritra.VantageService.Utilities.LogUtil;
using Win = Microsoft.Win32;

namespace GaldeRia.Services
{
    /// <summary>
    /// Handler for customer feedback agent
    /// </summary>
    public class CustomerFeedbackAgent
    {
        public const string USERID = "UserID";
        /// <summary>
        /// Creates the customer feedback key and stores a new GUID as its user identifier if none exists.
        /// </summary>
        public void CreateRegistryKeys()
        {
            try
            {
                string keyPath = @"Software\Evritra\Customer Feedback";
                // Forces the 32-bit view so 32-bit and 64-bit processes read and write the same
                // key.
                Win.RegistryKey rootKey = Win.RegistryKey.OpenBaseKey(Win.RegistryHive.CurrentUser, Win.RegistryView.Registry32);
                Win.RegistryKey feedbackKey = rootKey.OpenSubKey(keyPath, true);
                // Read before a missing key is created, so a new key always gets an ID.
                object regValue = feedbackKey?.GetValue(USERID);
                if (feedbackKey == null)
                {
                    feedbackKey = rootKey.CreateSubKey(keyPath, Win.RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                // An existing ID is kept; a new GUID is written only when the value is absent.
                if (regValue == null)
                {
                    // The GUID is stored as a string value.
                    feedbackKey?.SetValue(USERID, Guid.NewGuid());
                }
            }
            catch (Exception ex)
            {
                // Errors such as denied access are only logged, so the ID is tried again on the
                // next daily run.
                Logger.Log(Logger.Level.Warning, $"CustomerFeedbackAgent: Exception while registering keys, error message: {ex.Message}");
            }
        }
    }
}
