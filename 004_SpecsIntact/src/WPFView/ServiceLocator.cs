using System;
using System.Collections.Generic;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Holds the program's services: App registers them at start, view models resolve them.
    /// </summary>
    public static class ServiceLocator
    {
        #region Members

        private static readonly object syncRoot = new object();

        private static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers TImplementation as the one instance that serves TInterface; it is created on first use.
        /// </summary>
        public static void RegisterSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface, new()
        {
            lock (syncRoot)
            {
                services[typeof(TInterface)] = new Lazy<object>(() => new TImplementation());
            }
        }

        /// <summary>
        /// Returns the instance registered for T.
        /// </summary>
        public static T Resolve<T>()
        {
            Lazy<object> service;

            lock (syncRoot)
            {
                if (!services.TryGetValue(typeof(T), out service))
                {
                    throw new InvalidOperationException("No service is registered for " + typeof(T).FullName + ".");
                }
            }

            return (T)service.Value;
        }

        #endregion
    }
}
