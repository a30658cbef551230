using System;

namespace Intel.SSR.Data.PlatformObject
{
    /// <summary>
    /// The platform data read from its XML configuration.
    /// </summary>
    public class PlatformObject
    {
        public String BoardName { get; set; }

        /// <summary>
        /// XmlSerializer fills these, so they need public setters.
        /// </summary>
        public String XmlFileName { get; set; }
    }
}
