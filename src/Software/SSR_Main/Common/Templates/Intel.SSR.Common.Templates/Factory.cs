using System;

namespace Intel.SSR.Common.Templates
{
    /// <summary>
    /// Factory creates an implementation of T.
    /// </summary>
    public class Factory<T>
    {
        /// <summary>
        /// Creates a TImpl with the given constructor arguments.
        /// </summary>
        public static T Create<TImpl>(params object[] args) where TImpl : T
        {
            // The constructor is chosen by the run-time types of args; no match throws
            // MissingMethodException.
            return (T)Activator.CreateInstance(typeof(TImpl), args);
        }
    }
}
