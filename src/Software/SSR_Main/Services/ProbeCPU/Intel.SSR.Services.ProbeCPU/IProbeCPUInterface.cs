using System.Collections.Generic;

namespace Intel.SSR.Services.ProbeCPU
{
    /// <summary>
    /// A probe on the target CPU.
    /// </summary>
    public interface IProbeCPUInterface
    {
        /// <summary>
        /// Returns the CPUID value of that leaf on that thread.
        /// </summary>
        uint ReadCPUID(uint leaf, uint thread);

        IList<Device> GetDevices();
    }
}
