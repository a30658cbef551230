using Intel.SSR.Services.I2C;
using System;

namespace Intel.SSR.Hardware.EEproms
{
    /// <summary>
    /// An I2C EEPROM addressed by one offset byte.
    /// </summary>
    public class I2CPriOneByteOffset : IEEpromI2c
    {
        private Byte address;
        private I2CInterface i2c;

        public I2CPriOneByteOffset(Byte address, I2CInterface i2c)
        {
            this.address = address;
            this.i2c = i2c;
        }

        /// <summary>
        /// Writes the offset, then reads count bytes from it.
        /// </summary>
        public Byte[] Read(Byte offset, int count)
        {
            // The offset is one byte, so a read can only start at 0 to 255.
            return i2c.WriteRead(address, new Byte[] { offset }, count);
        }
    }
}
