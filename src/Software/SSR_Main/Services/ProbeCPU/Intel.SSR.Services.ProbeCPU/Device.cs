using System;

namespace Intel.SSR.Services.ProbeCPU
{
    /// <summary>
    /// A device that a probe sees.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// The IDCODE as text; the tests give it in hex with a 0x prefix.
        /// </summary>
        public String Idcode { get; set; }
    }
}
