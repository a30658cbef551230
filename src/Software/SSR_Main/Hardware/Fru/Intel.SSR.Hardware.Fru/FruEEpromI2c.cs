/*
 * Reads the first 256 bytes of an I2C EEPROM from offset 0 and has FruFile parse them into the
 * board info area fields.
 */
using Intel.SSR.Formats.Fru;
using Intel.SSR.Hardware.EEproms;
using System;
using System.Collections.Generic;

namespace Intel.SSR.Hardware.Fru
{
    /// <summary>
    /// A FRU stored in an I2C EEPROM of 256 bytes.
    /// </summary>
    public class FruEEpromI2c : IFruEEprom
    {
        private IEEpromI2c eeprom;

        public FruEEpromI2c(IEEpromI2c eeprom)
        {
            this.eeprom = eeprom;
        }

        public List<FruRetType> ReadBoarInfoArea()
        {
            FruFile fru = new FruFile();
            fru.Load(ReadRawFruContent());
            return fru.GetBoardInfoArea();
        }

        public Byte[] ReadRawFruContent()
        {
            // Reading from offset 0 lets the header's area offsets index straight into this
            // buffer.
            return eeprom.Read(0, 256);
        }
    }
}
