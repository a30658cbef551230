using System;
using System.Collections.Generic;
using System.Text;

namespace Intel.SSR.Formats.Fru
{
    /// <summary>
    /// FruFile reads the board info area of an IPMI FRU image.
    /// </summary>
    public class FruFile
    {
        private static readonly String[] boardInfoAreaFieldNames = { "Board Manufacturer", "Board Product Name", "Board Serial Number", "Board Part Number", "FRU File ID" };
        private List<FruRetType> boardInfoArea = new List<FruRetType>();

        /// <summary>
        /// Parses the board info area: byte 3 of the common header is its offset in 8-byte units, and its fields
        /// start 6 bytes in, each a type/length byte and that many bytes, ended by 0xC1.
        /// </summary>
        public void Load(Byte[] content)
        {
            // This resets the list, so a second Load does not append to the first.
            boardInfoArea = new List<FruRetType>();
            // With byte 3 at 1, the board area starts at 8 and its first field at 14.
            int offset = content[3] * 8 + 6;
            // At most five fields are read; an image without the end marker runs past its end and
            // throws IndexOutOfRangeException.
            for (int i = 0; i < boardInfoAreaFieldNames.Length && content[offset] != 0xC1; i++)
            {
                // The low six bits give the length, so 0xC5 is a field of five bytes; the type
                // bits are ignored.
                int length = content[offset] & 0x3F;
                boardInfoArea.Add(new FruRetType { FieldName = boardInfoAreaFieldNames[i], Sstring = Encoding.Latin1.GetString(content, offset + 1, length) });
                offset += 1 + length;
            }
        }

        /// <summary>
        /// The fields of the board info area, in order.
        /// </summary>
        public List<FruRetType> GetBoardInfoArea()
        {
            return boardInfoArea;
        }

        public FruRetType GetBoardInfoAreaBoardProductName()
        {
            // This throws ArgumentOutOfRangeException when fewer than two fields were read.
            return boardInfoArea[1];
        }
    }
}
