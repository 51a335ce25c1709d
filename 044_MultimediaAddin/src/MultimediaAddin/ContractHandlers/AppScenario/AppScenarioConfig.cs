/*
 * Data classes that Json.NET fills from the cloud "AppScenario" setting: categories, each holding
 * app entries grouped by type with their names.
 */
using System.Collections.Generic;

using Microsoft.Win32;

using Newtonsoft.Json;

using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
    public class AppScenarioList
    {
        public List<Item> ProcessInfo;
        /// <summary>
        /// Each constructor creates empty lists, so JSON that omits a list still yields an empty
        /// one rather than null.
        /// </summary>
        public AppScenarioList()
        {
            ProcessInfo = new List<Item>();
        }
    }

    public class Item
    {
        public string Category;
        public List<AppInfo> Process;

        public Item()
        {
            Process = new List<AppInfo>();
        }
    }

    public class AppInfo
    {
        public string AppType;
        public List<string> Name;

        public AppInfo()
        {
            Name = new List<string>();
        }
    }

    /// <summary>
    /// Category name constants; WinEventReceived parses category text against the SceneCategory
    /// enum instead.
    /// </summary>
    public class SCENECATEGORY_NAME
    {
        public const string Default     = "Default";
        public const string Dackstage   = "Dackstage";
        public const string Music       = "Music";
        public const string VideoCall   = "VideoCall";

        static List<string> _sceneNameList;
    }
}
