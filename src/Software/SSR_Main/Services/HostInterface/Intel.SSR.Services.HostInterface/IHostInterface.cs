using System;

namespace Intel.SSR.Services.HostInterface
{
    /// <summary>
    /// The debug interface to the target.
    /// </summary>
    public interface IHostInterface
    {
        /// <summary>
        /// Reads the id that the target board answers.
        /// </summary>
        String ReadBoardId();
    }
}
