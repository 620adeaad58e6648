using Buffers;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        public static int ReadExtentBlocks(BlockHeader volume, ulong block, SegmentList runs, ref uint count)
        {
            return ReadExtentBlocksBelow(volume, block, runs, ref count, uint.MaxValue);
        }

        private static int ReadExtentBlocksBelow(BlockHeader volume, ulong block, SegmentList runs, ref uint count, uint levelLimit)
        {
            BufferPointer buffer = CreateBuffer(volume.Checksum);
            int result;
            if (BufferPointer.AreEqual(buffer, null))
            {
                result = -205;
            }
            else
            {
                long offset = volume.Size * 512L + (long)ComputeBlockOffset(block, volume.Checksum, volume.Attributes, volume.Method);
                result = ReadFromDriver(volume.Info, offset, volume.Checksum, buffer);
                if (result == 0)
                {
                    HeaderView header = HeaderView.WrapBuffer(buffer);
                    CopyBlockAttributes(HeaderArray.FromView(header), header);
                    if (header.GetHeader().Version != 0x424D4150u && header.GetHeader().Version != 0x424D4133u)
                    {
                        result = -212;
                    }
                    else if ((uint)header.GetHeader().Kind >= levelLimit)
                    {
                        result = -212;
                    }
                    else if (header.GetHeader().Kind == 0)
                    {
                        BufferPointer records = BufferPointer.Add(ref buffer, (int)BmapHeaderSize(volume));
                        BytePointer recordBytes = BufferPointer.ToBytePointer(ref records);
                        result = CollectNodeRuns(volume, recordBytes, header.GetHeader().Length, runs, ref count);
                    }
                    else
                    {
                        long pointerStart = (long)BmapHeaderSize(volume) + (long)((volume.Checksum - BmapHeaderSize(volume)) / 16u) * 8L;
                        if (pointerStart > (long)volume.Checksum || (long)header.GetHeader().Length > ((long)volume.Checksum - pointerStart) / 8L)
                        {
                            result = -212;
                        }
                        else
                        {
                            uint level = (uint)header.GetHeader().Kind;
                            BufferPointer keys = BufferPointer.Add(ref buffer, (int)BmapHeaderSize(volume));
                            BufferPointer pointers = BufferPointer.Add(ref keys, (int)((volume.Checksum - BmapHeaderSize(volume)) / 16u) * 8);
                            BufferCursor cursor = BufferCursor.FromPointer(ref pointers);
                            for (uint i = 0u; i < header.GetHeader().Length; i++)
                            {
                                result = ReadExtentBlocksBelow(volume, SwapUInt64(cursor[(int)i]), runs, ref count, level);
                                if (result != 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (BufferPointer.AreNotEqual(buffer, null))
            {
                ReleaseBuffer(buffer);
            }
            return result;
        }

        public static int ReadIndirectBlocks(BlockHeader volume, long offset, RecordRef3 record, SegmentList runs, ref uint count)
        {
            BufferPointer buffer = CreateBuffer(volume.Version - InodeCoreSize(volume));
            int result;
            if (BufferPointer.AreEqual(buffer, null))
            {
                result = -205;
            }
            else
            {
                result = ReadFromDriver(volume.Info, offset + InodeCoreSize(volume), volume.Version - InodeCoreSize(volume), buffer);
                if (result == 0)
                {
                    WordPairView root = WordPairView.WrapBuffer(buffer);
                    CopyLeafAttributes(WordPairArray.FromView(root), root);
                    uint pointerOffset = WordPair.Size() + (DataForkSize(volume, record.GetRecord().Flag) - WordPair.Size()) / 16u * 8u;
                    uint bufferSize = volume.Version - InodeCoreSize(volume);
                    if (pointerOffset > bufferSize || (long)root.GetPair().Second > (long)((bufferSize - pointerOffset) / 8u))
                    {
                        result = -212;
                    }
                    else
                    {
                        BufferPointer pointers = BufferPointer.Add(ref buffer, (int)pointerOffset);
                        BufferCursor cursor = BufferCursor.FromPointer(ref pointers);
                        for (uint i = 0u; i < root.GetPair().Second; i++)
                        {
                            result = ReadExtentBlocks(volume, SwapUInt64(cursor[(int)i]), runs, ref count);
                            if (result != 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (BufferPointer.AreNotEqual(buffer, null))
            {
                ReleaseBuffer(buffer);
            }
            return result;
        }

        public static int OpenStream(BlockHeader volume, SegmentHeader stream, ulong node)
        {
            uint groupIndex = 0u, blockIndex = 0u, slotIndex = 0u;
            RecordView5 record = new RecordView5();
            SplitInodeNumber(node, volume.Method, volume.Flags, ref groupIndex, ref blockIndex, ref slotIndex);
            long offset = volume.Size * 512L + (long)volume.Attributes * (long)volume.Checksum * groupIndex + (long)volume.Checksum * (long)blockIndex + (long)volume.Version * (long)slotIndex;
            BufferPointer recordBuffer = RecordView5.ToBuffer(RecordView5.Identity(record));
            int result = ReadFromDriver(volume.Info, offset, RecordView5.Size(), recordBuffer);
            if (result == 0)
            {
                RecordHandle6 handle = RecordHandle6.FromRecord(RecordView5.Identity(record));
                CopyBranchNode(RecordRef3.FromRecord(RecordView5.Identity(record)), handle);
                if (record.FirstWord != 0x494E)
                {
                    result = -212;
                }
                else
                {
                    stream.Extra = CreateBuffer(volume.Checksum);
                    if (BufferPointer.AreEqual(stream.Extra, null))
                    {
                        result = -205;
                    }
                    else
                    {
                        SegmentList runs = default(SegmentList);
                        uint count = 0u;
                        if ((record.SecondWord & 0xF000) == 0x8000)
                        {
                            if (record.Kind == 2)
                            {
                                result = CollectNodeRunsAt(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), SegmentList.FromBoxed(null), ref count);
                                if (result == 0)
                                {
                                    runs = new SegmentList(new ExtentEntry[(int)count], 0);
                                    if (SegmentList.IsSameListBoxed(runs, null))
                                    {
                                        result = -205;
                                    }
                                    else
                                    {
                                        count = 0u;
                                        result = CollectNodeRunsAt(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), runs, ref count);
                                        if (result != 0)
                                        {
                                            ReleaseObject(runs);
                                        }
                                    }
                                }
                            }
                            else if (record.Kind == 3)
                            {
                                result = ReadIndirectBlocks(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), SegmentList.FromBoxed(null), ref count);
                                if (result == 0)
                                {
                                    runs = new SegmentList(new ExtentEntry[(int)count], 0);
                                    if (SegmentList.IsSameListBoxed(runs, null))
                                    {
                                        result = -205;
                                    }
                                    else
                                    {
                                        count = 0u;
                                        result = ReadIndirectBlocks(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), runs, ref count);
                                        if (result != 0)
                                        {
                                            ReleaseObject(runs);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                result = -212;
                            }
                            if (result == 0)
                            {
                                result = ReadRunBlock(volume, runs, count, 0ul, stream.Extra);
                                if (result != 0)
                                {
                                    ReleaseObject(runs);
                                }
                                else
                                {
                                    stream.Segments = runs;
                                    stream.Size = count;
                                    stream.Checksum = 0u;
                                    stream.Attributes = 0u;
                                }
                            }
                        }
                        else if ((record.SecondWord & 0xF000) == 0xA000)
                        {
                            if (record.Stamp > 1024ul)
                            {
                                result = -212;
                            }
                            else if (record.Kind == 1)
                            {
                                result = ReadFromDriver(volume.Info, offset + InodeCoreSize(volume), (uint)record.Stamp, stream.Extra);
                                if (result == 0)
                                {
                                    stream.Segments = SegmentList.FromBoxed(null);
                                    stream.Size = 0u;
                                    stream.Checksum = 0u;
                                    stream.Attributes = 0u;
                                }
                            }
                            else if (record.Kind == 2)
                            {
                                result = CollectNodeRunsAt(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), SegmentList.FromBoxed(null), ref count);
                                if (result == 0)
                                {
                                    runs = new SegmentList(new ExtentEntry[(int)count], 0);
                                    if (SegmentList.IsSameListBoxed(runs, null))
                                    {
                                        result = -205;
                                    }
                                    else
                                    {
                                        count = 0u;
                                        result = CollectNodeRunsAt(volume, offset, RecordRef3.FromRecord(RecordView5.Identity(record)), runs, ref count);
                                        if (result != 0)
                                        {
                                            ReleaseObject(runs);
                                        }
                                        else
                                        {
                                            result = ReadRunBlock(volume, runs, count, 0ul, stream.Extra);
                                            if (result != 0)
                                            {
                                                ReleaseObject(runs);
                                            }
                                            else
                                            {
                                                stream.Segments = runs;
                                                stream.Size = count;
                                                stream.Checksum = 0u;
                                                stream.Attributes = 0u;
                                            }
                                        }
                                    }
                                }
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
                        if (result == 0)
                        {
                            stream.Method = 0u;
                            stream.Stamp = record.Stamp;
                        }
                    }
                }
            }
            if (result != 0 && BufferPointer.AreNotEqual(stream.Extra, null))
            {
                ReleaseBuffer(stream.Extra);
                stream.Extra = BufferPointer.FromValue(null);
            }
            return result;
        }

        /// <summary>
        /// Moves the stream to the next block of the file (Attributes counts file blocks) and
        /// loads it into Extra.
        /// </summary>
        public static int AdvanceCursor(BlockHeader volume, SegmentHeader stream)
        {
            stream.Attributes = stream.Attributes + 1u;
            int result = ReadRunBlock(volume, stream.Segments, stream.Size, stream.Attributes, stream.Extra);
            if (result != 0)
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Reads file block fileBlock through the first count extents of runs. A block that no
        /// extent maps (a hole, or the tail past the last extent) reads as zeros.
        /// </summary>
        public static int ReadRunBlock(BlockHeader volume, SegmentList runs, uint count, ulong fileBlock, BufferPointer buffer)
        {
            for (uint index = 0u; index < count; index++)
            {
                ExtentEntry run = runs.Items[runs.Start + (int)index];
                if (fileBlock >= run.Offset && fileBlock - run.Offset < run.BlockCount)
                {
                    return ReadNodeBlock(volume, run.StartBlock + (fileBlock - run.Offset), buffer);
                }
            }
            BufferPointer.Fill(buffer, 0, (int)volume.Checksum);
            return 0;
        }

        public static int ReadStreamData(BlockHeader volume, SegmentHeader stream, uint length, BufferPointer destination)
        {
            while (true)
            {
                uint chunk;
                if (stream.Method + length > volume.Checksum)
                {
                    chunk = volume.Checksum - stream.Method;
                }
                else
                {
                    chunk = length;
                }
                BufferPointer source = BufferPointer.Add(ref stream.Extra, (int)stream.Method);
                BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source);
                BufferPointer.CopyFromBytes(ref sourceBytes, ref destination, (int)chunk);
                length = length - chunk;
                destination = BufferPointer.Add(ref destination, (int)chunk);
                stream.Method = stream.Method + chunk;
                if (length == 0u)
                {
                    return 0;
                }
                if (stream.Method == volume.Checksum)
                {
                    int result = AdvanceCursor(volume, stream);
                    if (result != 0)
                    {
                        return result;
                    }
                    stream.Method = 0u;
                }
            }
        }
    }
}
