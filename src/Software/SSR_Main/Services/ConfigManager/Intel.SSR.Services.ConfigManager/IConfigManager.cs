using Intel.SSR.Data.PlatformObject;
using System;

namespace Intel.SSR.Services.ConfigManager
{
    /// <summary>
    /// Reads a platform configuration.
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>
        /// Reads the platform configuration at that path.
        /// </summary>
        PlatformObject Load(String path);
    }
}
