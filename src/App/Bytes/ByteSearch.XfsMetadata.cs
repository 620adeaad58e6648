/*
 * Reads XFS metadata from a device through ReadFromDriver, converting big-endian fields in place
 * as it goes, and returns 0 on success or else a ReadFromDriver error, -205 when a buffer can't be
 * created, or -212 when a signature or count doesn't check out. LoadChain builds a per-block
 * bitmap by walking every allocation group's tree through LoadBlockRun and WalkIndexTree, and
 * FillClusterMap later turns that bitmap into a per-sector map. OpenExtentList fills a BlockHeader
 * with the device and the geometry. ReadNodeData then reads an inode and, by its fork format,
 * lists its entries through ReadExtentList, ReadDirectExtents or ReadDoubleIndirect, with
 * SeekExtent loading each entry's own inode. Each loader frees the buffers it creates, except the
 * bitmap handed to SectorInfo, which ReleaseChainState frees.
 */
using System;
using Buffers;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        /// <summary>
        /// Leaves target holding source's two 16-bit fields, each passed through SwapUInt16. The
        /// whole pair is first copied across only when NotEquals reports that the two differ.
        /// ReadExtentEntries calls this on an unused directory entry before it reads the span
        /// length from Second.
        /// </summary>
        public static void CopyNodeAttributes(ShortPairArray source, ShortPairView2 target)
        {
            ShortPairArray current = ShortPairArray.FromView(target);
            if (ShortPairArray.NotEquals(source, current))
            {
                ShortPairView2.PairOf(target).CopyFrom(ShortPairArray.PairOf(source));
            }

            target.GetPair().First = SwapUInt16(source.GetPair().First);
            target.GetPair().Second = SwapUInt16(source.GetPair().Second);
        }

        /// <summary>
        /// Does the same conversion as CopyNodeAttributes for a WordPair view. ReadDoubleIndirect
        /// applies it to the root header at the start of an inode's data fork and then takes Second
        /// as the root's record count.
        /// </summary>
        public static void CopyLeafAttributes(WordPairArray source, WordPairView target)
        {
            WordPairArray current = WordPairArray.FromView(target);
            if (WordPairArray.ContentNotEquals(source, current))
            {
                WordPairView.PairOf(target).CopyFrom(WordPairArray.PairOf(source));
            }

            target.GetPair().First = SwapUInt16(source.GetPair().First);
            target.GetPair().Second = SwapUInt16(source.GetPair().Second);
        }

        /// <summary>
        /// Converts the five header fields with swaps of matching width (32, 16, 16, 64 and 64
        /// bits). ReadIndirectExtents then reads Version as the block signature, Kind as the tree
        /// level (0 for leaves) and Length as the record count.
        /// </summary>
        public static void CopyBlockAttributes(HeaderArray source, HeaderView target)
        {
            HeaderArray current = HeaderArray.FromView(target);
            if (HeaderArray.ContentNotEquals(source, current))
            {
                HeaderView.HeaderOf(target).CopyFrom(HeaderArray.HeaderOf(source));
            }

            target.GetHeader().Version = SwapUInt32(source.GetHeader().Version);
            target.GetHeader().Kind = SwapUInt16(source.GetHeader().Kind);
            target.GetHeader().Length = SwapUInt16(source.GetHeader().Length);
            target.GetHeader().Timestamp = SwapUInt64(source.GetHeader().Timestamp);
            target.GetHeader().Checksum = SwapUInt64(source.GetHeader().Checksum);
        }

        /// <summary>
        /// Returns a fresh SectorInfo for LoadChain to fill.
        /// </summary>
        public static SectorInfo CreateChainState2()
        {
            SectorInfo state = new SectorInfo();
            return state;
        }

        /// <summary>
        /// Empties a SectorInfo without freeing Payload. On a loaded state use ReleaseChainState
        /// instead, so the bitmap buffer is returned before its pointer is dropped.
        /// </summary>
        public static void ResetChainState(SectorInfo state)
        {
            state.Start = 0u;
            state.Length = 0u;
            state.Capacity = 0u;
            BufferPointer empty = BufferPointer.FromValue(null);
            state.Payload = empty;
        }

        /// <summary>
        /// Frees the bitmap held in Payload, if there is one, and then clears every field, so the
        /// same state can be loaded again by LoadChain.
        /// </summary>
        public static void ReleaseChainState(SectorInfo state)
        {
            if (BufferPointer.AreNotEqual(state.Payload, null))
            {
                ReleaseBuffer(state.Payload);
            }

            ResetChainState(state);
        }

        /// <summary>
        /// Builds a bitmap for the file system whose superblock sits at startSector, with one bit
        /// per block, rounded up to whole bytes. All bits start at 1, and each allocation group's
        /// tree walk clears the bits of the runs named by its leaf records. On success the geometry
        /// and the bitmap go into state, and state then owns the buffer. On any failure the buffer
        /// is freed here and state is not touched.
        /// </summary>
        public static int LoadChain(SectorInfo state, Tag device, uint startSector, uint reserved)
        {
            BootSector3 superBlock = new BootSector3();
            BufferPointer bitmap = BufferPointer.FromValue(null);
            // Sector numbers are in 512-byte units throughout. Multiplying by 512L widens
            // startSector to long, so large sector numbers don't overflow 32 bits.
            long offset = startSector * 512L;
            BufferPointer raw = BootSector3.ToBytes(BootSector3.Identity(superBlock));
            // The superblock is read straight into superBlock's bytes, and CopyStatus is applied
            // to that record before any field is compared.
            int result = ReadFromDriver(device, offset, BootSector3.GetRecordSize(), raw);

            if (result == 0)
            {
                RecordInfo info = RecordInfo.FromRecord(BootSector3.Identity(superBlock));
                CopyStatus(AttributeList.FromRecord(BootSector3.Identity(superBlock)), info);

                // A signature mismatch rejects the device with -212 before anything is allocated.
                if (superBlock.Magic != 1481003842u)
                {
                    result = -212;
                }
                else
                {
                    // Gives one bit per block, rounded up to whole bytes. For example, 1000001
                    // blocks need 125001 bytes.
                    uint bitmapSize = (uint) DivideRoundUpInt64((long) superBlock.TotalBlocks, 8);

                    bitmap = CreateBuffer(bitmapSize);
                    if (BufferPointer.AreEqual(bitmap, null))
                    {
                        result = -205;
                    }
                    else
                    {
                        // Starting from all ones marks every block as in use. Only blocks inside
                        // runs listed by the group trees get cleared, so a block that no leaf
                        // names stays marked.
                        BufferPointer.Fill(bitmap, 255, (int) bitmapSize);

                        uint group;
                        // Groups are visited in order, and the first failing group ends the loop
                        // with its code.
                        for (group = 0u; group < superBlock.GroupCount; group += 1u)
                        {
                            // groupSector is the group's first sector relative to startSector:
                            // GroupBlocks times sectors per block times group. For example, 65536
                            // blocks of 4096 bytes (8 sectors each) put group 2 at sector 1048576.
                            // firstBlock is the group's first bit in the bitmap's linear
                            // numbering, which is 131072 in that example.
                            result = LoadBlockRun(device, startSector, (ulong) superBlock.GroupBlocks*(superBlock.BlockSize/512u)*group, superBlock.GroupBlocks*group, superBlock.BlockSize, bitmap);
                            if (result != 0)
                            {
                                break;
                            }
                        }

                        if (result == 0)
                        {
                            // Length holds sectors per block (8 for 4096-byte blocks) and Capacity
                            // holds the block count. FillClusterMap needs both to map a sector to
                            // a bit.
                            state.Start = startSector;
                            state.Length = superBlock.BlockSize/512u;
                            state.Capacity = (uint) superBlock.TotalBlocks;
                            state.Payload = bitmap;
                            // Clearing the local after handing the buffer to state keeps the
                            // cleanup below from freeing the bitmap that state now owns.
                            bitmap = BufferPointer.FromValue(null);
                        }
                    }
                }
            }

            // Every path reaches this point. It frees the bitmap only when one was created but not
            // handed over.
            if (BufferPointer.AreNotEqual(bitmap, null))
            {
                ReleaseBuffer(bitmap);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Checks one allocation group and walks its tree. The group's superblock copy in its first
        /// sector must carry the same signature as the main superblock, and the header in the next
        /// sector must carry a second signature. The first root entry of that header names the tree
        /// block where WalkIndexTree starts. Returns 0 or the first error met.
        /// </summary>
        public static int LoadBlockRun(Tag device, uint baseSector, ulong groupSector, uint firstBlock, uint blockSize, BufferPointer bitmap)
        {
            BootSector3 superBlock = new BootSector3();
            Record64 groupHeader = new Record64();
            // Holds 128 32-bit words, which is exactly one 512-byte sector.
            UIntPointer sector = new UIntPointer(128u);
            long offset = (long) (baseSector + groupSector) * 512L;
            BufferPointer raw = BootSector3.ToBytes(BootSector3.Identity(superBlock));
            int result = ReadFromDriver(device, offset, BootSector3.GetRecordSize(), raw);
            if (result == 0)
            {
                RecordInfo info = RecordInfo.FromRecord(BootSector3.Identity(superBlock));
                CopyStatus(AttributeList.FromRecord(BootSector3.Identity(superBlock)), info);

                if (superBlock.Magic != 1481003842u)
                {
                    result = -212;
                }
                else
                {
                    // The group header is the sector right after the group's superblock copy.
                    offset = offset + 512L;
                    BufferPointer headerBytes = Record64.ToBytes(Record64.Identity(groupHeader));
                    result = ReadFromDriver(device, offset, Record64.GetRecordSize(), headerBytes);
                    if (result == 0)
                    {
                        Record64Span span = Record64Span.FromRecord(Record64.Identity(groupHeader));
                        CopyExtendedHeader(Record64Array.FromRecord(Record64.Identity(groupHeader)), span);

                        // The header's first word, compared after CopyExtendedHeader has run on
                        // the record, must match this group header signature, or the group is
                        // rejected with -212.
                        if (groupHeader.Word0 != 1480673094u)
                        {
                            result = -212;
                        }
                        else
                        {
                            // Moves to 1536 bytes past the group start, which is the group's
                            // fourth sector.
                            offset = offset + 1024L;

                            BufferPointer sectorBytes = UIntPointer.ToBufferPointer(ref sector);
                            result = ReadFromDriver(device, offset, 512u, sectorBytes);
                            if (result == 0)
                            {
                                uint index;
                                // Each of the 128 words is byte-swapped in place.
                                for (index = 0u; index < 128u; index += 1u)
                                {
                                    sector[(int) index] = SwapUInt32(sector[(int) index]);
                                }

                                // Segment16[0] of the converted group header is taken as the root
                                // block number, counted from the group's start.
                                UIntPointer roots = groupHeader.Segment16;
                                result = WalkIndexTree(device, baseSector, groupSector, firstBlock, blockSize, roots[0], bitmap);
                            }
                        }
                    }
                }
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Reads one tree block of blockSize bytes and handles it by level. A leaf (Half4 == 0)
        /// holds Half6 records of two 32-bit words, a start block and a length, and every block of
        /// each run has its bitmap bit cleared. An interior block holds Half6 keys followed by
        /// child pointers, and each child is walked recursively in order until the first error.
        /// Each call owns its block buffer and frees it on return, so a descent holds one buffer
        /// per tree level.
        /// </summary>
        public static int WalkIndexTree(Tag device, uint baseSector, ulong groupSector, uint firstBlock, uint blockSize, uint nodeBlock, BufferPointer bitmap)
        {
            BufferPointer block = BufferPointer.FromValue(null);
            Record16Span node = default(Record16Span);
            BufferCursor3 records = new BufferCursor3(2);
            UIntPointer children = default(UIntPointer);

            block = CreateBuffer(blockSize);
            int result;

            if (BufferPointer.AreEqual(block, null))
            {
                result = -205;
            }
            else
            {
                // Tree block numbers are relative to the group, so the offset is the group's start
                // plus nodeBlock whole blocks. For example, base 0, group sector 1048576 and block
                // 3 of 4096 bytes give 536870912 + 12288 = 536883200.
                long offset = (long) (baseSector + groupSector) * 512L + blockSize * (long) nodeBlock;
                result = ReadFromDriver(device, offset, blockSize, block);
                if (result == 0)
                {
                    node = Record16Span.FromBytes(block);
                    // Only the block header is converted here. The records are converted field by
                    // field below, once the level and the count are known.
                    CopyPartHeader(Record16Array.FromSpan(node), node);

                    // 'ABTB' (version 4) has a 16-byte block header, 'AB3B' (version 5, with CRCs)
                    // a 56-byte one; the first 16 bytes are the same.
                    uint headerSize = node.GetRecord().Word0 == 1094857538u ? 56u : Record16.GetRecordSize();
                    // Any other signature means the block is not a tree block of an accepted
                    // version.
                    if (node.GetRecord().Word0 != 1094865986u && node.GetRecord().Word0 != 1094857538u)
                    {
                        result = -212;
                    }
                    else if (blockSize < headerSize ||
                             node.GetRecord().Half6 > (blockSize - headerSize)/(node.GetRecord().Half4 == 0u ? 8u : 12u))
                    {
                        // Rejects a count larger than fits after the header. With 4096-byte blocks
                        // and the 56-byte header, a leaf holds at most 505 records of 8 bytes, and
                        // an interior block holds at most 336 entries of 12 bytes (an 8-byte key
                        // plus a 4-byte pointer). The blockSize test comes first so the unsigned
                        // subtraction can't wrap.
                        result = -212;
                    }
                    else
                    {
                        if (node.GetRecord().Half4 == 0u)
                        {
                            BufferPointer recordStart = BufferPointer.Add(ref block, (int) headerSize);

                            BufferCursor3 leafRecords = new BufferCursor3(ref recordStart, 2u);
                            records = leafRecords;

                            uint index;
                            // Converts the start and length of every record in place before the
                            // second loop reads them. records[index] addresses the index-th pair
                            // of 32-bit words after the header.
                            for (index = 0u; index < node.GetRecord().Half6; index += 1u)
                            {
                                UIntPointer sourceRecord = records[(int) index];
                                UIntPointer targetRecord = records[(int) index];
                                targetRecord[0] = SwapUInt32(sourceRecord[0]);
                                UIntPointer sourceCount = records[(int) index];
                                UIntPointer targetCount = records[(int) index];
                                targetCount[1] = SwapUInt32(sourceCount[1]);
                            }

                            // Clears one bit per block of each run. A run with start 10 and length
                            // 3, in a group whose firstBlock is 131072, clears bits 131082 to
                            // 131084.
                            for (index = 0u; index < node.GetRecord().Half6; index += 1u)
                            {
                                uint count;
                                for (count = 0u; count < records[(int) index][1]; count += 1u)
                                {
                                    SetBit(firstBlock + records[(int) index][0] + count, bitmap, 0);
                                }
                            }
                        }
                        else
                        {
                            BufferPointer keyStart = BufferPointer.Add(ref block, (int) headerSize);

                            BufferCursor3 nodeKeys = new BufferCursor3(ref keyStart, 2u);
                            records = nodeKeys;

                            uint index;
                            // Keys are converted in place the same way as leaf records, but only
                            // the child pointers below decide which blocks are walked.
                            for (index = 0u; index < node.GetRecord().Half6; index += 1u)
                            {
                                UIntPointer sourceKey = records[(int) index];
                                UIntPointer targetKey = records[(int) index];
                                targetKey[0] = SwapUInt32(sourceKey[0]);

                                UIntPointer sourceCount = records[(int) index];
                                UIntPointer targetCount = records[(int) index];
                                targetCount[1] = SwapUInt32(sourceCount[1]);
                            }

                            BufferPointer headerEnd = BufferPointer.Add(ref block, (int) headerSize);
                            // Child pointers start after room for the largest possible key count,
                            // not the actual count: (blockSize − header)/12 keys of 8 bytes each.
                            // With 4096-byte blocks and a 56-byte header that is 336 keys, so the
                            // pointers start at byte 56 + 2688 = 2744.
                            BufferPointer pointerStart = BufferPointer.Add(ref headerEnd, (int) ((blockSize - headerSize)/12u)*8);
                            children = UIntPointer.FromBufferPointer(ref pointerStart);

                            for (index = 0u; index < node.GetRecord().Half6; index += 1u)
                            {
                                children[(int) index] = SwapUInt32(children[(int) index]);
                            }

                            // Recursion depth equals the tree height. The first non-zero result
                            // ends the loop and is returned once this level's buffer has been
                            // freed.
                            for (index = 0u; index < node.GetRecord().Half6; index += 1u)
                            {
                                result = WalkIndexTree(device, baseSector, groupSector, firstBlock, blockSize, children[(int) index], bitmap);
                                if (result != 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (BufferPointer.AreNotEqual(block, null))
            {
                ReleaseBuffer(block);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Writes one bit per sector into map, starting at bit firstBit. Each sector copies the
        /// bitmap bit of the block that holds it, found by dividing the sector number by
        /// state.Length, and a sector past the last block gets 1. With 8 sectors per block, sectors
        /// 16 to 23 all take block 2's bit. firstSector is divided as given, without subtracting
        /// state.Start, and the state must already be loaded by LoadChain. Always returns 0.
        /// </summary>
        public static int FillClusterMap(SectorInfo state, uint firstSector, uint sectorCount, BufferPointer map, uint firstBit)
        {
            uint index;
            for (index = 0u; index < sectorCount; index += 1u)
            {
                uint block = (firstSector + index)/state.Length;
                byte used;

                if (block < state.Capacity)
                {
                    BytePointer bits = BufferPointer.ToBytePointer(ref state.Payload);
                    used = TestBit(block, bits);
                }
                else
                {
                    used = 1;
                }

                SetBit(firstBit + index, map, used);
            }

            int result = 0;
            return result;
        }

        /// <summary>
        /// Returns a fresh BlockHeader for OpenExtentList to fill.
        /// </summary>
        public static BlockHeader CreateExtentState()
        {
            BlockHeader state = new BlockHeader();
            return state;
        }

        /// <summary>
        /// Clears every field, including the device kept in Info. The state owns no buffer, so
        /// clearing is all that ReleaseExtentState does as well.
        /// </summary>
        public static void ResetExtentState(BlockHeader state)
        {
            state.Info = null;
            state.Size = 0u;
            state.Checksum = 0u;
            state.Attributes = 0u;
            state.Method = 0;
            state.Flags = 0;
            state.Timestamp = 0ul;
            state.Version = 0;
            state.Reserved = 0;
            state.Format = 0;
        }

        public static void ReleaseExtentState(BlockHeader state)
        {
            ResetExtentState(state);
        }

        /// <summary>
        /// Reads the superblock at startSector and checks every allocation group's headers through
        /// LoadExtentTail. Only when all of them pass does it store the device and the geometry in
        /// state, and every later read in this file depends on those values. On failure state is
        /// left as it was.
        /// </summary>
        public static int OpenExtentList(BlockHeader state, Tag device, uint startSector, uint reserved)
        {
            BootSector3 superBlock = new BootSector3();
            long offset = startSector*512L;
            BufferPointer raw = BootSector3.ToBytes(BootSector3.Identity(superBlock));
            int result = ReadFromDriver(device, offset, BootSector3.GetRecordSize(), raw);

            if (result == 0)
            {
                RecordInfo info = RecordInfo.FromRecord(BootSector3.Identity(superBlock));
                CopyStatus(AttributeList.FromRecord(BootSector3.Identity(superBlock)), info);

                if (superBlock.Magic != 1481003842u)
                {
                    result = -212;
                }
                else
                {
                    uint group;
                    for (group = 0u; group < superBlock.GroupCount; group += 1u)
                    {
                        AttributeList attributes = AttributeList.FromRecord(BootSector3.Identity(superBlock));
                        // Each group's first sector is found as in LoadChain, and the first group
                        // that fails ends the loop with its code.
                        result = LoadExtentTail(device, startSector, (ulong) superBlock.GroupBlocks*(superBlock.BlockSize/512u)*group, attributes);
                        if (result != 0)
                        {
                            break;
                        }
                    }

                    if (result == 0)
                    {
                        // The state fields hold superblock values under other names: Size is the
                        // first sector, Checksum the block size in bytes, Attributes the blocks
                        // per group, Method the GroupBlockLog shift and Flags the
                        // InodesPerBlockLog shift. Timestamp holds the root inode number, Version
                        // the inode size in bytes, and Reserved the shift from a file system block
                        // to a directory block.
                        state.Info = device;
                        state.Size = startSector;
                        state.Checksum = superBlock.BlockSize;
                        state.Attributes = superBlock.GroupBlocks;
                        state.Method = superBlock.GroupBlockLog;
                        state.Flags = superBlock.InodesPerBlockLog;
                        state.Timestamp = superBlock.RootInode;
                        state.Version = superBlock.InodeSize;
                        state.Reserved = superBlock.DirBlockLog;
                        // Version 5 metadata (CRC headers, 176-byte inode cores) and the file type
                        // byte in directory entries.
                        state.Format = 0;
                        // Format bit 1 selects the larger layouts in InodeCoreSize,
                        // DirectoryHeaderSize and BmapHeaderSize, and turns on the time conversion
                        // in SeekExtent. Format bit 2 makes EntryTypeSize return 1. A version 5
                        // superblock gets bit 1, plus bit 2 when bit 0 of the swapped
                        // IncompatibleFeatures is set. Any other version gets bit 2 only, and only
                        // when MoreFeatures has 0x200 set.
                        if ((superBlock.VersionNumber & 15) == 5)
                        {
                            state.Format = 1;
                            if ((SwapUInt32(superBlock.IncompatibleFeatures) & 1u) != 0u)
                            {
                                state.Format = 3;
                            }
                        }
                        else if ((superBlock.MoreFeatures & 0x200u) != 0u)
                        {
                            state.Format = 2;
                        }
                        result = 0;
                    }
                }
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Only validates: it reads the group's superblock copy from the group's first sector and a
        /// second header from byte 1024 of the group, and checks each one against its own
        /// signature. Nothing that is read is kept. Returns 0, a read error or -212.
        /// </summary>
        public static int LoadExtentTail(Tag device, uint baseSector, ulong groupSector, AttributeList attributes)
        {
            BootSector3 superBlock = new BootSector3();
            Record44 groupIndex = new Record44();
            long offset = (long) (baseSector + groupSector) * 512L;
            BufferPointer raw = BootSector3.ToBytes(BootSector3.Identity(superBlock));
            int result = ReadFromDriver(device, offset, BootSector3.GetRecordSize(), raw);

            if (result == 0)
            {
                RecordInfo info = RecordInfo.FromRecord(BootSector3.Identity(superBlock));
                CopyStatus(AttributeList.FromRecord(BootSector3.Identity(superBlock)), info);

                if (superBlock.Magic != 1481003842u)
                {
                    result = -212;
                }
                else
                {
                    offset = offset + 1024L;
                    BufferPointer indexBytes = Record44.ToBytes(Record44.Identity(groupIndex));
                    result = ReadFromDriver(device, offset, Record44.GetRecordSize(), indexBytes);
                    if (result == 0)
                    {
                        Record44Span span = Record44Span.FromRecord(Record44.Identity(groupIndex));
                        CopyTableHeader(Record44Array.FromRecord(Record44.Identity(groupIndex)), span);
                        if (groupIndex.Word0 != 1480673097u)
                        {
                            result = -212;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Returns the root inode number that OpenExtentList stored in Timestamp. ReadNodeData
        /// takes that number to list the root's entries.
        /// </summary>
        public static ulong GetExtentCounter(BlockHeader state)
        {
            ulong counter = state.Timestamp;
            return counter;
        }

        /// <summary>
        /// Lists the entries stored inline in an inode's data fork. It reads the fork that follows
        /// the inode core, decodes the fork header and walks the packed entries. Each entry holds a
        /// name length byte, two more bytes, the name, an optional type byte and an inode number of
        /// 4 or 8 bytes. With a non-null list each entry fills the slot at count, including values
        /// from its own inode. With a null list only count advances. count is added to, not reset.
        /// </summary>
        public static int ReadExtentList(BlockHeader state, long inodeOffset, uint groupNumber, ChunkList3 entries, ref ulong count)
        {
            PairView tail = default(PairView), parent = default(PairView), link = default(PairView);
            BufferPointer fork = BufferPointer.FromValue(null);
            BytePointer cursor;
            cursor = default(BytePointer);

            // The fork is all of the inode after its core. With 512-byte inodes on version 5 that
            // is 512 − 176 = 336 bytes, read from the inode's offset plus 176.
            fork = CreateBuffer(state.Version - InodeCoreSize(state));

            int result;

            if (BufferPointer.AreEqual(fork, null))
            {
                result = -205;
            }
            else
            {
                result = ReadFromDriver(state.Info, inodeOffset + InodeCoreSize(state), state.Version - InodeCoreSize(state), fork);
                if (result == 0)
                {
                    cursor = BufferPointer.ToBytePointer(ref fork);

                    byte shortNumbers;

                    // A non-zero first byte is the entry count, and inode numbers then take 4
                    // bytes. A zero first byte means the count is in the second byte and numbers
                    // take 8 bytes. The header is the two count bytes plus one inode number, so 6
                    // or 10 bytes.
                    if (cursor[0] == 0)
                    {
                        shortNumbers = 0;
                    }
                    else
                    {
                        shortNumbers = 1;
                    }

                    byte storedCount;

                    if (shortNumbers != 0)
                    {
                        storedCount = cursor[0];
                    }
                    else
                    {
                        storedCount = cursor[1];
                    }

                    byte entryCount = storedCount;

                    uint headerSize;

                    if (shortNumbers != 0)
                    {
                        headerSize = 6u;
                    }
                    else
                    {
                        headerSize = 10u;
                    }

                    cursor = BytePointer.Add(ref cursor, (int) headerSize);
                    uint index;
                    uint forkSize = state.Version - InodeCoreSize(state);
                    uint position = headerSize;

                    for (index = 0u; index < entryCount; index += 1u)
                    {
                        // Sizes the current entry and checks it against the fork before any of it
                        // is read. A 5-byte name with a type byte and 4-byte numbers takes 5 + 3 +
                        // 1 + 4 = 13 bytes. An entry that runs past the fork ends the walk with
                        // -212, and the entries already stored are kept.
                        uint recordSize = (uint) cursor[0] + 3u + EntryTypeSize(state) + (shortNumbers != 0 ? 4u : 8u);
                        if (position + recordSize > forkSize)
                        {
                            result = -212;
                            break;
                        }
                        position += recordSize;

                        if (ChunkList3.IsDifferentListBoxed(entries, null))
                        {
                            RecordView5 inode = new RecordView5();
                            uint slotIndex = (uint) count;
                            // The list must have a slot at entries.Start + count whose Buffer can
                            // hold the name. The name is copied from byte 3 of the entry, and
                            // Header is pointed at that copy with its length.
                            ref ChunkSlot slot = ref entries.Items[entries.Start + (int) slotIndex];
                            BufferPointer nameBuffer = slot.Buffer;
                            BytePointer afterLength = BytePointer.Add(ref cursor, 1);
                            BytePointer name = BytePointer.Add(ref afterLength, 2);
                            BufferPointer.CopyFromBytes(ref name, ref nameBuffer, cursor[0]);
                            BufferPointer nameStart = slot.Buffer;
                            BytePointer namePointer = BufferPointer.ToBytePointer(ref nameStart);
                            slot.Header.Bytes = namePointer;
                            slot.Header.ByteLength = cursor[0];
                            ulong inodeNumber;
                            if (shortNumbers != 0)
                            {
                                BytePointer shortLength = BytePointer.Add(ref cursor, 1);
                                BytePointer shortName = BytePointer.Add(ref shortLength, 2);
                                // The inode number follows the name and the type byte, and it is
                                // read big-endian.
                                inodeNumber = ReadUInt32BigEndian(BytePointer.Add(ref shortName, cursor[0] + (int) EntryTypeSize(state)));
                            }
                            else
                            {
                                BytePointer longLength = BytePointer.Add(ref cursor, 1);
                                BytePointer longName = BytePointer.Add(ref longLength, 2);
                                inodeNumber = ReadUInt64BigEndian(BytePointer.Add(ref longName, cursor[0] + (int) EntryTypeSize(state)));
                            }
                            slot.Position = inodeNumber;
                            RecordHandle6 handle = RecordHandle6.FromRecord(RecordView5.Identity(inode));
                            // Reads the named inode into a local record. A failed read or a wrong
                            // signature ends the walk with that code. Otherwise the slot takes
                            // SecondWord, Stamp and the First word of the tail, parent and link
                            // pairs from that inode.
                            result = SeekExtent(state, slot.Position, handle);
                            if (result != 0)
                            {
                                break;
                            }
                            slot.Tag = inode.SecondWord;
                            slot.Total = inode.Stamp;
                            inode.ReadTail(ref tail);
                            slot.Low = tail.First;
                            inode.ReadParent(ref parent);
                            slot.Mid = parent.First;
                            inode.ReadLink(ref link);
                            slot.Mode = link.First;
                        }
                        // count advances for every entry, whether or not a slot was filled. A pass
                        // with a null list therefore yields the number of slots a second pass
                        // needs.
                        count = count + 1ul;
                        uint numberSize;
                        if (shortNumbers != 0)
                        {
                            numberSize = 4u;
                        }
                        else
                        {
                            numberSize = 8u;
                        }
                        // Steps past the entry by the same byte length as recordSize above.
                        cursor = BytePointer.Add(ref cursor, cursor[0] + 3 + (int) EntryTypeSize(state) + (int) numberSize);
                    }
                }
            }

            // The fork buffer is freed on every path, including breaks out of the loop.
            if (BufferPointer.AreNotEqual(fork, null))
            {
                ReleaseBuffer(fork);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Reads one directory block of Checksum &lt;&lt; Reserved bytes at block and adds its used
        /// entries to entries and count, in the same way as ReadExtentList. buffer must hold a
        /// whole directory block and is overwritten. The early returns skip no cleanup, because
        /// this method creates no buffer.
        /// </summary>
        public static int ReadExtentEntries(BlockHeader state, ulong block, BufferPointer buffer, ChunkList3 entries, ref ulong count)
        {
            PairView tail = default(PairView), parent = default(PairView), link = default(PairView);
            BlockHandle2 handle;
            handle = default(BlockHandle2);
            ShortPairView2 entry;
            entry = default(ShortPairView2);
            BytePointer end;
            end = default(BytePointer);

            // state.Size × 512 is the file system's start in bytes, and ComputeBlockOffset turns
            // the group-encoded block number into a byte offset from there.
            long offset = state.Size*512L + (long) ComputeBlockOffset(block, state.Checksum, state.Attributes, state.Method);
            uint blockBytes = state.Checksum << state.Reserved;
            int readResult = ReadFromDriver(state.Info, offset, blockBytes, buffer);

            int result;

            if (readResult != 0)
            {
                result = readResult;
            }
            else
            {
                handle = BlockHandle2.FromBuffer(buffer);
                CopyNodeChildren(BlockRef3.FromHandle(handle), handle);

                BufferPointer tailStart;
                uint leafCount;
                BufferPointer blockEnd;

                if (handle.GetView().Id == 1480864322u || handle.GetView().Id == 1480868403u)
                {
                    // For the first accepted signature pair, the block's last 8 bytes begin with a
                    // big-endian leaf count. In a 4096-byte block they sit at byte 4088, and ten
                    // 8-byte leaves before them end the entry area at byte 4008.
                    tailStart = BufferPointer.Add(ref buffer, (int) blockBytes - 8);
                    end = BufferPointer.ToBytePointer(ref tailStart);
                    leafCount = ReadUInt32BigEndian(end);
                    // Rejects a leaf count that would reach back into the header. With 4096 bytes
                    // and the 64-byte version 5 header, at most (4096 − 8 − 64)/8 = 503 leaves
                    // fit.
                    if (blockBytes < 8u + DirectoryHeaderSize(state) || leafCount > (blockBytes - 8u - DirectoryHeaderSize(state))/8u)
                    {
                        return -212;
                    }
                    end = BytePointer.Subtract(ref end, (int) leafCount*8);
                }
                else if (handle.GetView().Id == 1480864324u || handle.GetView().Id == 1480868915u)
                {
                    // For the second signature pair, entries run to the end of the block.
                    blockEnd = BufferPointer.Add(ref buffer, (int) blockBytes);
                    end = BufferPointer.ToBytePointer(ref blockEnd);
                }
                else
                {
                    return -212;
                }

                BufferPointer entryStart = BlockHandle2.ToBuffer(handle);
                entry = ShortPairView2.WrapBuffer(BufferPointer.Add(ref entryStart, (int) DirectoryHeaderSize(state)));
                // Walks entries from just after the header until the cursor reaches end. A first
                // 16-bit field of 65535 marks an unused span whose length is in the second field.
                // Any other value starts a used entry, whose size is its name length plus 11, plus
                // the type byte, rounded up to 8.
                while (true)
                {
                    BufferPointer entryBytes = ShortPairView2.UnwrapBuffer(entry);
                    BytePointer entryPointer = BufferPointer.ToBytePointer(ref entryBytes);
                    if (BytePointer.DistanceTo(ref end, ref entryPointer) <= 0)
                    {
                        break;
                    }
                    if (entry.GetPair().First == 65535u)
                    {
                        CopyNodeAttributes(ShortPairArray.FromView(entry), entry);
                        // A zero length would never move the cursor, and a length past end would
                        // leave the block, so both stop with -212.
                        if (entry.GetPair().Second == 0u || entry.GetPair().Second > BytePointer.DistanceTo(ref end, ref entryPointer))
                        {
                            return -212;
                        }
                        BufferPointer freeStart = ShortPairView2.UnwrapBuffer(entry);
                        entry = ShortPairView2.WrapBuffer(BufferPointer.Add(ref freeStart, entry.GetPair().Second));
                    }
                    else
                    {
                        RecordView6 record;
                        record = default(RecordView6);
                        record = RecordView6.WrapBuffer(ShortPairView2.UnwrapBuffer(entry));
                        CopyIndexHeader(RecordArray3.FromView(record), record);

                        // The record's Flags field holds the name length. The entry is rejected
                        // when its unrounded size reaches past end.
                        if (record.GetRecord().Flags + 11u + EntryTypeSize(state) > BytePointer.DistanceTo(ref end, ref entryPointer))
                        {
                            return -212;
                        }

                        if (ChunkList3.IsDifferentListBoxed(entries, null))
                        {
                            RecordView5 inode = new RecordView5();
                            uint slotIndex = (uint) count;
                            ref ChunkSlot slot = ref entries.Items[entries.Start + (int) slotIndex];
                            BufferPointer nameBuffer = slot.Buffer;
                            BufferPointer recordBytes = RecordView6.UnwrapBuffer(record);
                            BytePointer recordPointer = BufferPointer.ToBytePointer(ref recordBytes);
                            // The name is copied from byte 9 of the entry, and the inode number
                            // comes from the record's Key field.
                            BytePointer name = BytePointer.Add(ref recordPointer, 9);
                            BufferPointer.CopyFromBytes(ref name, ref nameBuffer, record.GetRecord().Flags);
                            BufferPointer nameStart = slot.Buffer;
                            BytePointer namePointer = BufferPointer.ToBytePointer(ref nameStart);
                            slot.Header.Bytes = namePointer;
                            slot.Header.ByteLength = record.GetRecord().Flags;
                            slot.Position = record.GetRecord().Key;
                            RecordHandle6 inodeHandle = RecordHandle6.FromRecord(RecordView5.Identity(inode));
                            readResult = SeekExtent(state, slot.Position, inodeHandle);
                            if (readResult != 0)
                            {
                                return readResult;
                            }

                            slot.Tag = inode.SecondWord;
                            slot.Total = inode.Stamp;
                            inode.ReadTail(ref tail);
                            slot.Low = tail.First;
                            inode.ReadParent(ref parent);
                            slot.Mid = parent.First;
                            inode.ReadLink(ref link);
                            slot.Mode = link.First;
                        }

                        count = count + 1ul;
                        // Entries are 8-byte aligned. A 5-byte name with a type byte needs 5 + 11
                        // + 1 = 17 bytes and takes 24.
                        uint entrySize = DivideRoundUpUInt32(record.GetRecord().Flags + 11u + EntryTypeSize(state), 8u)*8u;
                        BufferPointer nextStart = ShortPairView2.UnwrapBuffer(entry);
                        entry = ShortPairView2.WrapBuffer(BufferPointer.Add(ref nextStart, (int) entrySize));
                    }
                }

                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Walks extentCount packed 16-byte extent records and reads every directory block each one
        /// covers through ReadExtentEntries. Extents whose file offset is at or past 34359738368
        /// divided by the block size are skipped; with 4096-byte blocks that bound is block
        /// 8388608. The same buffer is reused for every block. Returns the first non-zero result,
        /// or 0.
        /// </summary>
        public static int ScanExtentRanges(BlockHeader state, BytePointer extents, uint extentCount, BufferPointer buffer, ChunkList3 entries, ref ulong count)
        {
            ulong fileOffset = default, startBlock = default;
            uint blockCount = default, flag = default;

            uint index;
            for (index = 0u; index < extentCount; index += 1u)
            {
                UnpackExtent(extents, ref fileOffset, ref startBlock, ref blockCount, ref flag);
                if (fileOffset < 34359738368ul / state.Checksum)
                {
                    uint step;

                    // Each step moves one directory block, which is 1 << Reserved file system
                    // blocks. With a shift of 2, a 12-block extent is read as three directory
                    // blocks, at steps 0, 4 and 8.
                    for (step = 0u; step < blockCount; step += (1u << state.Reserved))
                    {
                        int result = ReadExtentEntries(state, startBlock + step, buffer, entries, ref count);
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                }

                extents = BytePointer.Add(ref extents, 16);
            }

            return 0;
        }

        /// <summary>
        /// Handles an inode whose extent records sit in its data fork. It reads the fork after the
        /// inode core, makes one directory block of scratch space and passes the inode's Extent
        /// count of records to ScanExtentRanges. Both buffers are freed on every path.
        /// </summary>
        public static int ReadDirectExtents(BlockHeader state, long inodeOffset, RecordRef3 inode, ChunkList3 entries, ref ulong count)
        {
            BufferPointer fork = BufferPointer.FromValue(null);
            BufferPointer block = BufferPointer.FromValue(null);

            fork = CreateBuffer(state.Version - InodeCoreSize(state));
            int result;

            if (BufferPointer.AreEqual(fork, null))
            {
                result = -205;
            }
            else
            {
                result = ReadFromDriver(state.Info, inodeOffset + InodeCoreSize(state), state.Version - InodeCoreSize(state), fork);
                if (result == 0)
                {
                    // One directory block is Checksum << Reserved bytes, so 4096-byte blocks with
                    // a shift of 2 give 16384.
                    block = CreateBuffer(state.Checksum << state.Reserved);
                    if (BufferPointer.AreEqual(block, null))
                    {
                        result = -205;
                    }
                    else
                    {
                        BytePointer extents = BufferPointer.ToBytePointer(ref fork);
                        result = ScanExtentRanges(state, extents, inode.GetRecord().Extent, block, entries, ref count);
                    }
                }
            }

            if (BufferPointer.AreNotEqual(fork, null))
            {
                ReleaseBuffer(fork);
            }

            if (BufferPointer.AreNotEqual(block, null))
            {
                ReleaseBuffer(block);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Reads one btree block of Checksum &lt;&lt; Reserved bytes at nodeBlock and converts its
        /// header. At level 0 it scans the block's extent records; at higher levels it recurses
        /// into each child pointer in order until the first error. A scratch buffer of the same
        /// size is made at each level for ReadExtentEntries. Both buffers are freed before
        /// returning, so a descent holds two buffers per level.
        /// </summary>
        public static int ReadIndirectExtents(BlockHeader state, ulong nodeBlock, ChunkList3 entries, ref ulong count)
        {
            BufferPointer block = BufferPointer.FromValue(null);
            BufferPointer scratch = BufferPointer.FromValue(null);
            HeaderView header;
            header = default(HeaderView);

            uint blockBytes = state.Checksum << state.Reserved;
            block = CreateBuffer(blockBytes);
            int result;

            if (BufferPointer.AreEqual(block, null))
            {
                result = -205;
            }
            else
            {
                long offset = state.Size*512L + (long) ComputeBlockOffset(nodeBlock, state.Checksum, state.Attributes, state.Method);
                result = ReadFromDriver(state.Info, offset, blockBytes, block);
                if (result == 0)
                {
                    header = HeaderView.WrapBuffer(block);
                    CopyBlockAttributes(HeaderArray.FromView(header), header);

                    if (header.GetHeader().Version != 1112359248u && header.GetHeader().Version != 1112359219u)
                    {
                        result = -212;
                    }
                    else if (blockBytes < BmapHeaderSize(state) || header.GetHeader().Length > (blockBytes - BmapHeaderSize(state))/16u)
                    {
                        // The record count must fit after the header at 16 bytes per extent record
                        // or per key-and-pointer pair. 4096 bytes with a 72-byte header allow 251.
                        result = -212;
                    }
                    else
                    {
                        scratch = CreateBuffer(blockBytes);
                        if (BufferPointer.AreEqual(scratch, null))
                        {
                            result = -205;
                        }
                        else
                        {
                            // Kind is the level, and 0 means the records after the header are
                            // extents.
                            if (header.GetHeader().Kind == 0)
                            {
                                BufferPointer recordStart = BufferPointer.Add(ref block, (int) BmapHeaderSize(state));
                                BytePointer extents = BufferPointer.ToBytePointer(ref recordStart);
                                result = ScanExtentRanges(state, extents, header.GetHeader().Length, scratch, entries, ref count);
                            }
                            else
                            {
                                BufferCursor pointers = default(BufferCursor);
                                BufferPointer keyStart = BufferPointer.Add(ref block, (int) BmapHeaderSize(state));
                                // Pointers start after room for the largest key count, (blockBytes
                                // − header)/16 keys of 8 bytes each. With 4096 bytes and a 72-byte
                                // header they start at byte 72 + 2008 = 2080.
                                BufferPointer pointerStart = BufferPointer.Add(ref keyStart, (int) ((blockBytes - BmapHeaderSize(state))/16u)*8);
                                pointers = BufferCursor.FromPointer(ref pointerStart);

                                uint index;
                                for (index = 0u; index < header.GetHeader().Length; index += 1u)
                                {
                                    // Each pointer is swapped as it is read, so the block bytes
                                    // themselves stay in disk order.
                                    result = ReadIndirectExtents(state, SwapUInt64(pointers[(int) index]), entries, ref count);
                                    if (result != 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (BufferPointer.AreNotEqual(block, null))
            {
                ReleaseBuffer(block);
            }

            if (BufferPointer.AreNotEqual(scratch, null))
            {
                ReleaseBuffer(scratch);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Handles an inode whose data fork holds the root of a bmap btree. It converts the root
        /// header in place, takes Second as the record count and follows each child pointer through
        /// ReadIndirectExtents, in order, until the first error. The fork buffer is freed on every
        /// path.
        /// </summary>
        public static int ReadDoubleIndirect(BlockHeader state, long inodeOffset, RecordRef3 inode, ChunkList3 entries, ref ulong count)
        {
            BufferPointer fork = BufferPointer.FromValue(null);
            WordPairView root;
            root = default(WordPairView);
            BufferCursor keys;
            keys = default(BufferCursor);
            BufferCursor pointers;
            pointers = default(BufferCursor);

            fork = CreateBuffer(state.Version - InodeCoreSize(state));
            int result;
            if (BufferPointer.AreEqual(fork, null))
            {
                result = -205;
            }
            else
            {
                result = ReadFromDriver(state.Info, inodeOffset + InodeCoreSize(state), state.Version - InodeCoreSize(state), fork);
                if (result == 0)
                {
                    root = WordPairView.WrapBuffer(fork);
                    CopyLeafAttributes(WordPairArray.FromView(root), root);

                    // Root pointers start after room for the largest key count the data fork
                    // allows: the header size plus ((fork bytes − header size)/16) × 8. The fork
                    // size comes from DataForkSize, using the inode's Flag as the fork offset.
                    uint pointerOffset = WordPair.Size() + (DataForkSize(state, inode.GetRecord().Flag) - WordPair.Size())/16u*8u;

                    BufferPointer keyStart = BufferPointer.Add(ref fork, (int) WordPair.Size());
                    keys = BufferCursor.FromPointer(ref keyStart);
                    BufferPointer pointerStart = BufferPointer.Add(ref fork, (int) pointerOffset);
                    pointers = BufferCursor.FromPointer(ref pointerStart);

                    uint index;
                    for (index = 0u; index < root.GetPair().Second; index += 1u)
                    {
                        // Keys and pointers are converted as they are read, and the fork bytes
                        // stay in disk order.
                        ulong key = SwapUInt64(keys[(int) index]);
                        ulong child = SwapUInt64(pointers[(int) index]);

                        result = ReadIndirectExtents(state, child, entries, ref count);
                        if (result != 0)
                        {
                            break;
                        }
                    }
                }
            }

            if (BufferPointer.AreNotEqual(fork, null))
            {
                ReleaseBuffer(fork);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Lists an inode's entries. It resets count, reads the inode core at the offset derived
        /// from the inode number, checks the signature and requires the mode's type bits (mask
        /// 61440) to equal 16384. It then dispatches on Kind: 1 means inline entries, 2 extent
        /// records in the fork, and 3 a btree root in the fork; any other value gives -212. The
        /// inode's byte offset is passed on so the fork can be read right after its core.
        /// </summary>
        public static int ReadNodeData(BlockHeader state, ulong inodeNumber, ChunkList3 entries, ref ulong count)
        {
            uint group = default, block = default, slot = default;
            RecordView5 inode = new RecordView5();

            count = 0ul;
            SplitInodeNumber(inodeNumber, state.Method, state.Flags, ref group, ref block, ref slot);
            // offset = file system start + group × blocks per group × block size + block × block
            // size + slot × inode size. With 4096-byte blocks, 65536 blocks per group and 512-byte
            // inodes, group 1, block 3 and slot 2 give 268435456 + 12288 + 1024 = 268448768 bytes
            // past the start.
            long offset = state.Size*512L + (long) state.Attributes*(long) state.Checksum*group + (long) state.Checksum*(long) block +
                          (long) state.Version*(long) slot;

            BufferPointer raw = RecordView5.ToBuffer(RecordView5.Identity(inode));
            int result = ReadFromDriver(state.Info, offset, RecordView5.Size(), raw);

            if (result == 0)
            {
                RecordHandle6 handle = RecordHandle6.FromRecord(RecordView5.Identity(inode));
                CopyBranchNode(RecordRef3.FromRecord(RecordView5.Identity(inode)), handle);
                if (inode.FirstWord != 18766)
                {
                    result = -212;
                }
                else
                {
                    if ((inode.SecondWord & 61440) == 16384)
                    {
                        if (inode.Kind == 1)
                        {
                            result = ReadExtentList(state, offset, group, entries, ref count);
                        }
                        else if (inode.Kind == 2)
                        {
                            RecordRef3 direct = RecordRef3.FromRecord(RecordView5.Identity(inode));
                            result = ReadDirectExtents(state, offset, direct, entries, ref count);
                        }
                        else if (inode.Kind == 3)
                        {
                            RecordRef3 tree = RecordRef3.FromRecord(RecordView5.Identity(inode));
                            result = ReadDoubleIndirect(state, offset, tree, entries, ref count);
                        }
                        else
                        {
                            result = -212;
                        }
                    }
                    else
                    {
                        result = -212;
                    }
                }
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// A block number carries the group in the bits above groupBlockLog and the block within
        /// the group in the bits below. Groups need not be a power of two long, so the number can't
        /// simply be scaled. With groupBlockLog 16, 60000 blocks per group and 4096-byte blocks,
        /// block 131077 is group 2, block 5, at 4096 × (120000 + 5) = 491540480 bytes.
        /// </summary>
        public static ulong ComputeBlockOffset(ulong block, uint blockSize, uint groupBlocks, byte groupBlockLog)
        {
            uint group = (uint) (block >> groupBlockLog);
            ulong mask = ulong.MaxValue >> (64 - groupBlockLog);
            uint blockInGroup = (uint) (block & mask);
            ulong offset = blockSize*((ulong) groupBlocks*group + blockInGroup);
            return offset;
        }

        /// <summary>
        /// Reads inode inodeNumber into handle's buffer (RecordView5.Size() bytes), applies
        /// CopyBranchNode and checks the signature, returning -212 on a mismatch. When Format bit 1
        /// is set it also reads 8 bytes at byte 120 of the inode. If bit 3 of the last of those
        /// bytes is set, it rewrites the three time pairs at bytes 32, 40 and 48 of the buffer.
        /// </summary>
        public static int SeekExtent(BlockHeader state, ulong inodeNumber, RecordHandle6 handle)
        {
            uint group = default, block = default, slot = default;

            SplitInodeNumber(inodeNumber, state.Method, state.Flags, ref group, ref block, ref slot);
            long offset = state.Size*512L + (long) state.Attributes*(long) state.Checksum*group + (long) state.Checksum*(long) block +
                          (long) state.Version*(long) slot;

            BufferPointer raw = RecordHandle6.ToBuffer(handle);
            int result = ReadFromDriver(state.Info, offset, RecordView5.Size(), raw);

            if (result == 0)
            {
                CopyBranchNode(RecordRef3.FromHandle(handle), handle);
                if (handle.GetRecord().FirstWord != 18766)
                {
                    result = -212;
                }
                else if ((state.Format & 1) != 0)
                {
                    // A version 5 inode with the bigtime flag (bit 3 of di_flags2, offset 120) holds
                    // each time as one count of nanoseconds since 1901-12-13 20:45:52 UTC.
                    BufferPointer flags = CreateBuffer(8u);
                    result = ReadFromDriver(state.Info, offset + 120, 8u, flags);
                    if (result == 0 && (BufferPointer.ToBytePointer(ref flags)[7] & 8) != 0)
                    {
                        for (int at = 32; at <= 48; at += 8)
                        {
                            PairView time = new PairView(BufferPointer.Add(ref raw, at));
                            // The two words form one 64-bit count, high word first. The count
                            // becomes seconds since the Unix epoch, which lies 2147483648 seconds
                            // after the count's zero, plus the leftover nanoseconds. A count of
                            // 2147483648000000005 gives 0 seconds and 5 nanoseconds. Earlier times
                            // wrap to a negative second value in two's complement.
                            ulong nanoseconds = ((ulong) time.First << 32) | time.Second;
                            time.First = (uint) (nanoseconds/1000000000ul - 2147483648ul);
                            time.Second = (uint) (nanoseconds%1000000000ul);
                        }
                    }
                    // The buffer is freed whatever the read returned, and a failed read leaves its
                    // code in result.
                    ReleaseBuffer(flags);
                }
                else
                {
                    result = 0;
                }
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Returns a fresh SegmentHeader for ResetNodeCursor to clear.
        /// </summary>
        public static SegmentHeader CreateNodeCursor()
        {
            SegmentHeader cursor = new SegmentHeader();
            return cursor;
        }

        /// <summary>
        /// Clears the cursor without freeing anything. ReleaseNodeCursor frees Extra and Segments
        /// first and then calls this.
        /// </summary>
        public static void ResetNodeCursor(BlockHeader state, SegmentHeader cursor)
        {
            SegmentList runs = SegmentList.FromBoxed(null);
            cursor.Segments = runs;
            cursor.Size = 0u;
            cursor.Checksum = 0u;
            cursor.Attributes = 0u;
            cursor.Method = 0u;
            BufferPointer extra = BufferPointer.FromValue(null);
            cursor.Extra = extra;
            cursor.Stamp = 0ul;
        }

        public static void ReleaseNodeCursor(BlockHeader state, SegmentHeader cursor)
        {
            if (BufferPointer.AreNotEqual(cursor.Extra, null))
            {
                ReleaseBuffer(cursor.Extra);
            }

            if (SegmentList.IsDifferentListBoxed(cursor.Segments, null))
            {
                ReleaseObject(cursor.Segments);
            }

            ResetNodeCursor(state, cursor);
        }

        /// <summary>
        /// Copies extentCount extent records into runs, starting at item runCount past runs.Start.
        /// Each run keeps the offset, start block and length, and the flag is dropped. runCount
        /// then grows by extentCount. With a null list only runCount grows, which gives the size a
        /// later call needs. runs must have room for runCount + extentCount items. Always returns
        /// 0.
        /// </summary>
        public static int CollectNodeRuns(BlockHeader state, BytePointer extents, uint extentCount, SegmentList runs, ref uint runCount)
        {
            ulong fileOffset = default, startBlock = default;
            uint blockCount = default, flag = default;

            if (SegmentList.IsDifferentListBoxed(runs, null))
            {
                uint index;
                for (index = 0u; index < extentCount; index += 1u)
                {
                    UnpackExtent(extents, ref fileOffset, ref startBlock, ref blockCount, ref flag);

                    runs.Items[runs.Start + (int) (runCount + index)].Offset = fileOffset;
                    runs.Items[runs.Start + (int) (runCount + index)].StartBlock = startBlock;
                    runs.Items[runs.Start + (int) (runCount + index)].BlockCount = blockCount;

                    extents = BytePointer.Add(ref extents, 16);
                }
            }

            runCount += extentCount;

            int result = 0;
            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Reads an inode's data fork after its core and collects the inode's Extent count of
        /// records into runs through CollectNodeRuns. The fork buffer is freed on every path.
        /// </summary>
        public static int CollectNodeRunsAt(BlockHeader state, long inodeOffset, RecordRef3 inode, SegmentList runs, ref uint runCount)
        {
            BufferPointer fork = BufferPointer.FromValue(null);

            fork = CreateBuffer(state.Version - InodeCoreSize(state));
            int result;
            if (BufferPointer.AreEqual(fork, null))
            {
                result = -205;
            }
            else
            {
                result = ReadFromDriver(state.Info, inodeOffset + InodeCoreSize(state), state.Version - InodeCoreSize(state), fork);
                if (result == 0)
                {
                    BytePointer extents = BufferPointer.ToBytePointer(ref fork);
                    result = CollectNodeRuns(state, extents, inode.GetRecord().Extent, runs, ref runCount);
                }
            }

            if (BufferPointer.AreNotEqual(fork, null))
            {
                ReleaseBuffer(fork);
            }

            int finalResult = result;
            return finalResult;
        }

        /// <summary>
        /// Reads one file system block of Checksum bytes at a group-encoded block number into
        /// buffer, and returns the read's code.
        /// </summary>
        public static int ReadNodeBlock(BlockHeader state, ulong block, BufferPointer buffer)
        {
            long offset = state.Size*512L + (long) ComputeBlockOffset(block, state.Checksum, state.Attributes, state.Method);
            int readResult = ReadFromDriver(state.Info, offset, state.Checksum, buffer);

            int result;

            if (readResult != 0)
            {
                result = readResult;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Splits an XFS inode number into its allocation group, the block inside the group and
        /// the inode slot inside that block: the low inodesPerBlockLog bits are the slot, the
        /// next groupBlockLog bits the block, the rest the group.
        /// </summary>
        public static void SplitInodeNumber(ulong inodeNumber, byte groupBlockLog, byte inodesPerBlockLog, ref uint group, ref uint block, ref uint slot)
        {
            // For example, with inodesPerBlockLog 4 and groupBlockLog 16, inode 1048626 splits
            // into slot 2, block 3 and group 1.
            ulong slotMask = (1ul << inodesPerBlockLog) - 1ul;
            ulong blockMask = (1ul << groupBlockLog) - 1ul;
            slot = (uint) (inodeNumber & slotMask);
            block = (uint) ((inodeNumber >> inodesPerBlockLog) & blockMask);
            group = (uint) (inodeNumber >> (inodesPerBlockLog + groupBlockLog));
        }

        /// <summary>
        /// Unpacks one 16-byte big-endian bmap extent record: bit 127 is the unwritten flag, bits
        /// 73 to 126 the file offset, bits 21 to 72 the start block and bits 0 to 20 the block
        /// count, all in file system blocks.
        /// </summary>
        public static void UnpackExtent(BytePointer record, ref ulong fileOffset, ref ulong startBlock, ref uint blockCount, ref uint flag)
        {
            ulong high = 0ul, low = 0ul;
            // Builds two 64-bit words big-endian, from bytes 0 to 7 and from bytes 8 to 15. The
            // start block straddles them, taking the low 9 bits of high and the top 43 bits of
            // low.
            for (int index = 0; index < 8; index++)
            {
                high = (high << 8) | record[index];
                low = (low << 8) | record[index + 8];
            }
            flag = (uint) (high >> 63);
            fileOffset = (high & 0x7FFFFFFFFFFFFFFFul) >> 9;
            startBlock = ((high & 0x1FFul) << 43) | (low >> 21);
            blockCount = (uint) (low & 0x1FFFFFul);
        }
    
        /// <summary>
        /// Size of the inode core before the data fork: 176 bytes for version 5 file systems,
        /// 100 before.
        /// </summary>
        public static uint InodeCoreSize(BlockHeader state)
        {
            return (state.Format & 1) != 0 ? 176u : 100u;
        }

        /// <summary>
        /// 1 when directory entries carry a file type byte after the name, else 0.
        /// </summary>
        public static uint EntryTypeSize(BlockHeader state)
        {
            return (state.Format & 2) != 0 ? 1u : 0u;
        }

        /// <summary>
        /// Header size of a directory data block: 64 bytes with CRC headers, 16 before.
        /// </summary>
        public static uint DirectoryHeaderSize(BlockHeader state)
        {
            return (state.Format & 1) != 0 ? 64u : BlockView2.Size();
        }

        /// <summary>
        /// Header size of a bmap btree block: 72 bytes with CRC headers, 24 before.
        /// </summary>
        public static uint BmapHeaderSize(BlockHeader state)
        {
            return (state.Format & 1) != 0 ? 72u : Header4.Size();
        }

        /// <summary>
        /// Bytes of the data fork: forkOffset (in 8-byte units) when the inode has an attribute
        /// fork, else all of the inode after the core.
        /// </summary>
        public static uint DataForkSize(BlockHeader state, byte forkOffset)
        {
            // For example, forkOffset 15 gives 120 bytes. With 256-byte inodes on version 5 and no
            // attribute fork, the data fork is 256 − 176 = 80 bytes.
            return forkOffset != 0 ? forkOffset * 8u : state.Version - InodeCoreSize(state);
        }
    }
}
