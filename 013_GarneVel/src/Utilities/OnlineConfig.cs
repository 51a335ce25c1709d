using GarneVel.Config;
using System.Dynamic;
using Windows.Foundation;

namespace GarneVel.Utilities
{
    /// <summary>
    /// Exposes Vantage Configuration constants through WinRT
    /// </summary>
    /// <remarks>
    /// Please note that the WinRT runtime automatically marshals types located in the Windows.Foundation.Collections
    /// title namespace into and out of .NET types which implement corresponding interfaces (in this specific case, 
    /// IDictionary<TKey, TValue>). In our particular case, the caller (in GarneVel JS code) expects a JSON
    /// object that can be accessed using its property syntax ("obj.foo"), which WinRT can achieve by marshaling 
    /// to JavaScript's own Object type (as per ECMAScript 5.1 spec, 8.10.5 step 12).
    /// </remarks>
    public sealed class OnlineConfig
    {
        /// <summary>
        /// Shared by all callers; it is created once in the static constructor.
        /// </summary>
        private static readonly VantageCustomConfig CustomerConfig;

        static OnlineConfig()
        {
            CustomerConfig = new VantageCustomConfig(null);
        }

        public static IAsyncOperation<dynamic> GetAll()
        {
            // Folds the config pairs into an ExpandoObject so script code can read them as
            // properties. A duplicate key would make Add throw and fault the operation.
            return Task.Run<dynamic>(async () =>
                (await CustomerConfig.GetAllConfigsAsync()).Aggregate(
                    (IDictionary<string, object>)new ExpandoObject(),
                    (a, p) => { a.Add(p.Key, p.Value); return a; })).AsAsyncOperation();
        }

        public static IAsyncOperation<string> GetValue(string key)
        {
            return CustomerConfig.GetValueAsync(key).AsAsyncOperation();
        }
    }
}
