/*
 * Presents a String or StringBuilder as a byte array with two bytes per char, addressed by byte
 * offset. An even offset selects the byte GetLowByte takes from char ofs / 2, and an odd offset
 * the byte GetHighByte takes. Multi-byte reads and writes at even offsets go straight through
 * whole chars. At odd offsets they combine a single byte at each end with the whole chars between.
 * StringByteAccessor only reads, while StringBuilderByteAccessor also writes back into its
 * builder, changing chars in place.
 */
using System;
using System.Text;
using App.Bytes;

namespace Buffers
{
    class StringByteAccessor : ByteSource
    {
        public String Text;

        public StringByteAccessor(String x)
        {
            Text = x;
        }

        /// <summary>
        /// Offset 5 reads the high byte of Text[2]. An offset at or past twice the length throws
        /// from the string indexer.
        /// </summary>
        public override Byte GetByte(int ofs)
        {
            Byte val;
            if (ofs % 2 == 0)
            {
                val = ByteSearch.GetLowByte(Text[ofs / 2]);
            }
            else
            {
                val = ByteSearch.GetHighByte(Text[ofs / 2]);
            }
            return val;
        }

        public override UInt16 GetUInt16(int ofs)
        {
            UInt16 val;
            if (ofs % 2 == 0)
            {
                val = Text[ofs / 2];
            }
            else
            {
                Byte high = GetByte(ofs);
                Byte low = GetByte(ofs + 1);
                val = ByteSearch.MakeUInt16(high, low);
            }
            return val;
        }

        /// <summary>
        /// At an odd offset the value spans three chars: ofs 1 takes byte 1 from Text[0], all of
        /// Text[1], and byte 4 from Text[2].
        /// </summary>
        public override UInt32 GetUInt32(int ofs)
        {
            UInt32 val;
            if (ofs % 2 == 0)
            {
                val = ByteSearch.MakeUInt32(Text[ofs / 2], Text[ofs / 2 + 1]);
            }
            else
            {
                val = ByteSearch.MakeUInt32FromParts(GetByte(ofs), Text[(ofs + 1) / 2], GetByte(ofs + 3));
            }
            return val;
        }

        public override UInt64 GetUInt64(int ofs)
        {
            UInt64 val;
            if (ofs % 2 == 0)
            {
                int p = ofs / 2;
                val = ByteSearch.MakeUInt64FromWords(Text[p], Text[p + 1], Text[p + 2], Text[p + 3]);
            }
            else
            {
                int p = (ofs + 1) / 2;
                // At an odd offset, ofs 3 takes byte 3, the chars Text[2] to Text[4] for bytes 4
                // to 9, and byte 10.
                val = ByteSearch.MakeUInt64FromParts(GetByte(ofs), Text[p], Text[p + 1], Text[p + 2], GetByte(ofs + 7));
            }
            return val;
        }
    }

    class StringBuilderByteAccessor : MemoryStore
    {
        public StringBuilder Builder;

        public StringBuilderByteAccessor(StringBuilder x)
        {
            Builder = x;
        }

        public override Byte GetByte(int ofs)
        {
            Byte val;
            if (ofs % 2 == 0)
            {
                val = ByteSearch.GetLowByte(Builder[ofs / 2]);
            }
            else
            {
                val = ByteSearch.GetHighByte(Builder[ofs / 2]);
            }
            return val;
        }

        /// <summary>
        /// Changes one byte by rebuilding its char. The other byte of the pair is read first, so
        /// ofs 4 keeps byte 5 and ofs 5 keeps byte 4.
        /// </summary>
        public override void SetByte(int ofs, Byte val)
        {
            Byte high;
            Byte low;
            if (ofs % 2 == 0)
            {
                high = GetByte(ofs + 1);
                low = val;
            }
            else
            {
                high = val;
                low = GetByte(ofs - 1);
            }
            // The char at ofs / 2 must already exist, because the StringBuilder indexer throws
            // past its length rather than growing.
            Builder[ofs / 2] = (Char)(ByteSearch.MakeUInt16(low, high));
        }

        public override UInt16 GetUInt16(int ofs)
        {
            UInt16 val;
            if (ofs % 2 == 0)
            {
                val = Builder[ofs / 2];
            }
            else
            {
                // Odd offsets assemble the value from two chars, with the byte at ofs as the low
                // byte.
                Byte low = GetByte(ofs);
                Byte high = GetByte(ofs + 1);
                val = ByteSearch.MakeUInt16(low, high);
            }
            return val;
        }

        public override void SetUInt16(int ofs, UInt16 val)
        {
            if (ofs % 2 == 0)
            {
                Builder[ofs / 2] = (Char)(val);
            }
            else
            {
                Byte high = ByteSearch.GetHighByte(val);
                Byte low = ByteSearch.GetLowByte(val);
                // Each SetByte reads back its neighbouring byte. Writing at ofs 3 therefore
                // updates the high byte of char 1 and the low byte of char 2 without touching the
                // others.
                SetByte(ofs, low);
                SetByte(ofs + 1, high);
            }
        }

        public override UInt32 GetUInt32(int ofs)
        {
            UInt32 val;
            if (ofs % 2 == 0)
            {
                val = ByteSearch.MakeUInt32(Builder[ofs / 2], Builder[ofs / 2 + 1]);
            }
            else
            {
                val = ByteSearch.MakeUInt32FromParts(GetByte(ofs), Builder[(ofs + 1) / 2], GetByte(ofs + 3));
            }
            return val;
        }

        public override void SetUInt32(int ofs, UInt32 val)
        {
            if (ofs % 2 == 0)
            {
                Builder[ofs / 2] = (Char)(ByteSearch.GetUInt32Bits0To15(val));
                Builder[ofs / 2 + 1] = (Char)(ByteSearch.GetUInt32Bits16To31(val));
            }
            else
            {
                // For an odd offset such as 1, byte 1 goes into Builder[0], the GetUInt32Bits8To23
                // part becomes the whole char Builder[1], and byte 4 goes into Builder[2].
                SetByte(ofs, ByteSearch.GetUInt32Bits0To7(val));
                Builder[(ofs + 1) / 2] = (Char)(ByteSearch.GetUInt32Bits8To23(val));
                SetByte(ofs + 3, ByteSearch.GetUInt32Bits24To31(val));
            }
        }

        public override UInt64 GetUInt64(int ofs)
        {
            UInt64 val;
            if (ofs % 2 == 0)
            {
                int p = ofs / 2;
                val = ByteSearch.MakeUInt64FromWords(Builder[p], Builder[p + 1], Builder[p + 2], Builder[p + 3]);
            }
            else
            {
                int p = (ofs + 1) / 2;
                val = ByteSearch.MakeUInt64FromParts(GetByte(ofs), Builder[p], Builder[p + 1], Builder[p + 2], GetByte(ofs + 7));
            }
            return val;
        }

        public override void SetUInt64(int ofs, UInt64 val)
        {
            if (ofs % 2 == 0)
            {
                int p = ofs / 2;
                Builder[p] = (Char)(ByteSearch.GetUInt64Bits0To15(val));
                Builder[p + 1] = (Char)(ByteSearch.GetUInt64Bits16To31(val));
                Builder[p + 2] = (Char)(ByteSearch.GetUInt64Bits32To47(val));
                Builder[p + 3] = (Char)(ByteSearch.GetUInt64Bits48To63(val));
            }
            else
            {
                // For an odd offset, the lowest and highest bytes go through SetByte at ofs and
                // ofs + 7. The three middle parts fill whole chars starting at (ofs + 1) / 2.
                int p = (ofs + 1) / 2;
                SetByte(ofs, ByteSearch.GetUInt64Bits0To7(val));
                Builder[p] = (Char)(ByteSearch.GetUInt64Bits8To23(val));
                Builder[p + 1] = (Char)(ByteSearch.GetUInt64Bits24To39(val));
                Builder[p + 2] = (Char)(ByteSearch.GetUInt64Bits40To55(val));
                SetByte(ofs + 7, ByteSearch.GetUInt64Bits56To63(val));
            }
        }
    }
}
