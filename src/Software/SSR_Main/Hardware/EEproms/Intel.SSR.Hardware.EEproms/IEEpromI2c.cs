using System;

namespace Intel.SSR.Hardware.EEproms
{
    /// <summary>
    /// An EEPROM on an I2C bus.
    /// </summary>
    public interface IEEpromI2c
    {
        /// <summary>
        /// The offset is one byte, so reads start within the first 256 bytes.
        /// </summary>
        Byte[] Read(Byte offset, int count);
    }
}
