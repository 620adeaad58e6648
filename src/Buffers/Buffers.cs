/*
 * Models raw memory as pointer-like value types over shared byte stores. Each pointer pairs a
 * storage object with a byte offset, and arithmetic, comparison and indexing act on that pair
 * without copying the store. BytePointer only reads bytes; BufferPointer and UIntPointer also
 * write them, UIntPointer in 4-byte words. Static conversions move between these types and keep
 * the same storage and offset. NativeString and StringBuffer hold text over those pointers and
 * decode it with an encoding kind picked once at startup from the platform and the LANG variable.
 * RecordHeader, PointerRange and PointerArray lay fixed-size records over a BufferPointer and
 * reach fields and slots at computed byte offsets.
 */
namespace Buffers
{
    using App.Bytes;
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// A read-only position in a ByteSource: Buffer is the shared store and Offset is a byte index
    /// into it. Copies of the struct share Buffer, so pointers made from one store see the same
    /// bytes. Equality is by store identity plus offset; bytes are never compared.
    /// </summary>
    internal struct BytePointer
    {
        public ByteSource Buffer;
        public int Offset;
        /// <summary>
        /// Builds a new zero-terminated store from the low byte of each char, starting at offset 0.
        /// For example "AB" becomes the bytes 0x41, 0x42, 0, and a char above 0xFF loses its high
        /// byte.
        /// </summary>
        public BytePointer(string str)
        {
            byte[] _mbHead = new byte[(str.Length) + 1];
            int index = 0;
            while (index < str.Length)
            {
                _mbHead[index] = (byte)str[index];
                index++;
            }
            _mbHead[str.Length] = 0;
            this.Buffer = new ByteArrayMemory(_mbHead);
            this.Offset = 0;
        }

        /// <summary>
        /// This constructor and the next two alias another pointer type's store and offset instead
        /// of copying bytes, so writes made through the source are visible here.
        /// </summary>
        public BytePointer(ref UIntPointer str)
        {
            this.Buffer = str.Storage;
            this.Offset = str.Offset;
        }

        public BytePointer(ref BufferCursor2 str)
        {
            this.Buffer = str.Source;
            this.Offset = str.Offset;
        }

        public BytePointer(ref BufferPointer str)
        {
            this.Buffer = str.Storage;
            this.Offset = str.Offset;
        }

        public BytePointer(ByteSource mbPtr, int offset)
        {
            this.Buffer = mbPtr;
            this.Offset = offset;
        }

        public static BytePointer FromString(string str)
        {
            BytePointer pointer = new BytePointer(str);
            BytePointer result = pointer;
            return result;
        }

        /// <summary>
        /// Unboxes a BytePointer passed as ValueType, and null gives the default pointer, whose
        /// Buffer is null. A boxed value of any other struct type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static BytePointer FromValue(ValueType v1)
        {
            BytePointer pointer;
            BytePointer result;
            if (ReferenceEquals(v1, null))
            {
                pointer = new BytePointer();
                result = pointer;
            }
            else
            {
                BytePointer copy = new BytePointer(((BytePointer)(Object)v1).Buffer, ((BytePointer)(Object)v1).Offset);
                result = copy;
            }
            return result;
        }

        /// <summary>
        /// Null stands for a pointer with no Buffer. Null equals null, and null equals a boxed
        /// pointer only when that pointer's Buffer is null, whatever its Offset. Two boxed pointers
        /// are equal when they share the very same Buffer object and the same Offset.
        /// </summary>
        public static bool AreEqual(ValueType v1, ValueType v2)
        {
            bool flag;
            if ((ReferenceEquals(v1, null) && ReferenceEquals(v2, null)))
            {
                flag = true;
            }
            else
            {
                if (ReferenceEquals(v1, null))
                {
                    flag = (ReferenceEquals(((BytePointer)(Object)v2).Buffer, null));
                }
                else
                {
                    if (ReferenceEquals(v2, null))
                    {
                        flag = (ReferenceEquals(((BytePointer)(Object)v1).Buffer, null));
                    }
                    else
                    {
                        flag = ((ReferenceEquals(((BytePointer)(Object)v1).Buffer, ((BytePointer)(Object)v2).Buffer) && ((BytePointer)(Object)v1).Offset == ((BytePointer)(Object)v2).Offset) ? true : false);
                    }
                }
            }
            bool flag1 = flag;
            return flag1;
        }

        /// <summary>
        /// Unlike the boxed overload, Offset always counts here. A null-Buffer pointer at offset 5
        /// differs from the default pointer, although the boxed AreEqual calls them equal.
        /// </summary>
        public static bool AreEqual(ref BytePointer str1, ref BytePointer str2)
        {
            bool flag = ((ReferenceEquals(str1.Buffer, str2.Buffer) && str1.Offset == str2.Offset) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ValueType v1, ValueType v2)
        {
            bool flag = ((! BytePointer.AreEqual(v1, v2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ref BytePointer str1, ref BytePointer str2)
        {
            bool flag = ((! BytePointer.AreEqual(ref str1, ref str2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        /// <summary>
        /// Reads the byte at Offset + index in Buffer. The index may be negative to look before
        /// Offset, and no bounds check is made here.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                byte num = (byte)this.Buffer.GetByte(this.Offset+index);
                byte num1 = num;
                return num1;
            }
        }

        /// <summary>
        /// Only the offset changes and the result shares Buffer, so Add with 3 at offset 5 points
        /// at offset 8 of the same store. Subtract mirrors this.
        /// </summary>
        public static BytePointer Add(ref BytePointer str, int offset)
        {
            BytePointer pointer = new BytePointer(str.Buffer, str.Offset + offset);
            BytePointer result = pointer;
            return result;
        }

        /// <summary>
        /// Returns str1.Offset minus str2.Offset, so offsets 10 and 4 give 6. The Buffers are not
        /// compared, so the value means something only when both pointers use one store.
        /// </summary>
        public static int DistanceTo(ref BytePointer str1, ref BytePointer str2)
        {
            int num = str1.Offset - str2.Offset;
            int num1 = num;
            return num1;
        }

        /// <summary>
        /// A memcmp: compares count bytes in order and returns -1, 0 or 1 at the first difference.
        /// A buffer that ends before the first difference, such as a short literal, compares unequal.
        /// </summary>
        public static int Compare(ref BytePointer str1, ref BytePointer str2, int count)
        {
            // Any IndexOutOfRangeException from the store's comparison yields 1, never -1,
            // whichever side ran short.
            try
            {
                return str1.Buffer.CompareBytes(str1.Offset, str2.Buffer, str2.Offset, count);
            }
            catch (IndexOutOfRangeException)
            {
                return 1;
            }
        }

        public static BytePointer Subtract(ref BytePointer str, int offset)
        {
            BytePointer pointer = new BytePointer(str.Buffer, str.Offset - offset);
            BytePointer result = pointer;
            return result;
        }

        /// <summary>
        /// The handle captures the store and offset at this moment. Moving the pointer later does
        /// not move the handle, though both still share the store.
        /// </summary>
        public static BytePointer.BufferHandle ToHandle(ref BytePointer str)
        {
            BytePointer.BufferHandle handle = (BytePointer.BufferHandle)ByteSearch.PassThrough(new BytePointer.BufferHandle(str.Buffer, str.Offset));
            BytePointer.BufferHandle result = handle;
            return result;
        }

        /// <summary>
        /// Writes len bytes starting at Offset to stream through the store's WriteBytes; the
        /// pointer itself does not advance.
        /// </summary>
        public void WriteTo(Stream stream, int len)
        {
            this.Buffer.WriteBytes(stream, this.Offset, len);
        }

        /// <summary>
        /// A one-byte view at a fixed position: ReadByte reads the byte at the offset given to the
        /// constructor, and no member changes either field afterwards.
        /// </summary>
        public class BufferHandle
        {
            ByteSource storage;

            int offset;

            public BufferHandle(ByteSource ptr, int offset)
            {
                this.storage = ptr;
                this.offset = offset;
            }

            public byte ReadByte()
            {
                return this.storage.GetByte(this.offset);
            }
        }
    }
    /// <summary>
    /// Text held as bytes. Bytes points at the first byte, and ByteLength counts the bytes that
    /// belong to the text, excluding any terminator. The two static fields are shared by every
    /// instance and are set once by the static constructor.
    /// </summary>
    internal struct NativeString
    {
        public BytePointer Bytes;
        public uint ByteLength;
        /// <summary>
        /// Holds one of the kinds listed on the two-argument constructor; the parameterless ToText
        /// decodes with it.
        /// </summary>
        public static uint EncodingKind;
        public static uint PlatformKind;
        /// <summary>
        /// Wraps str without encoding it. The store is a StringByteAccessor and ByteLength is two
        /// bytes per char, so "abc" gives 6; ToText recognizes this store type and rebuilds the
        /// chars through ToString.
        /// </summary>
        public NativeString(string str)
        {
            BytePointer pointer = new BytePointer((ByteSource)new StringByteAccessor(str), 0);
            this.Bytes = pointer;
            this.ByteLength = (uint)(str.Length * 2);
        }

        /// <summary>
        /// Encodes str with the given kind (0 Shift-JIS, 1 EUC-JP, 2 UTF-8, 3 UTF-16LE,
        /// 4 UTF-16BE). ByteLength counts the encoded bytes; a zero terminator follows them.
        /// </summary>
        public NativeString(string str, uint encoding)
        {
            // For example "abc" with kind 3 encodes to 6 bytes. The array is then 8 long, its last
            // two bytes stay zero as the terminator, and ByteLength is 6.
            byte[] encoded = NativeString.GetEncoding(encoding).GetBytes(str);
            // The UTF-16 kinds need a two-byte zero terminator; every other kind needs one byte.
            uint terminator = (encoding == 3u || encoding == 4u) ? 2u : 1u;
            byte[] numArray = new byte[encoded.Length + terminator];
            System.Buffer.BlockCopy(encoded, 0, numArray, 0, encoded.Length);
            this.Bytes = new BytePointer((ByteSource)new ByteArrayMemory(numArray), 0);
            this.ByteLength = (uint)encoded.Length;
        }

        /// <summary>
        /// The .NET encoding for an encoding kind. A code page the runtime lacks falls back to
        /// UTF-8.
        /// </summary>
        public static Encoding GetEncoding(uint encoding)
        {
            try
            {
                // Kind 2 has no case of its own and reaches default, as does any value above 4, so
                // both give UTF-8.
                switch (encoding)
                {
                    case 0u:
                        return Encoding.GetEncoding(932);
                    case 1u:
                        return Encoding.GetEncoding(51932);
                    case 3u:
                        return Encoding.Unicode;
                    case 4u:
                        return Encoding.BigEndianUnicode;
                    default:
                        return Encoding.UTF8;
                }
            }
            catch (Exception)
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Decodes with the process-wide EncodingKind chosen by the static constructor.
        /// </summary>
        public string ToText()
        {
            return this.ToText(EncodingKind);
        }

        /// <summary>
        /// The text of the ByteLength bytes, decoded with the given kind. A string made by the
        /// one-argument constructor holds UTF-16 chars and is read as such.
        /// </summary>
        public string ToText(uint encoding)
        {
            if (this.Bytes.Buffer is StringByteAccessor)
            {
                return this.ToString();
            }
            // A default NativeString has a null Buffer, so it yields the empty string instead of
            // reaching ToByteArray.
            if (ReferenceEquals(this.Bytes.Buffer, null))
            {
                return string.Empty;
            }
            // Only the ByteLength bytes are copied out, so the terminator never reaches the
            // decoder.
            byte[] numArray = this.ToByteArray();
            string str = NativeString.GetEncoding(encoding).GetString(numArray);
            return str;
        }

        /// <summary>
        /// Reads ByteLength / 2 values through a ShortCursor2 over Bytes and casts each one to
        /// char. A ByteLength of 6 gives 3 chars, and an odd ByteLength drops its last byte.
        /// </summary>
        public override string ToString()
        {
            ShortCursor2 cursor = ShortCursor2.FromRaw(ref this.Bytes);
            uint num = this.ByteLength / 2;
            char[] chrArray = new char[num];
            uint num1 = 0;
            while (num1 < num)
            {
                chrArray[num1] = (char)cursor[(int)num1];
                uint num2 = (num1);
                num1 = num2 + 1;
            }
            string str = new string(chrArray);
            string str1 = str;
            return str1;
        }

        /// <summary>
        /// Copies byte by byte through the BytePointer indexer, so the copy starts at Bytes.Offset.
        /// A ByteLength of 0 gives an empty array.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] numArray = new byte[this.ByteLength];
            uint num = 0;
            while (num < this.ByteLength)
            {
                numArray[num] = this.Bytes[(int)num];
                uint num1 = (num);
                num = num1 + 1;
            }
            byte[] numArray1 = numArray;
            return numArray1;
        }

        /// <summary>
        /// Runs once, before NativeString is first used. PlatformKind is 0 for the Windows platform
        /// IDs and 1 for Unix and every other value. On Windows EncodingKind is always 0; elsewhere
        /// it comes from LANG.
        /// </summary>
        static NativeString()
        {
            OperatingSystem oS = Environment.OSVersion;
            PlatformID platform = oS.Platform;
            switch (platform)
            {
                case PlatformID.Unix:
                {
                    PlatformKind = 1;
                    break;
                }
                default:
                {
                    PlatformKind = 1;
                    break;
                }
                case PlatformID.Win32S:
                {
                    PlatformKind = 0;
                    break;
                }
                case PlatformID.Win32Windows:
                {
                    PlatformKind = 0;
                    break;
                }
                case PlatformID.Win32NT:
                {
                    PlatformKind = 0;
                    break;
                }
                case PlatformID.WinCE:
                {
                    PlatformKind = 0;
                    break;
                }
            }
            if (PlatformKind == 0)
            {
                EncodingKind = 0;
            }
            else
            {
                // LANG is searched for "SJIS" before "EUC", and the match is case-sensitive. So
                // "ja_JP.SJIS" gives 0 and "ja_JP.EUC-JP" gives 1, while "ja_JP.UTF-8",
                // "ja_JP.eucJP" or an unset LANG give 2.
                string str = Environment.GetEnvironmentVariable("LANG");
                if (str == null)
                {
                    EncodingKind = 2;
                }
                else
                {
                    if (str.IndexOf("SJIS") != -1)
                    {
                        EncodingKind = 0;
                    }
                    else
                    {
                        if (str.IndexOf("EUC") != -1)
                        {
                            EncodingKind = 1;
                        }
                        else
                        {
                            EncodingKind = 2;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// A text buffer that can be resized. Data is the store, Length is the number of bytes in use,
    /// and Capacity is the number of bytes allocated. ToString treats Length as a byte count of
    /// UTF-16 data, two bytes per char.
    /// </summary>
    internal struct StringBuffer
    {
        public BufferPointer Data;
        public uint Length;
        public uint Capacity;
        /// <summary>
        /// Wraps the builder's storage with a Capacity of two bytes per char and a Length of 0. Any
        /// text already in the builder does not count as used until Length is set.
        /// </summary>
        public StringBuffer(StringBuilder str)
        {
            BufferPointer pointer = new BufferPointer((MemoryStore)new StringBuilderByteAccessor(str), 0);
            this.Data = pointer;
            this.Length = 0;
            this.Capacity = (uint)(str.Length * 2);
        }

        /// <summary>
        /// Starts with buflen zeroed bytes, none of them in use.
        /// </summary>
        public StringBuffer(uint buflen)
        {
            BufferPointer pointer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[buflen]), 0);
            this.Data = pointer;
            this.Length = 0;
            this.Capacity = buflen;
        }

        /// <summary>
        /// Replaces the store with a fresh zeroed array of buflen bytes at offset 0 and copies what
        /// fits. Growing from Capacity 8 to 16 copies 8 bytes and keeps Length. Shrinking from 8 to
        /// 4 copies 4 bytes and cuts a Length of 6 to 4. Afterwards Data refers to the new array,
        /// so later writes no longer reach the earlier store.
        /// </summary>
        public void Resize(uint buflen)
        {
            BufferPointer pointer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[buflen]), 0);
            BufferPointer target = pointer;
            // Boxing Data and comparing it with null is true only when Data has a Storage. A
            // default StringBuffer therefore skips the copy and gets a Length of 0.
            if (BufferPointer.AreNotEqual((ValueType)this.Data, (ValueType)null))
            {
                if (buflen > this.Capacity)
                {
                    BytePointer source = BufferPointer.ToBytePointer(ref this.Data);
                    BufferPointer.CopyFromBytes(ref source, ref target, (int)this.Capacity);
                }
                else
                {
                    BytePointer source1 = BufferPointer.ToBytePointer(ref this.Data);
                    BufferPointer.CopyFromBytes(ref source1, ref target, (int)buflen);
                    if (this.Length > buflen)
                    {
                        this.Length = buflen;
                    }
                }
            }
            else
            {
                this.Length = 0;
            }
            this.Data = target;
            this.Capacity = buflen;
        }

        /// <summary>
        /// Decodes the same way as NativeString.ToString, but over the Length bytes in use rather
        /// than the whole Capacity.
        /// </summary>
        public override string ToString()
        {
            BytePointer pointer = BufferPointer.ToBytePointer(ref this.Data);
            ShortCursor2 cursor = ShortCursor2.FromRaw(ref pointer);
            uint num = this.Length / 2;
            char[] chrArray = new char[num];
            uint num1 = 0;
            while (num1 < num)
            {
                chrArray[num1] = (char)cursor[(int)num1];
                uint num2 = (num1);
                num1 = num2 + 1;
            }
            string str = new string(chrArray);
            string str1 = str;
            return str1;
        }
    }
    /// <summary>
    /// The writable pointer: like BytePointer, but over a MemoryStore, with an indexer setter, bulk
    /// copy, fill and stream input. Copies share the store, so writing through one copy changes
    /// what every other copy reads.
    /// </summary>
    internal struct BufferPointer
    {
        public MemoryStore Storage;
        public int Offset;
        /// <summary>
        /// Allocates a new zeroed store of size bytes and points at its start.
        /// </summary>
        public BufferPointer(uint size)
        {
            this.Storage = new ByteArrayMemory(new byte[size]);
            this.Offset = 0;
        }

        public BufferPointer(ref UIntPointer str)
        {
            this.Storage = str.Storage;
            this.Offset = str.Offset;
        }

        public BufferPointer(MemoryStore binPtr, int offset)
        {
            this.Storage = binPtr;
            this.Offset = offset;
        }

        /// <summary>
        /// Uses 'as', so if the byte pointer's store is not a MemoryStore, the result has a null
        /// Storage instead of throwing here. Reads or writes through that pointer then throw
        /// NullReferenceException.
        /// </summary>
        public static BufferPointer FromBytePointer(ref BytePointer str)
        {
            BufferPointer pointer = new BufferPointer(str.Buffer as MemoryStore, str.Offset);
            BufferPointer result = pointer;
            return result;
        }

        public static BufferPointer FromValue(ValueType v1)
        {
            BufferPointer pointer;
            BufferPointer result;
            if (ReferenceEquals(v1, null))
            {
                pointer = new BufferPointer();
                result = pointer;
            }
            else
            {
                BufferPointer copy = new BufferPointer(((BufferPointer)(Object)v1).Storage, ((BufferPointer)(Object)v1).Offset);
                result = copy;
            }
            return result;
        }

        /// <summary>
        /// Null equals a pointer only when its Storage is null. StringBuffer.Resize relies on this
        /// to tell an unset Data from a real one.
        /// </summary>
        public static bool AreEqual(ValueType v1, ValueType v2)
        {
            bool flag;
            if ((ReferenceEquals(v1, null) && ReferenceEquals(v2, null)))
            {
                flag = true;
            }
            else
            {
                if (ReferenceEquals(v1, null))
                {
                    flag = (ReferenceEquals(((BufferPointer)(Object)v2).Storage, null));
                }
                else
                {
                    if (ReferenceEquals(v2, null))
                    {
                        flag = (ReferenceEquals(((BufferPointer)(Object)v1).Storage, null));
                    }
                    else
                    {
                        flag = ((ReferenceEquals(((BufferPointer)(Object)v1).Storage, ((BufferPointer)(Object)v2).Storage) && ((BufferPointer)(Object)v1).Offset == ((BufferPointer)(Object)v2).Offset) ? true : false);
                    }
                }
            }
            return flag;
        }

        public static bool AreEqual(ref BufferPointer binPtr1, ref BufferPointer binPtr2)
        {
            bool flag = ((ReferenceEquals(binPtr1.Storage, binPtr2.Storage) && binPtr1.Offset == binPtr2.Offset) ? true : false);
            return flag;
        }

        public static bool AreNotEqual(ValueType v1, ValueType v2)
        {
            bool flag = ((! BufferPointer.AreEqual(v1, v2)) ? true : false);
            return flag;
        }

        public static bool AreNotEqual(ref BufferPointer binPtr1, ref BufferPointer binPtr2)
        {
            bool flag = ((! BufferPointer.AreEqual(ref binPtr1, ref binPtr2)) ? true : false);
            return flag;
        }

        /// <summary>
        /// Reads and writes the byte at Offset + index. The setter acts on the shared store, so it
        /// takes effect even when called on a copy of the pointer.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                byte num = (byte)this.Storage.GetByte(this.Offset+index);
                byte num1 = num;
                return num1;
            }
            set
            {
                this.Storage.SetByte(this.Offset+index, value);
            }
        }

        /// <summary>
        /// For example, Offset 4 plus 28 gives 32 in the same store; no bounds are checked.
        /// </summary>
        public static BufferPointer Add(ref BufferPointer binPtr, int offset)
        {
            BufferPointer pointer = new BufferPointer(binPtr.Storage, binPtr.Offset + offset);
            BufferPointer result = pointer;
            return result;
        }

        public static int DistanceTo(ref BufferPointer binPtr1, ref BufferPointer binPtr2)
        {
            int num = binPtr1.Offset - binPtr2.Offset;
            int num1 = num;
            return num1;
        }

        public static BufferPointer Subtract(ref BufferPointer binPtr, int offset)
        {
            BufferPointer pointer = new BufferPointer(binPtr.Storage, binPtr.Offset - offset);
            BufferPointer result = pointer;
            return result;
        }

        /// <summary>
        /// The reader keeps the current store and offset, so a later Add on this pointer does not
        /// move it.
        /// </summary>
        public static BufferPointer.Reader ToReader(ref BufferPointer binPtr)
        {
            BufferPointer.Reader reader = (BufferPointer.Reader)ByteSearch.PassThrough(new BufferPointer.Reader(binPtr.Storage, binPtr.Offset));
            BufferPointer.Reader result = reader;
            return result;
        }

        public static BytePointer ToBytePointer(ref BufferPointer binPtr)
        {
            BytePointer pointer = new BytePointer((ByteSource)binPtr.Storage, binPtr.Offset);
            BytePointer result = pointer;
            return result;
        }

        /// <summary>
        /// Copies len bytes from src into dst. The store method takes the destination offset first,
        /// then the source store and offset, and neither pointer advances.
        /// </summary>
        public static void CopyFromBytes(ref BytePointer src, ref BufferPointer dst, int len)
        {
            dst.Storage.CopyBytes(dst.Offset, src.Buffer, src.Offset, len);
        }

        /// <summary>
        /// ptr arrives by value, yet the caller's store still changes because Storage is a shared
        /// reference. A length of 0 writes nothing.
        /// </summary>
        public static void Fill(BufferPointer ptr, byte ch, int length)
        {
            int num = 0;
            while (num < length)
            {
                ptr.Storage.SetByte(ptr.Offset+num, ch);
                int num1 = (num);
                num = num1 + 1;
            }
        }

        public void WriteTo(Stream stream, int len)
        {
            this.Storage.WriteBytes(stream, this.Offset, len);
        }

        /// <summary>
        /// Asks the store to read from stream into the bytes at Offset, for len bytes, and returns
        /// the store's result unchanged.
        /// </summary>
        public int ReadFrom(Stream stream, int len)
        {
            int num = this.Storage.ReadFrom(stream, this.Offset, len);
            int num1 = num;
            return num1;
        }

        /// <summary>
        /// Reads and writes one byte at the offset fixed when the reader was made; no member moves
        /// it.
        /// </summary>
        public class Reader
        {
            MemoryStore storage;

            int offset;

            public Reader(MemoryStore binPtr, int offset)
            {
                this.storage = binPtr;
                this.offset = offset;
            }

            public byte ReadByte()
            {
                byte num = (byte)this.storage.GetByte(this.offset);
                byte num1 = num;
                return num1;
            }

            public void WriteByte(byte value)
            {
                this.storage.SetByte(this.offset, value);
            }
        }
    }
    /// <summary>
    /// A reference type carrying a buffer pointer, a size and two NativeString cursors. Its only
    /// methods are Identity and LinkTo.
    /// </summary>
    internal class Node4
    {
        public BufferPointer Pointer;

        public uint Size;

        public NativeStringCursor Primary;

        public NativeStringCursor Secondary;

        public static Node4 Identity(Node4 other)
        {
            Node4 node = other;
            Node4 result = node;
            return result;
        }

        /// <summary>
        /// Passes other and this to ByteSearch.CopyFieldValues and returns this, so calls can be
        /// chained. Identity simply returns its argument.
        /// </summary>
        public Node4 LinkTo(Node4 other)
        {
            ByteSearch.CopyFieldValues(Identity(other), this);
            Node4 node = this;
            Node4 result = node;
            return result;
        }

		public Node4()
		{
		}
    }
    /// <summary>
    /// An index into a NativeString array. Equality means the same array object and the same index,
    /// and Add moves the index without any bounds check.
    /// </summary>
    internal struct NativeStringCursor
    {
        public NativeString[] Items;
        public int Index;
        public NativeStringCursor(NativeString[] ptr)
        {
            this.Items = ptr;
            this.Index = 0;
        }

        public NativeStringCursor(NativeString[] ptr, int offset)
        {
            this.Items = ptr;
            this.Index = offset;
        }

        /// <summary>
        /// length is cast to int before allocation. A value above int.MaxValue becomes negative and
        /// array creation throws; the catch then leaves Items null, as it also does when memory
        /// runs out.
        /// </summary>
        public NativeStringCursor(uint length)
        {
            try
            {
                this.Items = new NativeString[(int)length];
            }
            catch (Exception)
            {
                this.Items = null;
            }
            this.Index = 0;
        }

        public static NativeStringCursor FromValue(ValueType v1)
        {
            NativeStringCursor cursor;
            NativeStringCursor result;
            if (ReferenceEquals(v1, null))
            {
                cursor = new NativeStringCursor();
                result = cursor;
            }
            else
            {
                NativeStringCursor copy = new NativeStringCursor(((NativeStringCursor)(Object)v1).Items, ((NativeStringCursor)(Object)v1).Index);
                result = copy;
            }
            return result;
        }

        /// <summary>
        /// Returns the element at Index. It throws when Items is null or Index is outside the
        /// array.
        /// </summary>
        public static ref NativeString FirstItemRef(ref NativeStringCursor cptr)
        {
            // Returns a ref into the array, so assigning through it replaces the stored
            // NativeString itself, not a copy.
            return ref cptr.Items[cptr.Index];
        }

        public static bool AreEqual(ValueType v1, ValueType v2)
        {
            bool flag;
            if ((ReferenceEquals(v1, null) && ReferenceEquals(v2, null)))
            {
                flag = true;
            }
            else
            {
                if (ReferenceEquals(v1, null))
                {
                    flag = (ReferenceEquals(((NativeStringCursor)(Object)v2).Items, null));
                }
                else
                {
                    if (ReferenceEquals(v2, null))
                    {
                        flag = (ReferenceEquals(((NativeStringCursor)(Object)v1).Items, null));
                    }
                    else
                    {
                        flag = ((ReferenceEquals(((NativeStringCursor)(Object)v1).Items, ((NativeStringCursor)(Object)v2).Items) && ((NativeStringCursor)(Object)v1).Index == ((NativeStringCursor)(Object)v2).Index) ? true : false);
                    }
                }
            }
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreEqual(ref NativeStringCursor ptr1, ref NativeStringCursor ptr2)
        {
            bool flag = ((ReferenceEquals(ptr1.Items, ptr2.Items) && ptr1.Index == ptr2.Index) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ValueType v1, ValueType v2)
        {
            bool flag = ((! NativeStringCursor.AreEqual(v1, v2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ref NativeStringCursor ptr1, ref NativeStringCursor ptr2)
        {
            bool flag = ((! NativeStringCursor.AreEqual(ref ptr1, ref ptr2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        /// <summary>
        /// For example, Index 2 with offset 3 gives 5 on the same array. Nothing checks the bound,
        /// so a later FirstItemRef can throw.
        /// </summary>
        public static NativeStringCursor Add(ref NativeStringCursor cptr, int offset)
        {
            NativeStringCursor cursor = new NativeStringCursor(cptr.Items, cptr.Index + offset);
            NativeStringCursor result = cursor;
            return result;
        }
    }
    /// <summary>
    /// Owns one FileState created along with the host. The field is readonly, so the reference
    /// cannot be reassigned, but the fields of that FileState stay writable.
    /// </summary>
    internal class FileHost
    {
        public static FileHost Identity(FileHost other)
        {
            FileHost host = other;
            FileHost result = host;
            return result;
        }

        /// <summary>
        /// Forwards other and this to ByteSearch.CopyFieldValues and returns this for chaining,
        /// like the other LinkTo methods here.
        /// </summary>
        public FileHost LinkTo(FileHost other)
        {
            ByteSearch.CopyFieldValues(Identity(other), this);
            FileHost host = this;
            FileHost result = host;
            return result;
        }

        public readonly FileState State = new FileState();

		public FileHost()
		{
		}
    }
    /// <summary>
    /// A mutable holder for a FileStream, a uint Position and a DiskGeometry2 Owner, which start as
    /// null, 0 and null.
    /// </summary>
    internal class FileState
    {
        public FileStream Stream;

        public uint Position;

        public DiskGeometry2 Owner;

        public static FileState Identity(FileState other)
        {
            FileState state = other;
            FileState result = state;
            return result;
        }

        public FileState LinkTo(FileState other)
        {
            ByteSearch.CopyFieldValues(Identity(other), this);
            FileState state = this;
            FileState result = state;
            return result;
        }

		public FileState()
		{
		}
    }
    internal partial class RecordHeader
    {
        /// <summary>
        /// The start of the record in its store. Every accessor below recomputes its address from
        /// Data, so moving Data moves all the fields together.
        /// </summary>
        public BufferPointer Data;

        /// <summary>
        /// A word view of the record from its first byte; indexing it reads and writes the leading
        /// words directly.
        /// </summary>
        public UIntPointer Payload
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer result = words;
                return result;
            }
        }

        /// <summary>
        /// Each of these properties reads or writes one 32-bit word at a fixed byte offset from
        /// Data, here 16. Word20, Word24 and Word28 follow in 4-byte steps, and the words before
        /// byte 16 are reached only through Payload.
        /// </summary>
        public uint Word16
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 16);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                uint num = UIntPointer.ToUIntReader(ref words).ReadUInt();
                uint num1 = num;
                return num1;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 16);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref words).WriteUInt(value);
            }
        }

        public uint Word20
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 20);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                uint num = UIntPointer.ToUIntReader(ref words).ReadUInt();
                uint num1 = num;
                return num1;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 20);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref words).WriteUInt(value);
            }
        }

        public uint Word24
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 24);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                uint num = UIntPointer.ToUIntReader(ref words).ReadUInt();
                uint num1 = num;
                return num1;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 24);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref words).WriteUInt(value);
            }
        }

        public uint Word28
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 28);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                uint num = UIntPointer.ToUIntReader(ref words).ReadUInt();
                uint num1 = num;
                return num1;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref this.Data, 28);
                UIntPointer words = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref words).WriteUInt(value);
            }
        }

        /// <summary>
        /// Copies src.Data, a struct holding the store reference and offset, so both headers alias
        /// the same bytes. CopyFrom gives an independent copy of the contents instead.
        /// </summary>
        public RecordHeader(RecordHeader src)
        {
            ref BufferPointer _pbBuffer = ref this.Data;
            _pbBuffer = src.Data;
        }

        public RecordHeader(BufferPointer buffer)
        {
            this.Data = buffer;
        }

        /// <summary>
        /// Allocates a private zeroed record of RecordSize bytes.
        /// </summary>
        public RecordHeader()
        {
            BufferPointer pointer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
            this.Data = pointer;
        }

        public static RecordHeader Identity(RecordHeader other)
        {
            RecordHeader header = other;
            RecordHeader result = header;
            return result;
        }

        public static BytePointer ToBytePointer(RecordHeader other)
        {
            BytePointer pointer = BufferPointer.ToBytePointer(ref other.Data);
            BytePointer result = pointer;
            return result;
        }

        public static BufferPointer ToBufferPointer(RecordHeader other)
        {
            BufferPointer pointer = other.Data;
            BufferPointer result = pointer;
            return result;
        }

        /// <summary>
        /// The fixed header is 32 bytes: eight little-endian words, the last one at 28.
        /// </summary>
        public static uint RecordSize()
        {
            return 32U;
        }

        /// <summary>
        /// Copies the 32 bytes of other into this record's existing store. Aliases of this.Data see
        /// the change, other stays separate, and the method returns this for chaining.
        /// </summary>
        public RecordHeader CopyFrom(RecordHeader other)
        {
            BytePointer source = BufferPointer.ToBytePointer(ref other.Data);
            BufferPointer.CopyFromBytes(ref source, ref this.Data, (int)RecordSize());
            RecordHeader header = this;
            RecordHeader result = header;
            return result;
        }
    }
    /// <summary>
    /// A pointer over 32-bit words. Offset is still a byte offset, but indexes, Add, Subtract and
    /// DistanceTo count whole 4-byte words, while Fill and CopyFromSegment take byte counts.
    /// </summary>
    internal struct UIntPointer
    {
        public MemoryStore Storage;
        public int Offset;
        /// <summary>
        /// Allocates length words, that is length * 4 zeroed bytes.
        /// </summary>
        public UIntPointer(uint length)
        {
            this.Storage = new ByteArrayMemory(new byte[(int)length * 4]);
            this.Offset = 0;
        }

        public UIntPointer(MemoryStore ptr, int offset)
        {
            this.Storage = ptr;
            this.Offset = offset;
        }

        public static UIntPointer FromBufferPointer(ref BufferPointer ptr)
        {
            UIntPointer pointer = new UIntPointer(ptr.Storage, ptr.Offset);
            UIntPointer result = pointer;
            return result;
        }

        /// <summary>
        /// Uses 'as', so a cursor over a store that is not a MemoryStore gives a null Storage.
        /// </summary>
        public static UIntPointer FromSegment(ref BufferCursor2 ptr)
        {
            UIntPointer pointer = new UIntPointer(ptr.Source as MemoryStore, ptr.Offset);
            UIntPointer result = pointer;
            return result;
        }

        public static UIntPointer FromValue(ValueType v1)
        {
            UIntPointer pointer;
            UIntPointer result;
            if (ReferenceEquals(v1, null))
            {
                pointer = new UIntPointer();
                result = pointer;
            }
            else
            {
                UIntPointer copy = new UIntPointer(((UIntPointer)(Object)v1).Storage, ((UIntPointer)(Object)v1).Offset);
                result = copy;
            }
            return result;
        }

        public static bool AreEqual(ValueType v1, ValueType v2)
        {
            bool flag;
            if ((ReferenceEquals(v1, null) && ReferenceEquals(v2, null)))
            {
                flag = true;
            }
            else
            {
                if (ReferenceEquals(v1, null))
                {
                    flag = (ReferenceEquals(((UIntPointer)(Object)v2).Storage, null));
                }
                else
                {
                    if (ReferenceEquals(v2, null))
                    {
                        flag = (ReferenceEquals(((UIntPointer)(Object)v1).Storage, null));
                    }
                    else
                    {
                        flag = ((ReferenceEquals(((UIntPointer)(Object)v1).Storage, ((UIntPointer)(Object)v2).Storage) && ((UIntPointer)(Object)v1).Offset == ((UIntPointer)(Object)v2).Offset) ? true : false);
                    }
                }
            }
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreEqual(ref UIntPointer intPtr1, ref UIntPointer intPtr2)
        {
            bool flag = ((ReferenceEquals(intPtr1.Storage, intPtr2.Storage) && intPtr1.Offset == intPtr2.Offset) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ValueType v1, ValueType v2)
        {
            bool flag = ((! UIntPointer.AreEqual(v1, v2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(ref UIntPointer intPtr1, ref UIntPointer intPtr2)
        {
            bool flag = ((! UIntPointer.AreEqual(ref intPtr1, ref intPtr2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        /// <summary>
        /// The word index is scaled by 4, so index 2 at Offset 8 reads the word at byte 16.
        /// </summary>
        public uint this[int index]
        {
            get
            {
                uint num = this.Storage.GetUInt32(this.Offset+index*4);
                uint num1 = num;
                return num1;
            }
            set
            {
                this.Storage.SetUInt32(this.Offset+index*4, value);
            }
        }

        /// <summary>
        /// For example, Offset 8 with Add 3 gives byte offset 20.
        /// </summary>
        public static UIntPointer Add(ref UIntPointer intPtr, int offset)
        {
            UIntPointer pointer = new UIntPointer(intPtr.Storage, intPtr.Offset + offset * 4);
            UIntPointer result = pointer;
            return result;
        }

        /// <summary>
        /// Divides the byte gap by 4, truncating toward zero. Offsets 20 and 8 give 3, but offsets
        /// 10 and 4 give 1, losing the 2 leftover bytes.
        /// </summary>
        public static int DistanceTo(ref UIntPointer intPtr1, ref UIntPointer intPtr2)
        {
            int num = (intPtr1.Offset - intPtr2.Offset) / 4;
            int num1 = num;
            return num1;
        }

        public static UIntPointer Subtract(ref UIntPointer intPtr, int offset)
        {
            UIntPointer pointer = new UIntPointer(intPtr.Storage, intPtr.Offset - offset * 4);
            UIntPointer result = pointer;
            return result;
        }

        public static UIntPointer.UIntReader ToUIntReader(ref UIntPointer intPtr)
        {
            UIntPointer.UIntReader reader = (UIntPointer.UIntReader)ByteSearch.PassThrough(new UIntPointer.UIntReader(intPtr.Storage, intPtr.Offset));
            UIntPointer.UIntReader result = reader;
            return result;
        }

        /// <summary>
        /// The cursor shares this pointer's store and byte offset, the reverse of FromSegment; no
        /// bytes are copied.
        /// </summary>
        public static BufferCursor2 ToSegment(ref UIntPointer intPtr)
        {
            BufferCursor2 cursor = new BufferCursor2(intPtr.Storage, intPtr.Offset);
            BufferCursor2 result = cursor;
            return result;
        }

        /// <summary>
        /// len counts bytes, not words, and the destination offset is passed first to CopyBytes.
        /// </summary>
        public static void CopyFromSegment(ref BufferCursor2 src, ref UIntPointer dst, int len)
        {
            dst.Storage.CopyBytes(dst.Offset, src.Source, src.Offset, len);
        }

        /// <summary>
        /// length counts bytes, not words, so filling one word takes a length of 4.
        /// </summary>
        public static void Fill(UIntPointer ptr, byte ch, int length)
        {
            int num = 0;
            while (num < length)
            {
                ptr.Storage.SetByte(ptr.Offset+num, ch);
                int num1 = (num);
                num = num1 + 1;
            }
        }

        public static BufferPointer ToBufferPointer(ref UIntPointer intPtr)
        {
            BufferPointer pointer = new BufferPointer(intPtr.Storage, intPtr.Offset);
            BufferPointer result = pointer;
            return result;
        }

        public static BytePointer ToBytePointer(ref UIntPointer intPtr)
        {
            BytePointer pointer = new BytePointer((ByteSource)intPtr.Storage, intPtr.Offset);
            BytePointer result = pointer;
            return result;
        }

        /// <summary>
        /// Accesses one word at the offset captured at creation. RecordHeader's word properties
        /// create a fresh reader on every access.
        /// </summary>
        public class UIntReader
        {
            MemoryStore storage;

            int offset;

            public UIntReader(MemoryStore ptr, int offset)
            {
                this.storage = ptr;
                this.offset = offset;
            }

            public uint ReadUInt()
            {
                uint num = this.storage.GetUInt32(this.offset);
                uint num1 = num;
                return num1;
            }

            public void WriteUInt(uint value)
            {
                this.storage.SetUInt32(this.offset, value);
            }
        }
    }
    /// <summary>
    /// A read-only sequence of HeaderRecord4 records starting at Source; the indexer steps by
    /// HeaderRecord4.RecordSize bytes.
    /// </summary>
    internal struct PointerRange
    {
        public HeaderRecord4 Source;
        /// <summary>
        /// The byte pointer is converted with 'as', so a store that is not a MemoryStore gives a
        /// record with null storage.
        /// </summary>
        public PointerRange(BytePointer ptr)
        {
            BufferPointer pointer = BufferPointer.FromBytePointer(ref ptr);
            this.Source = new HeaderRecord4(pointer);
        }

        public PointerRange(BufferPointer ptr)
        {
            this.Source = new HeaderRecord4(ptr);
        }

        public PointerRange(HeaderRecord4 ptr)
        {
            this.Source = ptr;
        }

        public static PointerRange FromPointerArray(PointerArray v1)
        {
            PointerRange range = new PointerRange(v1.ToCell());
            PointerRange result = range;
            return result;
        }

        public static PointerRange FromCell(HeaderRecord4 v1)
        {
            PointerRange range = new PointerRange(v1);
            PointerRange result = range;
            return result;
        }

        public static PointerRange FromBytePointer(BytePointer v1)
        {
            BufferPointer pointer = BufferPointer.FromBytePointer(ref v1);
            PointerRange range = new PointerRange(pointer);
            PointerRange result = range;
            return result;
        }

        /// <summary>
        /// Detours through PointerArray and its ToCell, ending with a record built over v1 exactly
        /// as the BufferPointer constructor builds it.
        /// </summary>
        public static PointerRange FromBufferPointer(BufferPointer v1)
        {
            PointerArray array = new PointerArray(v1);
            PointerRange range = FromPointerArray(array);
            PointerRange result = range;
            return result;
        }

        /// <summary>
        /// Takes the record's slice and views it as a BytePointer over the same store and offset.
        /// </summary>
        public static BytePointer ToBytePointer(PointerRange v1)
        {
            BufferPointer data = HeaderRecord4.ToSlice(v1.Source);
            BytePointer pointer = BufferPointer.ToBytePointer(ref data);
            return pointer;
        }

        public HeaderRecord4 GetCell()
        {
            HeaderRecord4 cell = this.Source;
            return cell;
        }

        /// <summary>
        /// Equal when both records' slices share the same storage and offset; the record contents
        /// are never compared.
        /// </summary>
        public static bool AreEqual(PointerRange v1, PointerRange v2)
        {
            BufferPointer right = HeaderRecord4.ToSlice(v2.Source);
            BufferPointer left = HeaderRecord4.ToSlice(v1.Source);
            bool flag = BufferPointer.AreEqual(ref left, ref right);
            bool flag1 = flag;
            return flag1;
        }

        public static bool AreNotEqual(PointerRange v1, PointerRange v2)
        {
            bool flag = ((! PointerRange.AreEqual(v1, v2)) ? true : false);
            bool flag1 = flag;
            return flag1;
        }

        public static HeaderRecord4 ToCell(PointerRange v1)
        {
            HeaderRecord4 cell = v1.Source;
            return cell;
        }

        /// <summary>
        /// Builds a new record at Source.Buffer plus index * RecordSize bytes, so index 2 starts 2
        /// * RecordSize bytes past Source. The record views the shared store in place rather than
        /// copying it.
        /// </summary>
        public HeaderRecord4 this[int index]
        {
            get
            {
                HeaderRecord4 cell = new HeaderRecord4(BufferPointer.Add(ref this.Source.Buffer, (int)HeaderRecord4.RecordSize()*index));
                HeaderRecord4 cell1 = (HeaderRecord4)ByteSearch.PassThrough(cell);
                return cell1;
            }
        }
    }
    /// <summary>
    /// A writable array of HeaderRecord4 records starting at head. The getter returns a view of a
    /// slot, and the setter copies a record's bytes into a slot.
    /// </summary>
    internal struct PointerArray
    {
        HeaderRecord4 head;

        public PointerArray(BufferPointer ptr)
        {
            this.head = new HeaderRecord4(ptr);
        }

        public PointerArray(HeaderRecord4 ptr)
        {
            this.head = ptr;
        }

        public static PointerArray FromCell(HeaderRecord4 v1)
        {
            PointerArray array = new PointerArray(v1);
            PointerArray result = array;
            return result;
        }

        public static PointerArray FromBufferPointer(BufferPointer v1)
        {
            PointerArray array = new PointerArray(v1);
            PointerArray result = array;
            return result;
        }

        public static BufferPointer ToBufferPointer(PointerArray v1)
        {
            BufferPointer pointer = HeaderRecord4.ToSlice(v1.head);
            return pointer;
        }

        public HeaderRecord4 GetCell()
        {
            HeaderRecord4 cell = this.head;
            return cell;
        }

        public HeaderRecord4 ToCell()
        {
            HeaderRecord4 cell = this.head;
            return cell;
        }

        /// <summary>
        /// A null head stands for a pointer with null Storage and offset 0. Two null heads are
        /// equal, and a null head equals a non-null one only when that record's slice has null
        /// Storage and Offset 0. Otherwise the two slices must share storage and offset.
        /// </summary>
        public static bool AreEqual(PointerArray v1, PointerArray v2)
        {
            bool flag;
            if (ReferenceEquals(v1.head, null) && ReferenceEquals(v2.head, null))
            {
                flag = true;
            }
            else
            {
                if (ReferenceEquals(v1.head, null))
                {
                    BufferPointer pointer = ToBufferPointer(v2);
                    BufferPointer pointer1 = BufferPointer.FromValue((ValueType)null);
                    flag = BufferPointer.AreEqual(ref pointer1, ref pointer);
                }
                else
                {
                    if (ReferenceEquals(v2.head, null))
                    {
                        BufferPointer pointer2 = BufferPointer.FromValue((ValueType)null);
                        BufferPointer pointer3 = ToBufferPointer(v1);
                        flag = BufferPointer.AreEqual(ref pointer3, ref pointer2);
                    }
                    else
                    {
                        BufferPointer pointer4 = ToBufferPointer(v2);
                        BufferPointer pointer5 = ToBufferPointer(v1);
                        flag = BufferPointer.AreEqual(ref pointer5, ref pointer4);
                    }
                }
            }
            return flag;
        }

        public static bool AreNotEqual(PointerArray v1, PointerArray v2)
        {
            bool flag = ((! PointerArray.AreEqual(v1, v2)) ? true : false);
            return flag;
        }

        public static HeaderRecord4 GetHead(PointerArray v1)
        {
            HeaderRecord4 cell = v1.head;
            return cell;
        }

        public HeaderRecord4 this[int index]
        {
            get
            {
                // Uses the same address rule as PointerRange and returns a record that views slot
                // index in place.
                HeaderRecord4 cell = new HeaderRecord4(BufferPointer.Add(ref this.head.Buffer, (int)HeaderRecord4.RecordSize()*index));
                HeaderRecord4 cell1 = (HeaderRecord4)ByteSearch.PassThrough(cell);
                return cell1;
            }
            // Copies RecordSize bytes from value's buffer into the slot, so the array keeps its
            // own bytes and later changes to value do not reach it.
            set
            {
                BufferPointer target = BufferPointer.Add(ref this.head.Buffer, (int)HeaderRecord4.RecordSize()*index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
                BufferPointer.CopyFromBytes(ref source, ref target, (int)HeaderRecord4.RecordSize());
            }
        }
    }
}
