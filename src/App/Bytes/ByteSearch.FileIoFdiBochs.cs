using System;
using System.IO;
using System.Windows.Forms;
using Buffers;

namespace App.Bytes
{
    internal partial class ByteSearch : Object
    {
        public static void CloseStream(FileStream p)
        {
            p.Close();
            IDisposable disposable = p;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Opens an existing file. A nonzero mode opens it read-only; 0 opens it for reading and
        /// writing. Returns 1 when opened, 0 otherwise.
        /// </summary>
        public static byte TryOpenFile(BytePointer path, byte mode, ref FileStream p)
        {
            try
            {
                string text = ToPathString(path);
                if (text == null)
                {
                    return 0;
                }

                FileAccess access = mode != 0 ? FileAccess.Read : FileAccess.ReadWrite;
                p = new FileStream(text, FileMode.Open, access, FileShare.ReadWrite);
                return 1;
            }
            catch
            {
            }

            return 0;
        }

        public static byte TryGetLength(FileStream p, ref long length)
        {
            try
            {
                length = p.Length;
                return 1;
            }
            catch
            {
            }

            return 0;
        }

        public static byte TryReadBlock(FileStream p, long position, uint count, BufferPointer dest)
        {
            byte num;
            try
            {
                p.Seek(position, SeekOrigin.Begin);
                bool flag = dest.ReadFrom(p, (int)count) != (int)count;
                num = (byte)(flag ? 0 : 1);
            }
            catch
            {
                num = 0;
            }

            return num;
        }

        public static byte TryWriteBlock(FileStream p, long position, uint count, BytePointer source)
        {
            byte result;
            try
            {
                p.Seek(position, SeekOrigin.Begin);
                source.WriteTo(p, (int)count);
                result = 1;
            }
            catch
            {
                result = 0;
            }

            return result;
        }

        public static byte TryWriteUInt32(FileStream p, long position, uint count, ref uint val)
        {
            if (count != 4)
            {
                throw new Exception();
            }

            byte b2;
            try
            {
                p.Seek(position, SeekOrigin.Begin);
                byte[] array = new byte[4];
                array[0] = GetUInt32Bits0To7(val);
                array[1] = GetUInt32Bits8To15(val);
                array[2] = GetUInt32Bits16To23(val);
                array[3] = GetUInt32Bits24To31(val);
                p.Write(array, 0, 4);
                b2 = 1;
            }
            catch
            {
                b2 = 0;
            }

            return b2;
        }

        public static BufferPointer CreateBuffer(uint bytes)
        {
            BufferPointer jVar = new BufferPointer(bytes);
            BufferPointer result = jVar;
            return result;
        }

        public static void ReleaseBuffer(BufferPointer p)
        {
        }

        public static void ReleaseObject(object p)
        {
        }

        /// <summary>
        /// The NUL-terminated path as a .NET string, or null for a null pointer or an empty path.
        /// </summary>
        public static string ToPathString(BytePointer path)
        {
            if (BytePointer.AreEqual(path, null))
            {
                return null;
            }

            NativeString pathName = default(NativeString);
            AssignBytes(ref pathName, path);
            string text = pathName.ToText();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return text;
        }

        public static byte PathExists(BytePointer path)
        {
            try
            {
                string text = ToPathString(path);
                if (text == null)
                {
                    return 0;
                }

                bool flag = File.Exists(text);
                byte result = (byte)(flag ? 1 : 0);
                return result;
            }
            catch
            {
            }

            return 0;
        }

        public static ushort SwapUInt16(ushort x)
        {
            ushort result = (ushort)(((uint)GetLowByte(x) << 8) + GetHighByte(x));
            return result;
        }

        public static ushort ReadUInt16BigEndian(ushort x)
        {
            ushort result = SwapUInt16(x);
            return result;
        }

        public static uint SwapUInt32(uint x)
        {
            uint result = ((uint)GetUInt32Bits0To7(x) << 24) + ((uint)GetUInt32Bits8To15(x) << 16) +
                          ((uint)GetUInt32Bits16To23(x) << 8) + GetUInt32Bits24To31(x);
            return result;
        }

        public static uint ReadUInt32BigEndian(uint x)
        {
            uint result = SwapUInt32(x);
            return result;
        }

        public static ulong SwapUInt64(ulong x)
        {
            ulong result = ((ulong)GetUInt64Bits0To7(x) << 56) + ((ulong)GetUInt64Bits8To15(x) << 48) +
                           ((ulong)GetUInt64Bits16To23(x) << 40) + ((ulong)GetUInt64Bits24To31(x) << 32)
                           + ((ulong)GetUInt64Bits32To39(x) << 24) + ((ulong)GetUInt64Bits40To47(x) << 16) +
                           ((ulong)GetUInt64Bits48To55(x) << 8) + GetUInt64Bits56To63(x);
            return result;
        }

        public static ulong ReadUInt64BigEndian(ulong x)
        {
            ulong result = SwapUInt64(x);
            return result;
        }

        public static ushort ReadUInt16LittleEndian(ushort x)
        {
            ushort result = x;
            return result;
        }

        public static ushort WriteUInt16LittleEndian(ushort x)
        {
            ushort result = x;
            return result;
        }

        public static uint ReadUInt32LittleEndian(uint x)
        {
            uint result = x;
            return result;
        }

        public static uint WriteUInt32LittleEndian(uint x)
        {
            uint result = x;
            return result;
        }

        public static ulong ReadUInt64LittleEndian(ulong x)
        {
            ulong result = x;
            return result;
        }

        public static ulong WriteUInt64LittleEndian(ulong x)
        {
            ulong result = x;
            return result;
        }

        public static byte TryGetImageSize(BytePointer path, ref long length)
        {
            try
            {
                NativeString pathName = default(NativeString);
                AssignBytes(ref pathName, path);
                FileInfo fileInfo = new FileInfo(pathName.ToText());
                length = fileInfo.Length;
                return 1;
            }
            catch
            {
            }

            return 0;
        }

        public static void PopulateTreeNodes(Node4 dos, ref NativeString baseName, TreeNodeCollection nodes)
        {
            uint num = 0;
            while (num < dos.Size)
            {
                NativeString fullName = dos.Secondary.Items[dos.Secondary.Index + (int)num];
                if (CompareBuffers(ref fullName, ref baseName, uint.MaxValue, 1, 2u) == 0)
                {
                    NativeString relativeName = dos.Primary.Items[dos.Primary.Index + (int)num];
                    TreeNode treeNode = new TreeNode();
                    treeNode.Text = relativeName.ToText(2u);
                    treeNode.Tag = relativeName;
                    nodes.Add(treeNode);
                    PopulateTreeNodes(dos, ref relativeName, treeNode.Nodes);
                }

                num += 1;
            }
        }

        public static FileHost CreateDiskState()
        {
            FileHost mVar = new FileHost();
            FileHost result = mVar;
            return result;
        }

        public static void CloseDiskState(FileHost sec)
        {
            ResetFlatImage(FileState.Identity(sec.State));
        }

        public static void ResetDiskState(FileHost sec)
        {
            FileStream fileStream = GetFlatStream(FileState.Identity(sec.State));
            if (fileStream != null)
            {
                CloseStream(fileStream);
            }

            CloseDiskState(sec);
        }

        public static int OpenDisk(FileHost sec, BytePointer path, byte openMode)
        {
            long length = 0L;
            FileStream fileStream = null;
            RecordHeader fixedHeader = new RecordHeader();
            DiskGeometry2 extendedHeader = default(DiskGeometry2);
            int result;
            if (TryOpenFile(path, openMode, ref fileStream) == 0)
            {
                result = -201;
            }
            else
            {
                BufferPointer jVar = RecordHeader.ToBufferPointer(RecordHeader.Identity(fixedHeader));
                if (TryReadBlock(fileStream, 0L, RecordHeader.RecordSize(), jVar) == 0)
                {
                    result = -202;
                }
                else if (fixedHeader.Payload[2] != 4096u)
                {
                    result = -206;
                }
                else if (TryGetLength(fileStream, ref length) == 0)
                {
                    result = -204;
                }
                else if ((long)(ulong)(fixedHeader.Payload[3] + 4096u) != length)
                {
                    result = -206;
                }
                else
                {
                    extendedHeader.TotalSectors = fixedHeader.Word20 * fixedHeader.Word24 * fixedHeader.Word28;
                    extendedHeader.Heads = fixedHeader.Word24;
                    extendedHeader.SectorsPerTrack = fixedHeader.Word20;
                    extendedHeader.SectorSize = fixedHeader.Word16;
                    if ((long)((ulong)extendedHeader.TotalSectors * (ulong)extendedHeader.SectorSize + 4096uL) != length)
                    {
                        result = -206;
                    }
                    else if ((long)((ulong)extendedHeader.TotalSectors * (ulong)extendedHeader.SectorSize) >= 4121440L)
                    {
                        result = -206;
                    }
                    else
                    {
                        AttachFlatStream(FileState.Identity(sec.State), fileStream, 4096u, ref extendedHeader);
                        return 0;
                    }
                }
            }

            if (fileStream != null)
            {
                CloseStream(fileStream);
                fileStream = null;
            }

            ResetDiskState(sec);
            return result;
        }

        public static void GetDiskGeometry(FileHost sec, ref DiskGeometry2 hdr)
        {
            GetFlatGeometry(FileState.Identity(sec.State), ref hdr);
        }

        public static int ReadDiskBlock(FileHost sec, long offset, uint count, BufferPointer data)
        {
            int result = ReadFlatBlock(FileState.Identity(sec.State), offset, count, data);
            return result;
        }

        public static FileState CreateFlatImage()
        {
            FileState state = new FileState();
            FileState result = state;
            return result;
        }

        public static void ResetFlatImage(FileState sec)
        {
            sec.Stream = null;
            sec.Position = 0u;
            sec.Owner.TotalSectors = 0u;
            sec.Owner.Heads = 0u;
            sec.Owner.SectorsPerTrack = 0u;
            sec.Owner.SectorSize = 0u;
        }

        public static void CloseFlatImage(FileState sec)
        {
            if (sec.Stream != null)
            {
                CloseStream(sec.Stream);
            }

            ResetFlatImage(sec);
        }

        public static int OpenFlatImage(FileState sec, BytePointer path, byte openMode, uint extOffset, ref DiskGeometry2 header)
        {
            long length = 0L;
            int result;
            if (TryOpenFile(path, openMode, ref sec.Stream) == 0)
            {
                result = -201;
            }
            else if (header.TotalSectors == 0u || header.Heads == 0u || header.SectorsPerTrack == 0u || header.SectorSize == 0u)
            {
                result = -207;
            }
            else
            {
                long num = (long)header.TotalSectors * (long)header.SectorSize;
                if (TryGetLength(sec.Stream, ref length) == 0)
                {
                    result = -204;
                }
                else if (num + (long)extOffset > length)
                {
                    result = -206;
                }
                else
                {
                    sec.Position = extOffset;
                    sec.Owner = header;
                    return 0;
                }
            }

            CloseFlatImage(sec);
            return result;
        }

        /// <summary>
        /// Opens a raw image whose geometry is taken from its size (FindGeometry); a size that no
        /// known geometry fits is a format error.
        /// </summary>
        public static int OpenFlatImagePlain(FileState sec, BytePointer path, byte openMode)
        {
            long length = 0L;
            DiskGeometry2 header = default(DiskGeometry2);
            if (PathExists(path) == 0)
            {
                return -201;
            }

            if (TryGetImageSize(path, ref length) == 0)
            {
                return -204;
            }

            if (FindGeometry(length, ref header) == 0)
            {
                return -206;
            }

            int result = OpenFlatImage(sec, path, openMode, 0u, ref header);
            return result;
        }

        public static void GetFlatGeometry(FileState sec, ref DiskGeometry2 hdr)
        {
            hdr = sec.Owner;
        }

        public static int ReadFlatBlock(FileState sec, long offset, uint count, BufferPointer data)
        {
            int result;
            if (offset + (long)count > (long)((ulong)sec.Owner.TotalSectors * (ulong)sec.Owner.SectorSize))
            {
                result = -207;
            }
            else if (TryReadBlock(sec.Stream, offset + sec.Position, count, data) == 0)
            {
                result = -202;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public static void AttachFlatStream(FileState sec, FileStream p, uint extOffset, ref DiskGeometry2 header)
        {
            sec.Stream = p;
            sec.Position = extOffset;
            sec.Owner = header;
        }

        public static FileStream GetFlatStream(FileState sec)
        {
            FileStream stream = sec.Stream;
            FileStream result = stream;
            return result;
        }

        public static void CopyHeaderFields(PointerRange src, PointerArray dst)
        {
            PointerRange srcDefaults = PointerRange.FromPointerArray(dst);
            if (PointerRange.AreNotEqual(src, srcDefaults))
            {
                PointerArray.GetHead(dst).Assign(PointerRange.ToCell(src));
            }

            dst.GetCell().Flags = ReadUInt32LittleEndian(src.GetCell().Flags);
            dst.GetCell().Version = ReadUInt32LittleEndian(src.GetCell().Version);
        }

        public static void CopyTableFields(SegmentList3 src, SegmentArray2 dst)
        {
            SegmentList3 srcDefaults = SegmentList3.FromSegment(dst);
            if (SegmentList3.NotEquals(src, srcDefaults))
            {
                SegmentArray2.ToEntry(dst).Assign(SegmentList3.ToEntry(src));
            }

            dst.GetEntries().Id = ReadUInt32LittleEndian(src.GetEntry().Id);
            dst.GetEntries().Kind = ReadUInt32LittleEndian(src.GetEntry().Kind);
            dst.GetEntries().Count = ReadUInt32LittleEndian(src.GetEntry().Count);
            dst.GetEntries().Size = ReadUInt32LittleEndian(src.GetEntry().Size);
            dst.GetEntries().Timestamp = ReadUInt64LittleEndian(src.GetEntry().Timestamp);
        }

        public static void CopyDescriptorFields(BlockList3 src, BlockArray2 dst)
        {
            BlockList3 srcDefaults = BlockList3.FromBlockArray(dst);
            if (BlockList3.NotEquals(src, srcDefaults))
            {
                BlockArray2.ToBlock(dst).Assign(BlockList3.ToBlock(src));
            }

            HeaderRecord4 _ = default(HeaderRecord4);
            dst.GetBlocks().ReadHeader(ref _);
            PointerArray dst2 = PointerArray.FromCell(HeaderRecord4.Copy(_));
            HeaderRecord4 _2 = default(HeaderRecord4);
            src.GetBlock().ReadHeader(ref _2);
            CopyHeaderFields(PointerRange.FromCell(HeaderRecord4.Copy(_2)), dst2);
            EntryRecord4 _3 = default(EntryRecord4);
            dst.GetBlocks().ReadEntry(ref _3);
            SegmentArray2 dst3 = SegmentArray2.FromEntry(EntryRecord4.Copy(_3));
            EntryRecord4 _4 = default(EntryRecord4);
            src.GetBlock().ReadEntry(ref _4);
            CopyTableFields(SegmentList3.FromEntry(EntryRecord4.Copy(_4)), dst3);
        }

        public static PageWriter CreateRedoImage()
        {
            PageWriter z = new PageWriter();
            PageWriter result = z;
            return result;
        }

        public static void ResetRedoImage(PageWriter sec)
        {
            sec.Header.TotalSectors = 0u;
            sec.Header.Heads = 0u;
            sec.Header.SectorsPerTrack = 0u;
            sec.Header.SectorSize = 0u;
            sec.Stream = null;
            UIntPointer p = UIntPointer.FromValue(null);
            sec.Reader = p;
            BufferPointer j = BufferPointer.FromValue(null);
            sec.Buffer = j;
            sec.Reserved = 0u;
            sec.Offset = 0u;
            sec.Length = 0u;
            sec.Capacity = 0u;
            sec.Checksum = 0u;
            sec.Tag = null;
        }

        public static void CloseRedoImage(PageWriter sec)
        {
            if (sec.Stream != null)
            {
                CloseStream(sec.Stream);
            }

            if (UIntPointer.AreNotEqual(sec.Reader, null))
            {
                ReleaseObject(sec.Reader);
            }

            if (BufferPointer.AreNotEqual(sec.Buffer, null))
            {
                ReleaseBuffer(sec.Buffer);
            }

            if (sec.Tag != null)
            {
                CloseDriver(sec.Tag);
                ReleaseObject(sec.Tag);
            }

            ResetRedoImage(sec);
        }

        public static int OpenRedoImage(PageWriter sec, BytePointer path, byte openMode)
        {
            HeaderRecord4 header = default(HeaderRecord4);
            EntryRecord4 entry = default(EntryRecord4);
            if (TryOpenFile(path, openMode, ref sec.Stream) == 0)
            {
                CloseRedoImage(sec);
                return -201;
            }

            BufferPointer jVar = BlockRecord2.ToSlice(BlockRecord2.Copy(sec.Entries));
            if (TryReadBlock(sec.Stream, 0L, BlockRecord2.BlockSize(), jVar) == 0)
            {
                CloseRedoImage(sec);
                return -202;
            }

            BlockArray2 x = BlockArray2.FromBlock(BlockRecord2.Copy(sec.Entries));
            CopyDescriptorFields(BlockList3.FromBlock(BlockRecord2.Copy(sec.Entries)), x);
            BytePointer key = BytePointer.FromString("Bochs Virtual HD Image");
            sec.Entries.ReadHeader(ref header);
            BufferPointer value = header.Prefix;
            BytePointer @string = BufferPointer.ToBytePointer(ref value);
            if (BytePointer.Compare(ref @string, ref key, 23) != 0)
            {
                CloseRedoImage(sec);
                return -206;
            }

            BytePointer key2 = BytePointer.FromString("Redolog");
            sec.Entries.ReadHeader(ref header);
            BufferPointer value2 = header.Body;
            BytePointer string2 = BufferPointer.ToBytePointer(ref value2);
            if (BytePointer.Compare(ref string2, ref key2, 8) != 0)
            {
                CloseRedoImage(sec);
                return -206;
            }

            BytePointer key3 = BytePointer.FromString("Growing");
            sec.Entries.ReadHeader(ref header);
            BufferPointer value3 = header.Suffix;
            BytePointer string3 = BufferPointer.ToBytePointer(ref value3);
            if (BytePointer.Compare(ref string3, ref key3, 8) == 0)
            {
                sec.Checksum = 0u;
            }
            else
            {
                BytePointer key4 = BytePointer.FromString("Undoable");
                sec.Entries.ReadHeader(ref header);
                BufferPointer value4 = header.Suffix;
                BytePointer string4 = BufferPointer.ToBytePointer(ref value4);
                if (BytePointer.Compare(ref string4, ref key4, 9) != 0)
                {
                    CloseRedoImage(sec);
                    return -206;
                }

                sec.Checksum = 1u;
            }

            sec.Entries.ReadHeader(ref header);
            if (header.Flags != 0x00020000u && header.Flags != 0x00010000u)
            {
                CloseRedoImage(sec);
                return -206;
            }

            sec.Entries.ReadEntry(ref entry);
            sec.Capacity = DivideRoundUpUInt32(entry.Count, 512u);
            sec.Entries.ReadEntry(ref entry);
            sec.Length = DivideRoundUpUInt32(entry.Kind, 512u);
            sec.Entries.ReadEntry(ref entry);
            ulong num = (ulong)sec.Capacity * (ulong)entry.Id * 512uL;
            ulong diskSize = GetRedoDiskSize(sec);
            if (diskSize > num || num / 2uL >= diskSize)
            {
                CloseRedoImage(sec);
                return -206;
            }

            sec.Entries.ReadEntry(ref entry);
            if (entry.Id > uint.MaxValue / 4u || sec.Length > uint.MaxValue / 512u ||
                (ulong)sec.Length * 4096uL < (ulong)sec.Capacity)
            {
                CloseRedoImage(sec);
                return -206;
            }

            BufferPointer pM = CreateBuffer(entry.Id * 4u);
            UIntPointer p = UIntPointer.FromBufferPointer(ref pM);
            sec.Reader = p;
            if (UIntPointer.AreEqual(sec.Reader, null))
            {
                CloseRedoImage(sec);
                return -205;
            }

            BufferPointer jVar2 = UIntPointer.ToBufferPointer(ref sec.Reader);
            sec.Entries.ReadEntry(ref entry);
            sec.Entries.ReadHeader(ref header);
            if (TryReadBlock(sec.Stream, header.Version, entry.Id * 4u, jVar2) == 0)
            {
                CloseRedoImage(sec);
                return -202;
            }

            sec.Offset = 0u;
            for (uint num2 = 0u; ; num2++)
            {
                sec.Entries.ReadEntry(ref entry);
                if (num2 >= entry.Id)
                {
                    break;
                }

                sec.Reader[(int)num2] = ReadUInt32LittleEndian(sec.Reader[(int)num2]);
                if (sec.Reader[(int)num2] != uint.MaxValue && sec.Reader[(int)num2] >= sec.Offset)
                {
                    sec.Offset = sec.Reader[(int)num2] + 1u;
                }
            }

            BufferPointer dest = CreateBuffer(sec.Length * 512u);
            sec.Buffer = dest;
            if (BufferPointer.AreEqual(sec.Buffer, null))
            {
                CloseRedoImage(sec);
                return -205;
            }

            sec.Reserved = uint.MaxValue;
            sec.Header.SectorSize = 512u;
            sec.Header.TotalSectors = (uint)(diskSize / 512uL);
            sec.Header.Heads = 16u;
            sec.Header.SectorsPerTrack = 63u;
            if (IsRedoUndoable(sec) != 0)
            {
                // An undoable redolog holds only the changed sectors. The others come from the
                // base image, whose name is the redolog's without ".redolog".
                string text = ToPathString(path);
                if (text != null && text.EndsWith(".redolog", StringComparison.OrdinalIgnoreCase))
                {
                    NativeString basePath = new NativeString(text.Substring(0, text.Length - 8), NativeString.EncodingKind);
                    if (PathExists(basePath.Bytes) != 0)
                    {
                        int status = AttachRedoCatalog(sec, basePath.Bytes);
                        if (status != 0)
                        {
                            CloseRedoImage(sec);
                            return status;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Disk size in bytes. Header version 2 has a 32-bit timestamp before the 64-bit size
        /// (at 0x58); version 1 has the size right after the extent size (at 0x54).
        /// </summary>
        public static ulong GetRedoDiskSize(PageWriter sec)
        {
            HeaderRecord4 header = default(HeaderRecord4);
            EntryRecord4 entry = default(EntryRecord4);
            sec.Entries.ReadHeader(ref header);
            sec.Entries.ReadEntry(ref entry);
            if (header.Flags == 0x00010000u)
            {
                return (ulong)entry.Size | ((ulong)(uint)entry.Timestamp << 32);
            }

            return entry.Timestamp;
        }

        public static void GetRedoGeometry(PageWriter sec, ref DiskGeometry2 hdr)
        {
            hdr = sec.Header;
        }

        public static int ReadRedoData(PageWriter sec, long offset, uint count, BufferPointer data)
        {
            HeaderRecord4 header = default(HeaderRecord4);
            EntryRecord4 entry = default(EntryRecord4);
            ClusterRange ab = default(ClusterRange);
            if (offset + (long)count > (long)((ulong)sec.Header.TotalSectors * (ulong)sec.Header.SectorSize))
            {
                return -207;
            }

            sec.Entries.ReadHeader(ref header);
            sec.Entries.ReadEntry(ref entry);
            long num = header.Version + entry.Id * 4u;
            sec.Entries.ReadEntry(ref entry);
            InitChunkCursor(ref ab, entry.Count, (ulong)offset, count);
            while (HasChunkRemaining(ref ab) != 0)
            {
                int num2 = ReadRedoBlock(sec, num, ab.ChunkIndex, ab.ChunkOffset, ab.ChunkLength, data);
                if (num2 != 0)
                {
                    return num2;
                }

                data = BufferPointer.Add(ref data, (int)ab.ChunkLength);
                AdvanceChunkCursor(ref ab);
            }

            return 0;
        }

        public static int ReadRedoBlock(PageWriter sec, long pos, uint index, uint blkOffset, uint length, BufferPointer data)
        {
            int result;
            if (sec.Reader[(int)index] == uint.MaxValue)
            {
                if (sec.Tag == null)
                {
                    BufferPointer.Fill(data, 0, (int)length);
                    result = 0;
                }
                else
                {
                    EntryRecord4 entry = default(EntryRecord4);
                    sec.Entries.ReadEntry(ref entry);
                    long position = (long)index * (long)entry.Count + blkOffset;
                    result = ReadFromDriver(sec.Tag, position, length, data);
                }
            }
            else
            {
                long position2 = pos + (long)sec.Reader[(int)index] * (long)(sec.Length + sec.Capacity) * 512L;
                BitCursor cursor = default(BitCursor);
                InitBitCursor(ref cursor, 512u, blkOffset, length);
                while (HasBitsRemaining(ref cursor) != 0)
                {
                    int num = ReadRedoSector(sec, position2, index, cursor.SectorIndex, cursor.SectorOffset, cursor.SectorLength, data);
                    if (num != 0)
                    {
                        return num;
                    }

                    data = BufferPointer.Add(ref data, (int)cursor.SectorLength);
                    AdvanceBitCursor(ref cursor);
                }

                result = 0;
            }

            return result;
        }

        public static int ReadRedoSector(PageWriter sec, long pos, uint index, uint mtOffset, uint blkOffset, uint length, BufferPointer data)
        {
            if (index != sec.Reserved)
            {
                if (TryReadBlock(sec.Stream, pos, sec.Length * 512u, sec.Buffer) == 0)
                {
                    return -202;
                }

                sec.Reserved = index;
            }

            BytePointer key = BufferPointer.ToBytePointer(ref sec.Buffer);
            if (TestBit(mtOffset, key) == 0)
            {
                if (sec.Tag == null)
                {
                    BufferPointer.Fill(data, 0, (int)length);
                    return 0;
                }

                EntryRecord4 entry = default(EntryRecord4);
                sec.Entries.ReadEntry(ref entry);
                long position = (long)index * (long)entry.Count + mtOffset * 512L + blkOffset;
                return ReadFromDriver(sec.Tag, position, length, data);
            }
            else
            {
                long position = pos + sec.Length * 512u + mtOffset * 512u;
                if (TryReadBlock(sec.Stream, position + blkOffset, length, data) == 0)
                {
                    return -202;
                }

                return 0;
            }
        }

        public static void SetRedoHeadsSectors(PageWriter sec, uint heads, uint sectors)
        {
            sec.Header.Heads = heads;
            sec.Header.SectorsPerTrack = sectors;
        }

        public static byte IsRedoUndoable(PageWriter sec)
        {
            byte b;
            if (sec.Checksum == 1u)
            {
                b = 1;
            }
            else
            {
                b = 0;
            }

            byte result = b;
            return result;
        }

        public static int AttachRedoCatalog(PageWriter sec, BytePointer path)
        {
            Tag aa = CreateDriver();
            int result;
            if (aa == null)
            {
                result = -205;
            }
            else
            {
                ResetDriver(aa);
                int num = InvokeWithRef(aa, path, 1, 0u, ref sec.Header);
                if (num != 0)
                {
                    ReleaseObject(aa);
                    result = num;
                }
                else
                {
                    sec.Tag = aa;
                    result = 0;
                }
            }

            return result;
        }

        public static void CopyExtentFields(TableList src, TableArray dst)
        {
            TableList srcDefaults = TableList.FromTableArray(dst);
            if (TableList.NotEquals(src, srcDefaults))
            {
                TableArray.ToTableRecord(dst).Assign(TableList.ToTableRecord(src));
            }

            dst.GetTables().Id = ReadUInt32LittleEndian(src.GetTableRecord().Id);
            dst.GetTables().Kind = ReadUInt32LittleEndian(src.GetTableRecord().Kind);
            dst.GetTables().Count = ReadUInt32LittleEndian(src.GetTableRecord().Count);
            dst.GetTables().Size = ReadUInt32LittleEndian(src.GetTableRecord().Size);
        }

        public static TableWriter CreateGrowingImage()
        {
            TableWriter ag = new TableWriter();
            TableWriter result = ag;
            return result;
        }

        public static void ResetGrowingImage(TableWriter sec)
        {
            sec.Header.TotalSectors = 0u;
            sec.Header.Heads = 0u;
            sec.Header.SectorsPerTrack = 0u;
            sec.Header.SectorSize = 0u;
            sec.Stream = null;
            UIntPointer p = UIntPointer.FromValue(null);
            sec.Reader = p;
            sec.Offset = 0u;
            sec.Length = 0L;
            sec.Tag = null;
        }

        public static void CloseGrowingImage(TableWriter sec)
        {
            if (sec.Stream != null)
            {
                CloseStream(sec.Stream);
            }

            if (UIntPointer.AreNotEqual(sec.Reader, null))
            {
                ReleaseObject(sec.Reader);
            }

            if (sec.Tag != null)
            {
                CloseDriver(sec.Tag);
                ReleaseObject(sec.Tag);
            }

            ResetGrowingImage(sec);
        }

        public static int OpenGrowingImage(TableWriter sec, BytePointer path, byte openMode)
        {
            uint num2 = 0u;
            BufferPointer zero = new BufferPointer(260u);
            NativeString fullImageName = default(NativeString);
            NativeString fullSnapshotName = default(NativeString);
            NativeString value = default(NativeString);
            if (TryOpenFile(path, openMode, ref sec.Stream) == 0)
            {
                CloseGrowingImage(sec);
                return -201;
            }

            BufferPointer jVar = TableRecord.ToSlice(TableRecord.Copy(sec.Entries));
            if (TryReadBlock(sec.Stream, 0L, TableRecord.RecordSize(), jVar) == 0)
            {
                CloseGrowingImage(sec);
                return -202;
            }

            TableArray dst = TableArray.FromTableRecord(TableRecord.Copy(sec.Entries));
            CopyExtentFields(TableList.FromTableRecord(TableRecord.Copy(sec.Entries)), dst);
            if (sec.Entries.Id != 38177486u)
            {
                CloseGrowingImage(sec);
                return -206;
            }

            // Version 1 headers give the size as pages; version 2 adds the disk size at byte 16.
            if (sec.Entries.Kind != 1u && sec.Entries.Kind != 2u)
            {
                CloseGrowingImage(sec);
                return -206;
            }

            uint num = 0u;
            while ((sec.Entries.Count >> (int)num) > 1u)
            {
                num += 1u;
            }

            if ((1 << (int)num) != (int)sec.Entries.Count)
            {
                CloseGrowingImage(sec);
                return -206;
            }

            if (sec.Entries.Size > (uint.MaxValue - TableRecord.RecordSize()) / 4u)
            {
                CloseGrowingImage(sec);
                return -206;
            }

            uint num3 = TableRecord.RecordSize() + sec.Entries.Size * 4u;
            sec.Length = 0L;
            while (sec.Length < (long)num3)
            {
                sec.Length += sec.Entries.Count;
            }

            BufferPointer dest = CreateBuffer(sec.Entries.Size * 4u);
            UIntPointer p = UIntPointer.FromBufferPointer(ref dest);
            sec.Reader = p;
            if (UIntPointer.AreEqual(sec.Reader, null))
            {
                CloseGrowingImage(sec);
                return -205;
            }

            BufferPointer jVar2 = UIntPointer.ToBufferPointer(ref sec.Reader);
            if (TryReadBlock(sec.Stream, TableRecord.RecordSize(), sec.Entries.Size * 4u, jVar2) == 0)
            {
                CloseGrowingImage(sec);
                return -202;
            }

            sec.Offset = 0u;
            for (num = 0u; num < sec.Entries.Size; num++)
            {
                sec.Reader[(int)num] = ReadUInt32LittleEndian(sec.Reader[(int)num]);
                if (sec.Reader[(int)num] != uint.MaxValue && sec.Reader[(int)num] >= sec.Offset)
                {
                    sec.Offset = sec.Reader[(int)num] + 1u;
                }
            }

            sec.Header.TotalSectors = sec.Entries.Count / 512u * sec.Entries.Size;
            if (sec.Entries.Kind == 2u)
            {
                UIntPointer disk = sec.Entries.Payload;
                ulong diskSize = (ulong)disk[0] | ((ulong)disk[1] << 32);
                if (diskSize / 512uL > sec.Header.TotalSectors)
                {
                    CloseGrowingImage(sec);
                    return -206;
                }

                sec.Header.TotalSectors = (uint)(diskSize / 512uL);
            }

            sec.Header.Heads = 16u;
            sec.Header.SectorsPerTrack = 63u;
            sec.Header.SectorSize = 512u;
            AssignBytes(ref fullImageName, path);
            SplitFileName(ref fullImageName, ref fullSnapshotName, ref value, NativeString.EncodingKind);
            if (TryReadUInt(ref value, ref num2) != 0 && 1u <= num2 && num2 <= 9u)
            {
                BufferPointer pv = new BufferPointer(4u);
                StringBuffer value2 = default(StringBuffer);
                StringBuffer value3 = default(StringBuffer);
                num2 -= 1u;
                InitBuffer(ref value2, pv, 0u, 4u);
                ResolveEntryOffset(num2, ref value2, NativeString.EncodingKind);
                InitBuffer(ref value3, zero, 0u, 260u);
                if (TryAppendSlice(ref value3, ref fullSnapshotName) == 0 ||
                    TryAppendBuffer(ref value3, ref value2) == 0 || TryAppendNul(ref value3) == 0)
                {
                    CloseGrowingImage(sec);
                    return -206;
                }

                BytePointer path2 = BufferPointer.ToBytePointer(ref zero);
                int num5 = AttachGrowingCatalog(sec, path2);
                if (num5 != 0)
                {
                    CloseGrowingImage(sec);
                    return num5;
                }
            }

            return 0;
        }

        /// <summary>
        /// Splits name into the part before its trailing decimal digits (stem) and those digits
        /// (suffix). Both are slices of name; suffix is empty when name does not end in a digit.
        /// </summary>
        public static void SplitFileName(ref NativeString name, ref NativeString stem, ref NativeString suffix, uint encoding)
        {
            string text = name.ToText(encoding);
            int digits = text.Length;
            while (digits > 0 && text[digits - 1] >= '0' && text[digits - 1] <= '9')
            {
                digits -= 1;
            }

            uint stemLength = (uint)NativeString.GetEncoding(encoding).GetByteCount(text.Substring(0, digits));
            if (stemLength > name.ByteLength)
            {
                stemLength = name.ByteLength;
            }

            stem.Bytes = name.Bytes;
            stem.ByteLength = stemLength;
            suffix.Bytes = BytePointer.Add(ref name.Bytes, (int)stemLength);
            suffix.ByteLength = name.ByteLength - stemLength;
        }

        public static int AttachGrowingCatalog(TableWriter sec, BytePointer path)
        {
            DiskGeometry2 o = default(DiskGeometry2);
            Tag aa = CreateDriver();
            int result;
            if (aa == null)
            {
                result = -205;
            }
            else
            {
                int num = Dispatch(aa, path, 1, 17u);
                if (num == -201)
                {
                    ReleaseObject(aa);
                    sec.Tag = null;
                    result = 0;
                }
                else if (num != 0)
                {
                    ReleaseObject(aa);
                    result = num;
                }
                else
                {
                    QueryGeometry(aa, ref o);
                    if (sec.Header.SectorSize != o.SectorSize || sec.Header.TotalSectors != o.TotalSectors)
                    {
                        CloseDriver(aa);
                        ReleaseObject(aa);
                        result = -206;
                    }
                    else
                    {
                        sec.Tag = aa;
                        result = 0;
                    }
                }
            }

            return result;
        }

        public static void GetGrowingGeometry(TableWriter sec, ref DiskGeometry2 hdr)
        {
            hdr = sec.Header;
        }

        public static int ReadGrowingData(TableWriter sec, long offset, uint count, BufferPointer data)
        {
            ClusterRange ab = default(ClusterRange);
            if (offset + (long)count > (long)((ulong)sec.Header.TotalSectors * (ulong)sec.Header.SectorSize))
            {
                return -207;
            }

            InitChunkCursor(ref ab, sec.Entries.Count, (ulong)offset, count);
            while (HasChunkRemaining(ref ab) != 0)
            {
                int num = ReadGrowingBlock(sec, sec.Length, ab.ChunkIndex, ab.ChunkOffset, ab.ChunkLength, data);
                if (num != 0)
                {
                    return num;
                }

                data = BufferPointer.Add(ref data, (int)ab.ChunkLength);
                AdvanceChunkCursor(ref ab);
            }

            return 0;
        }

        public static int ReadGrowingBlock(TableWriter sec, long offset, uint tableEntry, uint blkOffset, uint length, BufferPointer data)
        {
            int result;
            if (sec.Reader[(int)tableEntry] == uint.MaxValue)
            {
                if (sec.Tag == null)
                {
                    BufferPointer.Fill(data, 0, (int)length);
                    result = 0;
                }
                else
                {
                    long position = (long)tableEntry * (long)sec.Entries.Count + blkOffset;
                    result = ReadFromDriver(sec.Tag, position, length, data);
                }
            }
            else
            {
                long num = offset + (long)sec.Reader[(int)tableEntry] * (long)sec.Entries.Count + blkOffset;
                if (TryReadBlock(sec.Stream, num, length, data) == 0)
                {
                    result = -202;
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }

        public static void SetGrowingHeadsSectors(TableWriter sec, uint heads, uint sectors)
        {
            sec.Header.Heads = heads;
            sec.Header.SectorsPerTrack = sectors;
        }

        public static IndexWriter CreateSnapshotImage()
        {
            IndexWriter ah = new IndexWriter();
            IndexWriter result = ah;
            return result;
        }

        public static void ResetSnapshotImage(IndexWriter sec)
        {
            sec.Stream = null;
            sec.Header.TotalSectors = 0u;
            sec.Header.Heads = 0u;
            sec.Header.SectorsPerTrack = 0u;
            sec.Header.SectorSize = 0u;
            sec.Offset = uint.MaxValue;
            sec.Length = 0u;
        }

        public static int OpenSnapshotIndex(IndexWriter sec, BytePointer path, byte openMode)
        {
            long num = 0L;
            if (TryOpenFile(path, openMode, ref sec.Stream) == 0)
            {
                CloseSnapshotImage(sec);
                return -201;
            }

            if (TryGetLength(sec.Stream, ref num) == 0)
            {
                CloseSnapshotImage(sec);
                return -204;
            }

            uint num2 = 0u;
            long num3 = 0L;
            while (num2 < 32u && num3 < num)
            {
                IndexRecord ai = new IndexRecord();
                BufferPointer dest = IndexRecord.ToSlice(IndexRecord.Copy(ai));
                if (TryReadBlock(sec.Stream, num3, IndexRecord.RecordSize(), dest) == 0)
                {
                    CloseSnapshotImage(sec);
                    return -202;
                }

                BufferCursor offsets = sec.Buffer2;
                offsets[(int)num2] = (ulong)num3;
                num3 += ai.Checksum;
                num2 += 1u;
            }

            if (num3 != num)
            {
                CloseSnapshotImage(sec);
                return -206;
            }

            sec.Length = num2;
            int num4 = OpenGeometry(sec, 0u);
            if (num4 != 0)
            {
                CloseSnapshotImage(sec);
                return num4;
            }

            return 0;
        }

        public static void CloseSnapshotImage(IndexWriter sec)
        {
            if (sec.Stream != null)
            {
                CloseStream(sec.Stream);
            }

            ResetSnapshotImage(sec);
        }

        public static void GetSnapshotGeometry(IndexWriter sec, ref DiskGeometry2 hdr)
        {
            hdr = sec.Header;
        }
    }
}
