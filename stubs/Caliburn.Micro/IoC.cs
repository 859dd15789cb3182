// Stand-in for Caliburn.Micro (IoC), written from RalveZa.UI's callers.
namespace Caliburn.Micro
{
    using System;

    /// <summary>
    /// Static access to the application's container; the bootstrapper wires it.
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// Unlike Caliburn.Micro's IoC, this stub has no GetAllInstances or BuildUp.
        /// </summary>
        public static Func<Type, string, object> GetInstance = (service, key) =>
        {
            throw new InvalidOperationException("IoC is not initialized.");
        };

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }
}
