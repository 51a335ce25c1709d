using System;
using System.Collections.Concurrent;

namespace GenericMessagingAddin.Shared.Utilities.Patterns.Ioc
{
    /// <summary>Process-wide registry of one instance per interface.</summary>
    public class InstanceContainer
    {
        private static readonly InstanceContainer Instance = new InstanceContainer();

        private readonly ConcurrentDictionary<Type, object> _instances = new ConcurrentDictionary<Type, object>();

        public static InstanceContainer GetInstance()
        {
            return Instance;
        }

        public void RegisterInstance<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public T Resolve<T>()
        {
            return _instances.TryGetValue(typeof(T), out var instance) ? (T)instance : default(T);
        }
    }
}
