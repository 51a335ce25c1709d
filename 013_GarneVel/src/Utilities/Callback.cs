/*
 * Delegate types for fetching, asynchronously, either the whole configuration or one value by key.
 */
using GarneVel.InjectionObject.Components.RpcClients;
using System.Linq.Expressions;
using Windows.Foundation;

namespace GarneVel.Utilities
{
    public delegate IAsyncOperation<object> GetAllConfigDelegate();

    public delegate IAsyncOperation<string> GetConfig(string key);
}
