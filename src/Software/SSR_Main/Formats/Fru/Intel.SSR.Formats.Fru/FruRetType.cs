using System;

namespace Intel.SSR.Formats.Fru
{
    /// <summary>
    /// A field of a FRU area.
    /// </summary>
    public class FruRetType
    {
        public String FieldName { get; set; }

        /// <summary>
        /// The field's bytes, decoded as Latin-1 by FruFile.
        /// </summary>
        public String Sstring { get; set; }
    }
}
