using System;

namespace Intel.SSR.Common.Paths
{
    /// <summary>
    /// Paths of the application.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// The folder the application runs from.
        /// </summary>
        public static String CurrentDirectory
        {
            // This is the application domain's base directory, not the working directory.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
