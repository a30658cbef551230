// Stand-in for the tutilities library of the SSR kit: its string converter.
using System;

namespace tutilities
{
    public static class Converter
    {
        /// <summary>
        /// Drops a leading 0x or 0X.
        /// </summary>
        public static String Remove0x(String value)
        {
            if (value != null && value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return value.Substring(2);
            return value;
        }
    }
}
