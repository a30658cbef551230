using System;

namespace Intel.SSR.Services.I2C
{
    /// <summary>
    /// An I2C bus.
    /// </summary>
    public interface I2CInterface
    {
        /// <summary>
        /// Writes the bytes to the device at that address, then reads readCount bytes.
        /// </summary>
        Byte[] WriteRead(Byte address, Byte[] write, int readCount);

        void Close();
    }
}
