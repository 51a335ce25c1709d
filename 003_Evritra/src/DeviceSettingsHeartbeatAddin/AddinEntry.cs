/*
 * Implements the device-settings heartbeat add-in, which is exported through MEF as an IAddin. It
 * forwards requests to RequestDispatcher. Scheduler and session-change events drive a set of
 * once-per-calendar-day checks. Each check keeps its last-run time under
 * HKEY_CURRENT_USER\Helper.REGKEY_HEARTBEAT_ADDIN as a QWORD count of seconds since 1970-01-01,
 * using the value names in Helper. A scheduler tick runs the menu check, the heartbeat-metrics
 * check and the file-assistant tag update in that order. A session change skips the heartbeat
 * metrics.
 */
using Evritra.Modern.Contracts.APS;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.ComponentModel.Composition;
using System;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace DeviceSettingsHeartbeatAddin
{
    [Export(typeof(GarneVel.Addin.IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "DeviceSettingsHeartbeatAddin";

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override Evritra.VantageService.Utilities.Contract.Response HandleRequest(Evritra.VantageService.Utilities.Contract.Request req, Action<Response> progressCallback)
        {
            // Requests are not handled here; the dispatcher's response and progress callbacks are
            // passed through unchanged.
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            // The null-conditional means a null event is logged as null rather than throwing.
            Logger.Info(eventArgs?.ToIntentedJson());
            // check if menu items need update every 24h
            UpdateMenuItem();
            // update heartbeat switch
            UpdateHeartbeatMetrics();

            /**
             * Check file assist tag by Hypothesis
             */
            Entry.FileAssistantTag.UpdateFileAssistantTagByHypothesis();
        }

        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            Logger.Info(eventArgs?.ToIntentedJson());
            // Session changes refresh only the menu and the file-assistant tag, so heartbeat
            // timestamps advance only on scheduler events.
            UpdateMenuItem();

            /**
             * Check file assist tag by Hypothesis
             */
            Entry.FileAssistantTag.UpdateFileAssistantTagByHypothesis();
        }

        /// <summary>
        /// Returns true when the stored time falls on an earlier calendar day than today. It only
        /// reads the value and writes nothing back, so it keeps returning true on later calls until
        /// something else stores a newer time.
        /// </summary>
        private bool CheckMenuUpdateSpanTime(string itemName)
        {
            // 1970 to 2000 is 946684800 seconds. That is the floor for the stored value and also
            // the default when the value or key is absent, so a first run always counts as due.
            long ticksOffset = (new DateTime(2000, 1, 1).Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            // Upper bound in the same seconds unit. Clamping to it keeps ticksSave *
            // TicksPerSecond from overflowing and keeps the Add below from going past
            // DateTime.MaxValue.
            long ticksMax = (DateTime.MaxValue.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            long ticksSave = ticksOffset;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Helper.REGKEY_HEARTBEAT_ADDIN))
            {
                if (key != null)
                {
                    // The cast expects a QWORD. CheckSpanTime writes that kind, and other kinds
                    // fail the cast.
                    ticksSave = (long)key.GetValue(itemName, ticksOffset);
                    if (ticksSave < ticksOffset)
                    {
                        ticksSave = ticksOffset;
                    }
                    else if (ticksSave > ticksMax)
                    {
                        ticksSave = ticksMax;
                    }
                    key.Close();
                }
            }

            DateTime dtNow = DateTime.Today;
            // Only dates are compared, not elapsed hours. A time stored at 23:59 one day gives
            // daySpans 1 at 00:01 the next day. A stored time later than today gives a negative
            // span and so false.
            DateTime dtSave = (new DateTime(1970, 1, 1)).Add(TimeSpan.FromTicks(ticksSave * TimeSpan.TicksPerSecond)).Date;
            int daySpans = (dtNow - dtSave).Days;

            Logger.Info(string.Format("key: {0} dtlast: {1}, dtnow: {2}, span: {3}", itemName, dtSave, dtNow, daySpans));
            if (daySpans > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same calendar-day test as CheckMenuUpdateSpanTime. When a day has passed, it also stores
        /// the current time, so a second call later the same day returns false; calling it consumes
        /// that day's run.
        /// </summary>
        private bool CheckSpanTime(string itemName)
        {
            long ticksOffset = (new DateTime(2000, 1, 1).Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            long ticksMax = (DateTime.MaxValue.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            long ticksSave = ticksOffset;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Helper.REGKEY_HEARTBEAT_ADDIN))
            {
                if (key != null)
                {
                    ticksSave = (long)key.GetValue(itemName, ticksOffset);
                    if(ticksSave < ticksOffset)
                    {
                        ticksSave = ticksOffset;
                    }
                    else if (ticksSave > ticksMax)
                    {
                        ticksSave = ticksMax;
                    }
                    key.Close();
                }
            }

            DateTime dtNow = DateTime.Today;
            DateTime dtSave = (new DateTime(1970, 1, 1)).Add(TimeSpan.FromTicks(ticksSave * TimeSpan.TicksPerSecond)).Date;
            int daySpans = (dtNow - dtSave).Days;

            Logger.Info(string.Format("key: {0} dtlast: {1}, dtnow: {2}, span: {3}", itemName, dtSave, dtNow, daySpans));
            if (daySpans > 0)
            {
                // CreateSubKey opens the key for writing and creates it on the first run, whereas
                // the read above used a read-only OpenSubKey.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Helper.REGKEY_HEARTBEAT_ADDIN))
                {
                    if (key != null)
                    {
                        // Seconds since 1970 from local DateTime.Now, written as a QWORD so the
                        // (long) cast in the readers matches.
                        key.SetValue(itemName, (DateTime.Now - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond, RegistryValueKind.QWord);
                        key.Close();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports whether any of the four uninstall keys exists under HKLM in the 32-bit registry
        /// view. Any exception is logged and gives false.
        /// </summary>
        private bool IsInstalledBaiyingApp()
        {
            bool bBaiying = false;
            try
            {
                string[] keys = { Helper.REGVAL_BAIYING_DAAS, Helper.REGVAL_BAIYING_MOBILE, Helper.REGVAL_BAIYING_PRELOAD, Helper.REGVAL_BAIYING_OFFICIAL };

                // The 32-bit view is forced, so on a 64-bit system the lookup goes to the 32-bit
                // (WOW6432Node) side, whatever the process bitness.
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    foreach (string item in keys)
                    {
                        using (RegistryKey subkey = hklm.OpenSubKey(item))
                        {
                            if (subkey != null)
                            {
                                bBaiying = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Exception on check Baiying installation: " + ex.Message);
            }
            return bBaiying;
        }

        /// <summary>
        /// Runs the menu status check at most once per calendar day. That limit holds only as far
        /// as LastMenuUpdateTime is kept current.
        /// </summary>
        private void UpdateMenuItem()
        {
            if (CheckMenuUpdateSpanTime(Helper.REGVAL_LAST_MENU_UPDATE_TIME))
            {
                Logger.Info("UpdateMenuItem->CheckMenuUpdateSpanTime True");
                Entry.MenuUpdate.CheckMenuStatus();
            }
            else
            {
                Logger.Info("UpdateMenuItem->CheckMenuUpdateSpanTime False");
            }
        }

        /// <summary>
        /// Decides which of the three heartbeat metrics are due today and makes one
        /// CheckMetricsStatus call when at least one is due.
        /// </summary>
        private void UpdateHeartbeatMetrics()
        {
            try
            {
                bool bVantage = false;
                bool bBaiying = false;
                bool bRouteCap = false;

                string vantage = "0";
                string baiying = "0";

                // The toggles are string values, and only the exact text "1" counts as on. A
                // missing key or value leaves a toggle off.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Evritra\Metrics"))
                {
                    if (key != null)
                    {
                        vantage = (string)key.GetValue("com.evritra.companion", "0");
                        baiying = (string)key.GetValue("baiying", "0");
                        key.Close();

                        bVantage = vantage == "1" ? true : false;
                        bBaiying = baiying == "1" ? true : false;
                        Logger.Info("Metrics toggle status: Vantage=[" + vantage + "], Baiying=[" + baiying + "]");
                    }
                }

                if (bVantage)
                {
                    // The Vantage timestamp is read and advanced only while its toggle is on, so
                    // turning the toggle on later makes the metric due right away.
                    bVantage = CheckSpanTime(Helper.REGVAL_LAST_HEARTBEAT_METRIC_TIME);
                }
                if (bBaiying)
                {
                    // The && short-circuit skips CheckSpanTime when the app is absent, so the
                    // Baiying day is not consumed unless the metric can actually be sent.
                    bBaiying = IsInstalledBaiyingApp() && CheckSpanTime(Helper.REGVAL_LAST_BAIYING_HEARTBEAT_TIME);
                }

                // The RouteCap check has no toggle, so its timestamp advances once per day
                // regardless of the other two.
                bRouteCap = CheckSpanTime(Helper.REGVAL_LAST_CHECK_ROUTECAP_TIME);

                if (bVantage || bBaiying || bRouteCap)
                {
                    HeartBeatMetrics.CheckMetricsStatus(bVantage, bBaiying, bRouteCap);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Timestamps already written by CheckSpanTime stay
                // written, so a failure after that point still counts the day as done.
                Logger.Info("UpdateHeartbeatMetrics: " + ex.Message);
            }
        }
    }
}
