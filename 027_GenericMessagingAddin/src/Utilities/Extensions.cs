/*
 * Extension helpers: one reads a client id from a request by reflection with a fallback, and one
 * runs an action over every item of a sequence.
 */
using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public static class Extensions
    {
        /// <summary>
        /// The property is looked up on the request's runtime type. A missing property, a null or
        /// empty value, or any exception (a null req included) gives "Consumer".
        /// </summary>
        public static string GetClientId(this Request req)
        {
            var cid = string.Empty;
            try
            {
                var pi = req.GetType().GetProperty("ClientId");
                if (pi != null)
                {
                    cid = pi.GetValue(req)?.ToString();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($@"Exception while GetClientId,exception:{ex}!");
            }

            return !String.IsNullOrEmpty(cid) ? cid : "Consumer";
        }

        /// <summary>
        /// Runs eagerly over the whole sequence and returns the same sequence object, so a lazy
        /// source is enumerated again by whoever uses the result.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration)
                action(item);
            return enumeration;
        }
    }
}
