using System;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using Microsoft.Win32;
using MultimediaAddin.PayloadTypes.Battery;

namespace MultimediaAddin.ContractHandlers.Battery
{
    /// <summary>
    /// The first battery parts-sale toast (task EvritraBatteryPartSalesMonthlyToast). It is scheduled monthly while
    /// the battery capacity is at most 90 %, and it pops through the message center once for each capacity step the
    /// battery falls to (90, 80, 70 %). Rate holds the last step shown and ToastSum the number of toasts shown.
    /// </summary>
    internal class BatteryToast
    {
        private static BatteryToast _instance = null;
        private static readonly object _lockInstance = new object();
        private readonly object _lock = new object();

        public static BatteryToast Instance()
        {
            lock (_lockInstance)
            {
                return _instance ?? (_instance = new BatteryToast());
            }
        }

        public void UpdateSchedule()
        {
            lock (_lock)
            {
                // The schedule of the first release had another name; it is dropped on every check.
                EventHelper.UnRegisterScheduleEvent(BatteryToastDef.salesTaskNameOld);
                int rate = GetCapacityRate();
                LogUtil.Logger.Info($"Battery toast: capacity rate = {rate}");
                if (rate <= 0 || rate > BatteryToastDef.RATE90)
                {
                    EventHelper.UnRegisterScheduleEvent(BatteryToastDef.salesTaskName);
                    return;
                }

                // First run within the next 7 days, then monthly on that day, as for the newer toast.
                DateTime triggerTime = DateTime.Now.AddSeconds(CommonRequest.GetRandomNumber(604800) + 30);
                int ret = EventHelper.RegisterEvent(new ScheduleSubArgs
                {
                    Schedules = new[]
                    {
                        new ScheduleSubscription
                        {
                            TaskName = BatteryToastDef.salesTaskName,
                            Triggers = new[] { ScheduleTrigger.CreateMonthlyTrigger(new[] { triggerTime.Day }, triggerTime.ToString("s"), "00:00:00", MonthsOfYear.All) }
                        }
                    }
                });
                LogUtil.Logger.Info($"Battery toast: register schedule task, result = {ret}, triggerTime = {triggerTime}");
            }
        }

        public void PopToast()
        {
            lock (_lock)
            {
                int rate = GetCapacityRate();
                int step = rate <= 0 ? 0 : rate <= BatteryToastDef.RATE70 ? BatteryToastDef.RATE70 : rate <= BatteryToastDef.RATE80 ? BatteryToastDef.RATE80 : rate <= BatteryToastDef.RATE90 ? BatteryToastDef.RATE90 : 0;
                int lastStep = CommonRequest.ReadRegDword(BatteryToastDef.regBatteryKey, BatteryToastDef.regRateItem, 0);
                LogUtil.Logger.Info($"Battery toast: rate = {rate}, step = {step}, last step shown = {lastStep}");
                if (step == 0 || (lastStep != 0 && step >= lastStep))
                {
                    return;
                }

                if (!ShowToast())
                {
                    return;
                }

                CommonRequest.WriteRegDword(BatteryToastDef.regBatteryKey, BatteryToastDef.regRateItem, step);
                CommonRequest.WriteRegDword(BatteryToastDef.regBatteryKey, BatteryToastDef.regToastSumItem,
                    CommonRequest.ReadRegDword(BatteryToastDef.regBatteryKey, BatteryToastDef.regToastSumItem) + 1);
            }
        }

        public void Restore()
        {
            lock (_lock)
            {
                EventHelper.UnRegisterScheduleEvent(BatteryToastDef.salesTaskName);
                EventHelper.UnRegisterScheduleEvent(BatteryToastDef.salesTaskNameOld);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BatteryToastDef.regBatteryKey, true))
                {
                    key?.DeleteValue(BatteryToastDef.regRateItem, false);
                    key?.DeleteValue(BatteryToastDef.regToastSumItem, false);
                }
            }
        }

        /// <summary>
        /// The weaker battery's capacity in percent from the trusted BatteryInfo library, 0 when unknown. Like the
        /// newer toast, a LocalTest value under the battery key lets BatteryRate stand for it in a manual test.
        /// </summary>
        private int GetCapacityRate()
        {
            int rate = 0;
            try
            {
                int count = 0, rate1 = 0, rate2 = 0;
                if (BatteryInfo.IsValidate() && BatteryInfo.GetBatteryCapacityRate(ref count, ref rate1, ref rate2))
                {
                    rate = count == 1 ? rate1 : count == 2 && rate1 != 0 && rate2 != 0 ? Math.Min(rate1, rate2) : 0;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Battery toast: GetBatteryCapacityRate Exception: " + e.Message);
            }

            if (CommonRequest.ReadRegString(BatteryToastDef.regBatteryKey, "LocalTest") != string.Empty)
            {
                rate = CommonRequest.ReadRegDword(BatteryToastDef.regBatteryKey, "BatteryRate", rate);
            }
            return rate;
        }

        private bool ShowToast()
        {
            try
            {
                PayloadType payload = new PayloadType
                {
                    Id = BatteryToastDef.salesToastID,
                    Title = Properties.Resource.ToastTitle,
                    Content = Properties.Resource.ToastContext,
                    Initiative = "Parts",
                    Actions = new ActionType
                    {
                        Body = new BodyType
                        {
                            Type = "protocol",
                            Param = "evritra-vantage3:device-settings?shopbatteries=1&source=CompanionMessageCenter&notificationid=" + BatteryToastDef.salesToastID + "&buttonclicked=content&src=CompanionMessageCenter&activationType=protocol"
                        }
                    }
                };
                MessageCenterRequest req = new MessageCenterRequest { Contract = "NotificationCenter", Command = "Add-Notification", Payload = payload.ToJson() };
                string response = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D").MakeRequest(req.ToJson(), null, null);
                bool success = Response.FromJson(response)?.ErrorCode == 0;
                LogUtil.Logger.Info($"Battery toast: Add-Notification success = [{success}], {response}");
                return success;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Battery toast: ShowToast Exception: " + e.Message);
            }
            return false;
        }
    }
}
