/*
 * Fires one named custom event carrying a string payload through EventHelper, and reports success
 * as a bool.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using System;
using EventArgs = Evritra.VantageService.Utilities.EventHub.EventArgs.Event;

namespace GenericMessagingAddin.Utilities
{
    public class CustomEventHelper
    {
        /// <summary>
        /// Returns true only when EventHelper returns error code 0. A null or empty name returns
        /// false without firing, and any exception is logged and gives false.
        /// </summary>
        public static bool FireCustomEvent(string eventName, string payload)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return false;
            }
            try
            {
                var customEvent = new EventArgs()
                {
                    Name = eventName,
                    EventArgs = payload
                };
                
                var errorCode = EventHelper.FireCustomEvent(customEvent);
                LogUtil.Logger.Info($"FireCustomEvent result: EventName: {eventName}, ErrCode: {errorCode}, Payload: {payload}");
                return errorCode == 0;

            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Failed to FireCustomEvent. EventName: {eventName}, Payload: {payload}, Error message: {e.Message}");
            }

            return false;
        }
    }
}
