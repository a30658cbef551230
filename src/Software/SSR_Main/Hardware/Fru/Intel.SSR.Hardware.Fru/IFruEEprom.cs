/*
 * A FRU store gives its raw image and the board info area fields parsed from it.
 */
using Intel.SSR.Formats.Fru;
using System;
using System.Collections.Generic;

namespace Intel.SSR.Hardware.Fru
{
    /// <summary>
    /// A FRU store.
    /// </summary>
    public interface IFruEEprom
    {
        List<FruRetType> ReadBoarInfoArea();
        Byte[] ReadRawFruContent();
    }
}
