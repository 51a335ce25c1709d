using System;
using System.Collections.Generic;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Repositories.Preference
{
    /// <summary>
    /// Defines a struct that presents an item in the preference table
    /// </summary>
    public struct PreferenceItem
    {
        /// <summary>
        /// Application ID
        /// </summary>
        public string AppID;

        /// <summary>
        /// Preference type
        /// </summary>
        public string Type;

        /// <summary>
        /// If the preference is in enabled state
        /// </summary>
        public int IsEnabled;

        /// <summary>
        /// IsEnabled is an int rather than a bool, matching the integer stored in the table.
        /// </summary>
        public PreferenceItem(string appID, string type, int isEnabled)
        {
            AppID = appID;
            Type = type;
            IsEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Defines a MessagePreferenceRepository component
    /// </summary>
    public class MessagePreferenceRepository : IMessagePreferenceAgent
    {
        /// <summary>
        /// Defines an MessagePreferenceTable object
        /// </summary>
        private MessagePreferenceTable _messagePreferenceTable;

        /// <summary>
        /// Initializes a new instance of the MessagePreferenceRepository class
        /// </summary>
        public MessagePreferenceRepository()
        {
            // Construction ensures the preference table exists.
            Initialize();
        }

        /// <summary>
        /// Saves a single (app + type) preference record
        /// </summary>
        /// <param name="item">item whose preference is saved</param>
        /// <returns>true if successfully saved or false otherwise</returns>
        public bool AddToPreference(PreferenceItem item)
        {
            // Whether a second record for the same app and type adds a row or replaces one depends
            // on MessagePreferenceTable.
            return _messagePreferenceTable.AddToPreference(item);
        }

        /// <summary>
        /// Gets all preference entries value
        /// </summary>
        /// <returns>a collection PreferenceItems representing all items in the preference</returns>
        public IEnumerable<PreferenceItem> GetAllPreferences()
        {
            return _messagePreferenceTable.GetAllPreferences();
        }

        /// <summary>
        /// Gets all preferences of a certain app ID
        /// </summary>
        /// <param name="appID">App ID of the entry</param>
        /// <returns>a collection PreferenceItems with the app ID</returns>
        public IEnumerable<PreferenceItem> GetPreferencesByApp(string appID)
        {
            return _messagePreferenceTable.GetPreferencesByApp(appID);
        }

        /// <summary>
        /// Gets all preferences of a certain type
        /// </summary>
        /// <param name="type">type of the preference</param>
        /// <returns>a collection PreferenceItems with the type</returns>
        public IEnumerable<PreferenceItem> GetPreferencesByType(string type)
        {
            return _messagePreferenceTable.GetPreferencesByType(type);
        }

        /// <summary>
        /// Cleans up preferences created by an app
        /// </summary>
        /// <param name="appID">App ID to remove</param>
        /// <returns>True when successfully cleaned up or false otherwise</returns>
        public bool RemoveFromPreferenceByApp(string appID)
        {
            return _messagePreferenceTable.RemoveFromPreferenceByApp(appID);
        }

        /// <summary>
        /// Cleans up preferences created under a type
        /// </summary>
        /// <param name="type">Type to remove</param>
        /// <returns>True when successfully cleaned up or false otherwise</returns>
        public bool RemoveFromPreferenceByType(string type)
        {
            return _messagePreferenceTable.RemoveFromPreferenceByType(type);
        }

        /// <summary>
        /// Initializes the internal preference, creates a preference table if needed
        /// </summary>
        private void Initialize()
        {
            _messagePreferenceTable = MessagePreferenceTable.GetInstance();
            _messagePreferenceTable.CreateTable();
            Logger.Info("MessagePreferenceRepository : Message preference has sucessfully initialized.");
        }
    }
}
