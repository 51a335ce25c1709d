/*
 * Turns JSON scan-schedule requests into scheduled-event subscriptions, registers them through the
 * event helper wrapper, and keeps the raw request payload in the add-in settings.
 * CreateScheduleScan validates the payload and builds a single subscription through
 * GenerateScheduleEvent and GenerateScheduleTriggers, which dispatch on the interval frequency to
 * the daily, weekly, monthly or quarterly builder. Only after the triggers are built does it
 * replace the stored settings and register the event. DeleteScheduleScan unregisters the task and
 * clears the settings, and GetScheduleScanInfo reads them back together with the next run time.
 * CorrectPreviousMonthlySchedules and DeleteScheduleScanFromConsumer reuse these same create, get
 * and delete methods rather than touching the wrapper directly.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using Evritra.VantageService.Utilities.SerializeUtil;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Services;
using NormeVik.Core.Wrapper;
using NormeVik.Core.Wrapper.Interfaces;
using NormeVik.Engine.Interfaces;
using NormeVik.Engine.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NormeVik.Engine.Services
{
    /// <summary>
    /// The parameterless constructor builds concrete collaborators, while the other constructor
    /// takes them from the caller; every public method relies on both fields being set.
    /// </summary>
    public class ScheduleScanService : IScheduleScanService
    {
        /// <summary>
        /// These three constants are used only by GenerateQuarterlyTriggers to step through the
        /// year in quarters.
        /// </summary>
        const int MONTHS_IN_A_QUARTER = 3;
        const int QUARTERS_IN_A_YEAR = 4;
        const int MONTHS_IN_A_YEAR = 12;
        readonly IEventHelperWrapper _eventHelperWrapper;
        readonly IAddinSettingsManager _addinSettingsManager;

        /// <summary>
        /// Indexed directly by GenerateWeeklyTriggers, so a request day with no entry here throws
        /// KeyNotFoundException. Everyday maps to the All flag rather than to a single day.
        /// </summary>
        static readonly Dictionary<ScheduleScanDaysOfWeek, DaysOfWeek> ScheduleScanDaysOfWeekToDaysOfWeekMap =
            new Dictionary<ScheduleScanDaysOfWeek, DaysOfWeek>
            {
                {ScheduleScanDaysOfWeek.Monday, DaysOfWeek.Monday},
                {ScheduleScanDaysOfWeek.Tuesday, DaysOfWeek.Tuesday},
                {ScheduleScanDaysOfWeek.Wednesday, DaysOfWeek.Wednesday},
                {ScheduleScanDaysOfWeek.Thursday, DaysOfWeek.Thursday},
                {ScheduleScanDaysOfWeek.Friday, DaysOfWeek.Friday},
                {ScheduleScanDaysOfWeek.Saturday, DaysOfWeek.Saturday},
                {ScheduleScanDaysOfWeek.Sunday, DaysOfWeek.Sunday},
                {ScheduleScanDaysOfWeek.Everyday, DaysOfWeek.All},
            };

        /// <summary>
        /// GenerateQuarterlyTriggers casts month numbers 1 to 12 to ScheduleScanMonthsOfYear and
        /// looks them up here, so every such cast value must be a key or the lookup throws.
        /// </summary>
        static readonly Dictionary<ScheduleScanMonthsOfYear, MonthsOfYear> ScheduleScanMonthsOfYearToMonthsOfYearMap =
            new Dictionary<ScheduleScanMonthsOfYear, MonthsOfYear>
            {
                {ScheduleScanMonthsOfYear.January, MonthsOfYear.January},
                {ScheduleScanMonthsOfYear.February, MonthsOfYear.February},
                {ScheduleScanMonthsOfYear.March, MonthsOfYear.March},
                {ScheduleScanMonthsOfYear.April, MonthsOfYear.April},
                {ScheduleScanMonthsOfYear.May, MonthsOfYear.May},
                {ScheduleScanMonthsOfYear.June, MonthsOfYear.June},
                {ScheduleScanMonthsOfYear.July, MonthsOfYear.July},
                {ScheduleScanMonthsOfYear.August, MonthsOfYear.August},
                {ScheduleScanMonthsOfYear.September, MonthsOfYear.September},
                {ScheduleScanMonthsOfYear.October, MonthsOfYear.October},
                {ScheduleScanMonthsOfYear.November, MonthsOfYear.November},
                {ScheduleScanMonthsOfYear.December, MonthsOfYear.December},
            };

        /// <summary>
        /// Keys are month lengths and values are the months of that length, with February fixed at
        /// 28. GenerateMonthlyTriggers uses the shorter lengths as fallback days when a schedule
        /// asks for day 29, 30 or 31.
        /// </summary>
        static readonly Dictionary<int, MonthsOfYear> LastDayOfMonths = new Dictionary<int, MonthsOfYear>
        {
            {28, MonthsOfYear.February},
            {30, MonthsOfYear.April|MonthsOfYear.June|MonthsOfYear.September|MonthsOfYear.November},
            {31, MonthsOfYear.January|MonthsOfYear.March|MonthsOfYear.May|MonthsOfYear.July|MonthsOfYear.August|MonthsOfYear.October|MonthsOfYear.December},
        };

        /// <summary>
        /// ScheduleScanService constructor
        /// </summary>
        public ScheduleScanService()
        {
            this._eventHelperWrapper = new EventHelperWrapper();
            this._addinSettingsManager = new VantageServiceSettingsUtils();
        }

        /// <summary>
        /// Overloading constructor
        /// </summary>
        /// <param name="eventHelperWrapper"></param>
        /// <param name="addinSettingsManager"></param>
        public ScheduleScanService(IEventHelperWrapper eventHelperWrapper, IAddinSettingsManager addinSettingsManager)
        {
            this._eventHelperWrapper = eventHelperWrapper;
            this._addinSettingsManager = addinSettingsManager;
        }

        /// <inheritdoc />
        public void CorrectPreviousMonthlySchedules()
        {
            // FirstOrDefault yields null when no subscription is named "ScheduleEvent"; the
            // null-conditional check below handles both that case and empty arguments.
            var scheduleEvent = _eventHelperWrapper.GetEventSubscription()
                .Where(eventSubscription => string.Equals(eventSubscription.Name, "ScheduleEvent")).FirstOrDefault();

            if (string.IsNullOrEmpty(scheduleEvent?.SubscriptionArgsJson))
            {
                LogUtil.Logger.Info($"[CorrectPreviousMonthlySchedules] - No arguments found for the hardware-scan addin's schedule event");
                return;
            }

            var arguments = Serialization<ScheduleSubArgs>.FromJson(scheduleEvent.SubscriptionArgsJson);
            // Triggers from all schedules are flattened into one list. After correction, a day 29
            // to 31 schedule holds two or three triggers, so the count check below stops an
            // already corrected schedule from being corrected again.
            var schedules = arguments.Schedules.SelectMany(schedule => schedule.Triggers).ToList();

            if (schedules.Count != 1)
            {
                LogUtil.Logger.Info($"[CorrectPreviousMonthlySchedules] - Trigger count is not 1, skipping correction.");
                return;
            }

            var trigger = schedules.First();

            // Enumerable.Range(29, 3) gives 29, 30 and 31, and only the first listed day is
            // tested. An empty DaysOfMonth array would throw here, and this method has no catch.
            if (trigger.Type == ScheduleTypes.Monthly && Enumerable.Range(29, 3).Contains(trigger.DaysOfMonth[0]))
            {
                var deleteRequest = new DeleteScheduleScanRequest
                {
                    ScheduleType = ScheduleType.SystemScan
                };

                LogUtil.Logger.Info($"[CorrectPreviousMonthlySchedules] - Deleting previous schedule");

                // The old task is unregistered before the replacement is created. The delete's
                // Success flag is not checked, so creation proceeds either way.
                DeleteScheduleScan(JsonConvert.SerializeObject(deleteRequest));

                // With invariant culture, "tt" gives "AM" or "PM". The TryParse result is ignored,
                // so if parsing fails the value stays at the enum's default.
                Enum.TryParse(trigger.TriggerTime.ToString("tt", CultureInfo.InvariantCulture), out ScheduleScanTimeOfDay periodOfDayEnumValue);

                // The old trigger time is split into the 12-hour form that the generators parse
                // with "hh:mm tt". For example, 14:30 becomes ExecutionTime "02:30" with
                // PeriodOfDay PM.
                var createRequest = new ScheduleScanMonthRequest
                {
                    ScheduleType = ScheduleType.SystemScan,
                    IntervalFrequency = ScheduleScanIntervalFrequency.Month,
                    DayOfMonth = trigger.DaysOfMonth[0],
                    PeriodOfDay = periodOfDayEnumValue,
                    ExecutionTime = trigger.TriggerTime.ToString("hh:mm", CultureInfo.InvariantCulture),
                    // Use January to normalize the schedule for the 29th, 30th and 31st of each month
                    MonthOfYear = ScheduleScanMonthsOfYear.January
                };

                var payload = JsonConvert.SerializeObject(createRequest);

                LogUtil.Logger.Info($"[CorrectPreviousMonthlySchedules] - Creating new schedule: {payload}");

                // The payload goes through the normal create path, so GenerateMonthlyTriggers
                // expands it into the fallback triggers for shorter months.
                CreateScheduleScan(payload);
            }
        }

        /// <summary>
        /// Create Schedule scan event
        /// </summary>
        /// <param name="payload">Create Schedule scan request payload</param>
        /// <returns>Create Schedule scan response payload</returns>
        public string CreateScheduleScan(string payload)
        {
            try
            {
                LogUtil.Logger.Info(payload);
                // Additional fields are allowed because the same payload also carries the
                // frequency-specific fields that are validated again inside
                // GenerateScheduleTriggers.
                PayloadValidation.ThrowIfNotValid<CreateScheduleScanRequest>(payload, allowAdditionalFields: true);

                var scheduleScan = new CreateScheduleScanResponse { Success = false };

                var scheduleScanDetails = new ScheduleSubArgs();
                var scheduleScanCreateRequest = Serialization<CreateScheduleScanRequest>.FromJson(payload);

                // Fills scheduleScanDetails in place. An unknown frequency or an invalid date
                // throws here, before the stored settings are cleared.
                GenerateScheduleEvent(scheduleScanDetails, scheduleScanCreateRequest, payload);
                _addinSettingsManager.ClearScanSchedule();
                // The raw request payload is what GetScheduleScanInfo later deserializes as
                // ScheduleScanInformation. It stays stored even if the registration below does not
                // report success.
                _addinSettingsManager.SetScanSchedule(payload);
                LogUtil.Logger.Info(scheduleScanDetails.ToJson());
                var response = _eventHelperWrapper.RegisterEvent(scheduleScanDetails);

                // Success is true only when the wrapper returns EVENT_SUCCESS exactly.
                scheduleScan.Success =
                response == NormeVik.Core.Constants.ScheduleScanConstants.EVENT_SUCCESS;

                return scheduleScan.ToJson();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown with its stack intact, so callers such as
                // CorrectPreviousMonthlySchedules still see it.
                LogUtil.Logger.Error($"[CreateScheduleScan] - Exception: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Get Schedule scan information
        /// </summary>
        /// <param name="payload">Get scheduled scan information event payload</param>
        /// <returns>Schedule scan information</returns>
        public string GetScheduleScanInfo(string payload)
        {
            try
            {
                LogUtil.Logger.Info(payload);

                // Unlike create, this validation rejects any field that GetScheduleScanRequest
                // does not define.
                PayloadValidation.ThrowIfNotValid<GetScheduleScanRequest>(payload, allowAdditionalFields: false);

                var getScheduleScanRequest = Serialization<GetScheduleScanRequest>.FromJson(payload);

                // Get the schedule.
                var scheduleInfo = _addinSettingsManager.GetScanSchedule();
                // When nothing is stored, Information is null, but a response object is still
                // built and serialized with the next run time.
                var scheduleScanInformation = !string.IsNullOrEmpty(scheduleInfo) ? Serialization<ScheduleScanInformation>.FromJson(scheduleInfo) : null;
                var scheduleScanInformationReponse = new GetScheduleScanResponse
                {
                    NextRunTime = _eventHelperWrapper.GetNextRunTime(getScheduleScanRequest.ScheduleType.ToTaskSchedulerName()),
                    Information = scheduleScanInformation
                };
                LogUtil.Logger.Info($"{scheduleScanInformationReponse.NextRunTime}");
                return scheduleScanInformationReponse.ToJson();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"[GetScheduleScanInfo] - Exception: {e.Message}");
                throw;
            }
        }

        /// <summary>
        /// Delete Schedule scan event previously registered
        /// </summary>
        /// <param name="payload">Delete Schedule scan request payload</param>
        /// <returns>Delete Schedule scan response payload</returns>
        public string DeleteScheduleScan(string payload)
        {
            try
            {
                LogUtil.Logger.Info(payload);
                PayloadValidation.ThrowIfNotValid<DeleteScheduleScanRequest>(payload, allowAdditionalFields: false);

                var scheduleScan = new DeleteScheduleScanResponse { Success = false };

                var scheduleScanDeleteRequest = Serialization<DeleteScheduleScanRequest>.FromJson(payload);

                // Unregistration uses the task name derived from the schedule type, matching the
                // TaskName that GenerateScheduleEvent assigns.
                var response = _eventHelperWrapper.UnRegisterScheduleEvent(scheduleScanDeleteRequest.ScheduleType.ToTaskSchedulerName());

                scheduleScan.Success = response == ScheduleScanConstants.EVENT_SUCCESS;

                // The settings are cleared even when unregistration reports failure. They survive
                // only if an exception is thrown before this point.
                _addinSettingsManager.ClearScanSchedule();
                return scheduleScan.ToJson();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"[DeleteScheduleScan] - Exception: {e.Message}");
                throw;
            }
        }

        /// <summary>
        /// Delete schedules scans when the device is consumer and scanner appx package is installed
        /// </summary>
        /// <param name="eventArgs">AppxDeploymentEventArgs</param>
        /// <returns> boolean </returns>
        public bool DeleteScheduleScanFromConsumer(AppxDeploymentEventArgs eventArgs)
        {
            LogUtil.Logger.Info("[DeleteScheduleScanFromConsumer] begin");

            try
            {
                // Only an Installed trigger for the consumer package family leads to a deletion;
                // any other event returns false without touching the schedule.
                if (eventArgs.Trigger != AppxDeploymentTrigger.Installed
                    || eventArgs.AppxPfn != HypothesisConstants.PACKAGE_FAMILY_CONSUMER)
                {
                    return false;
                }


                var requestInstance = new DeleteScheduleScanRequest
                {
                    ScheduleType = ScheduleType.SystemScan
                };
                var payloadJson = JsonConvert.SerializeObject(requestInstance);

                // The serialized delete request is reused as the payload for GetScheduleScanInfo,
                // so it must also pass that method's strict validation.
                if (string.IsNullOrEmpty(GetScheduleScanInfo(payloadJson)))
                {
                    LogUtil.Logger.Info("No ScheduleScan found to delete.");
                    return false;
                }

                // The Success flag from DeleteScheduleScan is not examined; true means only that
                // the call did not throw.
                DeleteScheduleScan(payloadJson);
                return true;
            }
            catch (Exception e)
            {
                // Exceptions rethrown by GetScheduleScanInfo or DeleteScheduleScan end here and
                // become a false result.
                LogUtil.Logger.Error("Failed to delete ScheduleScan: " + e.Message);
                return false;
            }
            finally
            {
                LogUtil.Logger.Info("[DeleteScheduleScanFromConsumer] end");
            }
        }

        private void GenerateScheduleEvent(ScheduleSubArgs scheduleScanDetails,
            CreateScheduleScanRequest scheduleScanCreateRequest, string payload)
        {
            // Each create produces exactly one subscription. Its task name comes from the schedule
            // type, and it holds every trigger generated for the request.
            scheduleScanDetails.Schedules = new[] {
                new ScheduleSubscription
                {
                    TaskName = scheduleScanCreateRequest.ScheduleType.ToTaskSchedulerName(),
                    Triggers = GenerateScheduleTriggers(scheduleScanCreateRequest, payload),
                }
            };
        }

        /// <summary>
        /// Each frequency closure validates and deserializes the payload as its own request type,
        /// then appends to the shared scheduleTriggers list. Day and Week use
        /// ScheduleScanWeekRequest; Month and Quarter use ScheduleScanMonthRequest. Only Month can
        /// add more than one trigger.
        /// </summary>
        private ScheduleTrigger[] GenerateScheduleTriggers(CreateScheduleScanRequest scheduleScanCreateRequest, string payload)
        {
            List<ScheduleTrigger> scheduleTriggers = new List<ScheduleTrigger>();

            var triggerGenerators = new Dictionary<ScheduleScanIntervalFrequency, Action<string>>()
            {

                {
                    ScheduleScanIntervalFrequency.Day, payloadJson =>
                    {
                        PayloadValidation.ThrowIfNotValid<ScheduleScanWeekRequest>(payloadJson,allowAdditionalFields:true);
                        scheduleTriggers.Add(GenerateDailyTriggers(Serialization<ScheduleScanWeekRequest>.FromJson(payloadJson)));
                    }
                },
                {
                    ScheduleScanIntervalFrequency.Week, payloadJson =>
                    {
                        PayloadValidation.ThrowIfNotValid<ScheduleScanWeekRequest>(payloadJson,allowAdditionalFields:true);
                        scheduleTriggers.Add(GenerateWeeklyTriggers(Serialization<ScheduleScanWeekRequest>.FromJson(payloadJson)));
                    }
                },
                {
                    ScheduleScanIntervalFrequency.Month, payloadJson =>
                    {
                        PayloadValidation.ThrowIfNotValid<ScheduleScanMonthRequest>(payloadJson,allowAdditionalFields:true);
                        scheduleTriggers.AddRange(GenerateMonthlyTriggers(Serialization<ScheduleScanMonthRequest>.FromJson(payloadJson)));
                    }
                },
                {
                    ScheduleScanIntervalFrequency.Quarter, payloadJson =>
                    {
                        PayloadValidation.ThrowIfNotValid<ScheduleScanMonthRequest>(payloadJson,allowAdditionalFields:true);
                        scheduleTriggers.Add(GenerateQuarterlyTriggers(Serialization<ScheduleScanMonthRequest>.FromJson(payloadJson)));
                    }
                }
            };
            // A frequency outside the four keys throws KeyNotFoundException, which
            // CreateScheduleScan logs and rethrows.
            triggerGenerators[scheduleScanCreateRequest.IntervalFrequency].Invoke(payload);
            return scheduleTriggers.ToArray();
        }

        /// <summary>
        /// ParseExact on a time-only string yields today's date at that time. The offset then moves
        /// it forward to the requested weekday. For example, a request value of 3 when today's
        /// DayOfWeek is 5 gives (3 - 5 + 7) % 7 = 5 days ahead. The added 7 keeps the left operand
        /// non-negative, because C# % keeps the sign of the dividend.
        /// </summary>
        ScheduleTrigger GenerateDailyTriggers(ScheduleScanWeekRequest scheduleScanDailyRequest)
        {
            var addDays = 0;

            var scheduleScanTriggerDateTime =
                DateTime.ParseExact(
                    $"{scheduleScanDailyRequest.ExecutionTime} {scheduleScanDailyRequest.PeriodOfDay}", "hh:mm tt",
                    CultureInfo.InvariantCulture, DateTimeStyles.None);
            addDays = ((int)scheduleScanDailyRequest.DayOfWeek - (int)scheduleScanTriggerDateTime.DayOfWeek + 7) % 7;

            // The start boundary is written in invariant format, which is MM/dd/yyyy HH:mm:ss.
            var scheduledTrigger = ScheduleTrigger.CreateDailyTrigger(
                scheduleScanTriggerDateTime.AddDays(addDays).ToString(CultureInfo.InvariantCulture), "00:00:00", null);
            return scheduledTrigger;
        }

        /// <summary>
        /// Computes the same start-date offset as the daily builder and adds the weekday flag from
        /// ScheduleScanDaysOfWeekToDaysOfWeekMap.
        /// </summary>
        ScheduleTrigger GenerateWeeklyTriggers(ScheduleScanWeekRequest scheduleScanWeeklyRequest)
        {
            var daysOfWeek = ScheduleScanDaysOfWeekToDaysOfWeekMap[scheduleScanWeeklyRequest.DayOfWeek];
            var scheduleScanTriggerDateTime =
                DateTime.ParseExact(
                    $"{scheduleScanWeeklyRequest.ExecutionTime} {scheduleScanWeeklyRequest.PeriodOfDay}", "hh:mm tt",
                    CultureInfo.InvariantCulture, DateTimeStyles.None);
            var addDays = ((int)scheduleScanWeeklyRequest.DayOfWeek - (int)scheduleScanTriggerDateTime.DayOfWeek + 7) % 7;

            var scheduledTrigger = ScheduleTrigger.CreateWeeklyTrigger(
                scheduleScanTriggerDateTime.AddDays(addDays).ToString(CultureInfo.InvariantCulture), "00:00:00",
                daysOfWeek, null, null);
            return scheduledTrigger;
        }
        /// <summary>
        /// The start date uses the current year and the requested month, whose int value must be 1
        /// to 12 for DateTime.DaysInMonth. Day 31 yields three triggers: day 28 in February, day 30
        /// in April, June, September and November, and day 31 in the seven 31-day months. Day 29 or
        /// 30 yields two triggers: day 28 in February and the requested day in every other month.
        /// </summary>
        List<ScheduleTrigger> GenerateMonthlyTriggers(ScheduleScanMonthRequest request)
        {
            var dayOfMonth = request.DayOfMonth;
            var currentDate = DateTime.Now;
            var time = $"{request.ExecutionTime} {request.PeriodOfDay}";
            var triggers = new List<ScheduleTrigger>();
            var monthOfYear = (int)request.MonthOfYear;

            // Every month has at least 28 days, so one trigger covering all months is enough.
            if (dayOfMonth <= 28)
            {
                var months = MonthsOfYear.All;

                AddTrigger(triggers, currentDate.Year, monthOfYear, dayOfMonth, time, months);
                return triggers;
            }

            // Picks the month lengths shorter than the requested day. For day 30 this gives only
            // the 28 entry, which is February.
            foreach (var day in LastDayOfMonths.Where(day => day.Key < dayOfMonth).ToList())
            {
                AddTrigger(triggers, currentDate.Year, monthOfYear, day.Key, time, day.Value);
            }

            // Day 31 exists only in the 31-day months, while days 29 and 30 exist in every month
            // except February as this table models it.
            var lastDayMonths = dayOfMonth == 31 ? LastDayOfMonths[31] : MonthsOfYear.All & ~MonthsOfYear.February;

            AddTrigger(triggers, currentDate.Year, monthOfYear, dayOfMonth, time, lastDayMonths);

            return triggers;
        }

        /// <summary>
        /// The day is clamped to the month's real length for the given year. For example, day 31 in
        /// month 4 becomes 30, and February in a leap year allows 29. The format's M and d accept
        /// one or two digits, but hh requires a two-digit 12-hour value in the time string.
        /// </summary>
        DateTime CreateDateTime(int year, int month, int day, string time)
        {
            var daysInMonth = DateTime.DaysInMonth(year, month);
            var dayToUse = Math.Min(day, daysInMonth);

            return DateTime.ParseExact($"{year}-{month}-{dayToUse} {time}", "yyyy-M-d hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        void AddTrigger(
            List<ScheduleTrigger> triggers,
            int year,
            int month,
            int day,
            string time,
            MonthsOfYear months)
        {
            // Only the start date uses the clamped day; the trigger still lists the requested day
            // itself.
            var dateTime = CreateDateTime(year, month, day, time);

            triggers.Add(ScheduleTrigger.CreateMonthlyTrigger(
                new[] { day },
                dateTime.ToString(CultureInfo.InvariantCulture),
                "00:00:00",
                months));
        }

        /// <summary>
        /// Builds one monthly trigger for the start month and every third month after it. For
        /// example, month 2 gives 2, 5, 8 and 11, and month 12 gives 12, 3, 6 and 9. The day is not
        /// clamped here, so day 31 with month 4 makes ParseExact throw a FormatException.
        /// </summary>
        ScheduleTrigger GenerateQuarterlyTriggers(ScheduleScanMonthRequest scheduleScanQuarterlyRequest)
        {
            var monthNumber = (int)scheduleScanQuarterlyRequest.MonthOfYear;

            var scheduleDay = scheduleScanQuarterlyRequest.DayOfMonth;

            // "D2" pads single-digit months, for example 4 becomes "04", which the M specifier
            // still parses.
            var monthText = monthNumber.ToString("D2");

            var time = $"{scheduleScanQuarterlyRequest.ExecutionTime} {scheduleScanQuarterlyRequest.PeriodOfDay}";

            var dateTime = DateTime.ParseExact($"{DateTime.Now.Year}-{monthText}-{scheduleDay} {time}", "yyyy-M-d hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None);
            // The four month flags are combined with bitwise OR, starting from None.
            var months = Enumerable.Range(0, QUARTERS_IN_A_YEAR).Aggregate(MonthsOfYear.None, (accumulate, index) =>
            {
                var month = (monthNumber + (MONTHS_IN_A_QUARTER * index)) % MONTHS_IN_A_YEAR;

                //Month 0 is December
                if (month == 0)
                {
                    month = MONTHS_IN_A_YEAR;
                };

                // The month number is cast to the request enum and mapped to its trigger flag.
                return accumulate | ScheduleScanMonthsOfYearToMonthsOfYearMap[(ScheduleScanMonthsOfYear)month];
            });

            // Only one day is listed, and it fires in each of the four months gathered above.
            var scheduledTrigger = ScheduleTrigger.CreateMonthlyTrigger(
                new[] { scheduleDay },
                dateTime.ToString(CultureInfo.InvariantCulture),
                "00:00:00",
                months);
            return scheduledTrigger;
        }
    }
}
