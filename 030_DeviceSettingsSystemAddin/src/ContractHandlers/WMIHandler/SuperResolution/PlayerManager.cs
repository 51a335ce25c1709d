/*
 * Tracks which configured player applications are currently running. FilterCurrentOpenPlayerList
 * rebuilds the shared static CurrentOpenPlayerList from scratch. It passes each configured Player
 * to ProcessAppMapping, which looks up processes by executable name and adds the Player object
 * itself to that list, stamped with the PID of a matching process. For the browser names in the
 * filter list, only processes that own a main window count. The ref flag reports whether at least
 * one player was found running.
 */
namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Management;
    using Evritra.VantageService.Utilities.LogUtil;

    /// <summary>
    /// The PlayerManager class.
    /// </summary>
    public class PlayerManager
    {
        private static ManagementEventWatcher eventWatcher;

        private static List<Player> _playerList = new List<Player>();

        private static List<Player> _currentOpenPlayerList;

        private static  List<string> _multipleProcessFilterList = new List<string>() { "msedge", "chrome" };

        /// <summary>
        /// Gets CurrentOpenPlayerList.
        /// </summary>
        public static List<Player> CurrentOpenPlayerList
        {
            get
            {
                // Created on first access, so callers and the methods below never see null.
                if (_currentOpenPlayerList == null)
                {
                    _currentOpenPlayerList = new List<Player>();
                }

                return _currentOpenPlayerList;
            }
        }

        public static event EventHandler<Player> OnPlayerExit;

        public static event EventHandler<Player> OnPlayerLaunch;

        /// <summary>
        /// The FilterCurrentOpenPlayerList method.
        /// </summary>
        /// <param name="playerList">player list.</param>
        /// <param name="bIsMainWndToCheckSrState">check SR state result.</param>
        public static void FilterCurrentOpenPlayerList(List<Player> playerList, ref bool bIsMainWndToCheckSrState)
        {
            _playerList = playerList;
            // Reset and clear first so the result reflects only this pass; entries from an earlier
            // call do not survive.
            bIsMainWndToCheckSrState = false;
            CurrentOpenPlayerList.Clear();

            foreach (var item in playerList)
            {
                bool isTargetAppPresent = false;
                ProcessAppMapping(item, ref isTargetAppPresent);

                // Once any player sets the flag it stays true, and later players that are not
                // running cannot clear it.
                if (!bIsMainWndToCheckSrState)
                {
                    bIsMainWndToCheckSrState = isTargetAppPresent;
                }
            }
        }

        /// <summary>
        /// The ProcessAppMapping method.
        /// </summary>
        /// <param name="player">player.</param>
        /// <param name="bCheckSRState">check SR state result.</param>
        public static void ProcessAppMapping(Player player, ref bool bCheckSRState)
        {
            try
            {
                // Turns a configured name into a process name: " Chrome.EXE " becomes "chrome".
                var processName = player.Name.ToLower().Replace(".exe", string.Empty).Trim();
                var processes = System.Diagnostics.Process.GetProcessesByName(processName);

                // For these names only processes with a main window are kept, so such a browser
                // with no open window is treated as not running.
                if(_multipleProcessFilterList.Contains(processName))
                {
                    Logger.Info($"find {processName} in the filter list");
                    processes = MultipleProcessFilter(processes);
                }

                foreach (var process in processes)
                {
                    // A player already in the list is skipped. Each player is therefore added at
                    // most once and keeps the PID of the first matching process, even when several
                    // processes match.
                    var existPlayer = CurrentOpenPlayerList.Where(x => x.Name.ToLower() == player.Name.Trim().ToLower()).FirstOrDefault();

                    if (existPlayer == null)
                    {
                        Logger.Info("add process to open list: " + processName);                      
                        player.Pid = process.Id;                      
                        CurrentOpenPlayerList.Add(player);
                        bCheckSRState = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a null Name, is logged and not rethrown, so the caller's
                // loop goes on with the remaining players.
                Logger.Error("SR:ExitedEvent error " + player.Name + " " + e.Message);
            }
        }

        private static System.Diagnostics.Process[] MultipleProcessFilter(System.Diagnostics.Process[] list)
        {
            List<System.Diagnostics.Process> result = new List<System.Diagnostics.Process>();
            try
            {
                var processName = "";
                int effectProcessId = 0;
                int filteredOutCount = 0;
                foreach (var process in list)
                {
                    // A zero MainWindowHandle means the process has no main window; such processes
                    // are counted but dropped.
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        result.Add(process);
                        processName = process.ProcessName;
                        effectProcessId = process.Id;
                    }
                    else
                    {
                        ++filteredOutCount;
                    }
                }

                // Logs only when a windowed process was found, and names the last one seen;
                // otherwise effectProcessId stays 0.
                if(effectProcessId > 0)
                {
                    Logger.Info($"Process filter: ProcessName = {processName}, PID = {effectProcessId}. AssociateProcessCount = {filteredOutCount}");  
                }
            }
            catch (Exception e)
            {
                Logger.Error("MultipleProcessCheck error " + e.Message);               
            }

            // If enumeration throws, the processes kept before the error are still returned.
            return result.ToArray();
        }
    }
}
