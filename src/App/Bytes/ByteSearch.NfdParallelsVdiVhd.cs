using System;
using System.IO;
using Buffers;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        public static void ReleaseImageHandle(Joiner file)
        {
            ResetFlatImage(FileState.Identity(file.State));
        }

        public static void ReleaseImageStream(Joiner file)
        {
            FileStream fm;
            fm = GetFlatStream(FileState.Identity(file.State));
            if (fm != null)
            {
                CloseStream(fm);
            }
            ReleaseImageHandle(file);
        }

        public static int MountFloppyImage(Joiner file, BytePointer filepath, byte mode)
        {
            FileStream fm = null;
            int ret = MountFloppyImageChecked(file, filepath, mode, ref fm);
            if (ret != 0)
            {
                if (fm != null)
                {
                    CloseStream(fm);
                    fm = null;
                }
                ReleaseImageStream(file);
            }
            return ret;
        }

        private static int MountFloppyImageChecked(Joiner file, BytePointer filepath, byte mode, ref FileStream fm)
        {
            long filesize = 0;
            MediumRecord r = new MediumRecord();
            DiskGeometry2 info = default(DiskGeometry2);

            if (TryOpenFile(filepath, mode, ref fm) == 0)
            {
                return -201;
            }

            BufferPointer temp = MediumRecord.GetBuffer(MediumRecord.Identity(r));
            if (TryReadBlock(fm, 0L, MediumRecord.RecordSize(), temp) == 0)
            {
                return -202;
            }

            BytePointer fat16DiskInfo = BytePointer.FromString("T98FDDIMAGE.R1\0");
            BufferPointer header = r.Header;
            BytePointer headerBytes = BufferPointer.ToBytePointer(ref header);
            if (BytePointer.Compare(ref headerBytes, ref fat16DiskInfo, 15) != 0)
            {
                return -206;
            }

            if (r.Kind != 2)
            {
                return -206;
            }

            if (TryGetLength(fm, ref filesize) == 0)
            {
                return -204;
            }

            long realFileSize;
            realFileSize = filesize - r.Count;

            if (realFileSize == 655360)
            {
                info.TotalSectors = 1280;
                info.SectorsPerTrack = 8;
                info.SectorSize = 512;
            }
            else if (realFileSize == 737280)
            {
                info.TotalSectors = 1440;
                info.SectorsPerTrack = 9;
                info.SectorSize = 512;
            }
            else if (realFileSize == 1228800)
            {
                info.TotalSectors = 2400;
                info.SectorsPerTrack = 15;
                info.SectorSize = 512;
            }
            else if (realFileSize == 1261568)
            {
                info.TotalSectors = 1232;
                info.SectorsPerTrack = 8;
                info.SectorSize = 1024;
            }
            else if (realFileSize == 1474560)
            {
                info.TotalSectors = 2880;
                info.SectorsPerTrack = 18;
                info.SectorSize = 512;
            }
            else if (realFileSize == 2949120)
            {
                info.TotalSectors = 5760;
                info.SectorsPerTrack = 36;
                info.SectorSize = 512;
            }
            else
            {
                return -206;
            }
            info.Heads = 2;

            AttachFlatStream(FileState.Identity(file.State), fm, r.Count, ref info);
            return 0;
        }

        public static void ReadImageGeometry(Joiner file, ref DiskGeometry2 info)
        {
            GetFlatGeometry(FileState.Identity(file.State), ref info);
        }

        public static int ReadImageBytes(Joiner file, long off, uint size, BufferPointer buf)
        {
            return ReadFlatBlock(FileState.Identity(file.State), off, size, buf);
        }

        public static Reader CreateImageState()
        {
            return new Reader();
        }

        public static void ResetImageState(Reader state)
        {
            state.Geometry.TotalSectors = 0u;
            state.Geometry.Heads = 0u;
            state.Geometry.SectorsPerTrack = 0u;
            state.Geometry.SectorSize = 0u;
            state.Stream = null;
            UIntPointer emptyTable = UIntPointer.FromValue(null);
            state.Table = emptyTable;
        }

        public static void DisposeImageState(Reader state)
        {
            if (state.Stream != null)
            {
                CloseStream(state.Stream);
            }
            if (UIntPointer.AreNotEqual(state.Table, null))
            {
                ReleaseObject(state.Table);
            }
            ResetImageState(state);
        }

        public static int MountImageIntoState(Reader state, BytePointer filepath, byte mode)
        {
            int ret = MountImageIntoStateChecked(state, filepath, mode);
            if (ret != 0)
            {
                DisposeImageState(state);
            }
            return ret;
        }

        private static int MountImageIntoStateChecked(Reader state, BytePointer filepath, byte mode)
        {
            long filesize = 0;
            SmallRecord2 x = new SmallRecord2();
            BytePointer signature = BytePointer.FromString("WithoutFreeSpace");

            if (TryOpenFile(filepath, mode, ref state.Stream) == 0)
            {
                return -201;
            }

            BufferPointer temp = SmallRecord2.GetBuffer(SmallRecord2.Identity(x));
            if (TryReadBlock(state.Stream, 0L, SmallRecord2.RecordSize(), temp) == 0)
            {
                return -202;
            }

            for (uint i = 0u; i < 16u; i++)
            {
                BufferPointer header = x.Header;
                if (header[(int)i] != signature[(int)i])
                {
                    return -206;
                }
            }

            if (TryGetLength(state.Stream, ref filesize) == 0)
            {
                return -204;
            }

            if (x.Value4 > uint.MaxValue / 4u)
            {
                return -206;
            }

            long dataOffset = (((long)x.Value4 * 4L + 65L) / 512L + 1L) * 512L;
            if (filesize < dataOffset)
            {
                return -206;
            }

            BufferPointer table = CreateBuffer(x.Value4 * 4u);
            state.Table = UIntPointer.FromBufferPointer(ref table);
            if (UIntPointer.AreEqual(state.Table, null))
            {
                return -205;
            }

            BufferPointer tableBytes = UIntPointer.ToBufferPointer(ref state.Table);
            if (TryReadBlock(state.Stream, 64L, x.Value4 * 4u, tableBytes) == 0)
            {
                return -202;
            }

            uint usedBlocks = 0u;
            for (uint i = 0u; i < x.Value4; i++)
            {
                if (state.Table[(int)i] != 0u)
                {
                    usedBlocks = usedBlocks + 1u;
                }
            }

            if (dataOffset + (long)((ulong)x.Value3 * (ulong)usedBlocks * 512ul) != filesize)
            {
                return -206;
            }

            state.Geometry.TotalSectors = x.Value3 * x.Value1 * x.Value2;
            state.Geometry.Heads = x.Value1;
            state.Geometry.SectorsPerTrack = x.Value3;
            state.Geometry.SectorSize = 512u;
            state.BlockSize = x.Value3 * 512u;
            state.Count = x.Value4;
            return 0;
        }

        public static void GetStateGeometry(Reader state, ref DiskGeometry2 info)
        {
            info = state.Geometry;
        }

        public static int ReadStateBytes(Reader state, long off, uint size, BufferPointer buf)
        {
            ClusterRange r = default(ClusterRange);

            if (off + size > (long)((ulong)state.Geometry.TotalSectors * (ulong)state.Geometry.SectorSize))
            {
                return -207;
            }

            for (InitChunkCursor(ref r, state.BlockSize, (ulong)off, size); HasChunkRemaining(ref r) != 0; AdvanceChunkCursor(ref r))
            {
                if (state.Table[(int)r.ChunkIndex] == 0u)
                {
                    for (uint i = 0u; i < r.ChunkLength; i++)
                    {
                        buf[(int)i] = 0;
                    }
                }
                else if (TryReadBlock(state.Stream, state.Table[(int)r.ChunkIndex] * 512L + r.ChunkOffset, r.ChunkLength, buf) == 0)
                {
                    return -202;
                }
                buf = BufferPointer.Add(ref buf, (int)r.ChunkLength);
            }
            return 0;
        }

        public static Decoder CreateLayeredState()
        {
            return new Decoder();
        }

        public static void ResetLayeredState(Decoder state)
        {
            state.Geometry.TotalSectors = 0u;
            state.Geometry.Heads = 0u;
            state.Geometry.SectorsPerTrack = 0u;
            state.Geometry.SectorSize = 0u;
            state.Stream = null;
            UIntPointer emptyTable = UIntPointer.FromValue(null);
            state.Table = emptyTable;
            state.BlockStride = 0u;
            state.Parent = null;
        }

        public static void DisposeLayeredState(Decoder state)
        {
            if (state.Stream != null)
            {
                CloseStream(state.Stream);
            }
            if (UIntPointer.AreNotEqual(state.Table, null))
            {
                ReleaseObject(state.Table);
            }
            if (state.Parent != null)
            {
                DisposeLayeredState(state.Parent);
                ReleaseObject(state.Parent);
            }
            ResetLayeredState(state);
        }

        public static int OpenLayeredImage(Decoder state, BytePointer filepath, byte mode)
        {
            ElementSpan parentPaths = ElementSpan.Unbox(null);
            return OpenImageLayer(state, filepath, mode, 0u, parentPaths);
        }

        public static int OpenImageLayer(Decoder state, BytePointer filepath, byte mode, uint number, ElementSpan parentPaths)
        {
            int ret = OpenImageLayerChecked(state, filepath, mode, number, parentPaths);
            if (ret != 0)
            {
                DisposeLayeredState(state);
            }
            return ret;
        }

        private static int OpenImageLayerChecked(Decoder state, BytePointer filepath, byte mode, uint number, ElementSpan parentPaths)
        {
            long filesize = 0;
            DmaDescriptor entry = default(DmaDescriptor);
            int ret;

            if (TryOpenFile(filepath, mode, ref state.Stream) == 0)
            {
                return -201;
            }

            if (TryGetLength(state.Stream, ref filesize) == 0)
            {
                return -204;
            }

            if (filesize < ChannelConfig.ByteSize())
            {
                return -206;
            }

            BufferPointer.Fill(ChannelConfig.GetBytes(ChannelConfig.Wrap(state.Channel)), 0, (int)ChannelConfig.ByteSize());
            BufferPointer temp = ChannelConfig.GetBytes(ChannelConfig.Wrap(state.Channel));

            if (TryReadBlock(state.Stream, 0L, ChannelConfig.ByteSize(), temp) == 0)
            {
                return -202;
            }

            if (state.Channel.Mode != 0xBEDA107Fu)
            {
                return -206;
            }
            if (state.Channel.Threshold != 0x00010001u)
            {
                return -206;
            }
            if (state.Channel.Limit != 0x180u && state.Channel.Limit != 0x190u)
            {
                return -206;
            }

            if (number == 0u)
            {
                if (state.Channel.Window != 1u && state.Channel.Window != 2u)
                {
                    return -206;
                }
            }
            else
            {
                if (state.Channel.Window != 1u && state.Channel.Window != 4u)
                {
                    return -206;
                }
            }

            if (state.Channel.Retry < ChannelConfig.ByteSize())
            {
                return -206;
            }

            if (state.Channel.Gain > uint.MaxValue / 4u)
            {
                return -206;
            }

            if ((ulong)state.Channel.Timeout < (ulong)state.Channel.Retry + (ulong)state.Channel.Gain * 4ul)
            {
                return -206;
            }

            if ((ulong)state.Channel.Retry + (ulong)state.Channel.Gain * 4ul > (ulong)filesize)
            {
                return -206;
            }

            BufferPointer table = CreateBuffer(state.Channel.Gain * 4u);
            state.Table = UIntPointer.FromBufferPointer(ref table);
            if (UIntPointer.AreEqual(state.Table, null))
            {
                return -205;
            }

            BufferPointer tableBytes = UIntPointer.ToBufferPointer(ref state.Table);
            if (TryReadBlock(state.Stream, state.Channel.Retry, state.Channel.Gain * 4u, tableBytes) == 0)
            {
                return -202;
            }

            state.Geometry.TotalSectors = (uint)DivideRoundUpInt64((long)state.Channel.Token, 512L);

            state.Channel.ReadEntry(ref entry);
            if (entry.Size == 0u)
            {
                state.Geometry.Heads = 16u;
            }
            else
            {
                state.Geometry.Heads = entry.Size;
            }

            state.Channel.ReadEntry(ref entry);
            if (entry.SourceAddress == 0u)
            {
                state.Geometry.SectorsPerTrack = 63u;
            }
            else
            {
                state.Geometry.SectorsPerTrack = entry.SourceAddress;
            }

            state.Geometry.SectorSize = 512u;

            state.BlockStride = state.Channel.Weight + state.Channel.Depth;
            if ((long)(state.Channel.Timeout + (ulong)state.BlockStride * (ulong)state.Channel.Bias) != filesize)
            {
                return -206;
            }

            if (number == 0u)
            {
                state.Parent = null;
                return 0;
            }

            state.Parent = CreateLayeredState();
            if (state.Parent == null)
            {
                return -205;
            }
            ResetLayeredState(state.Parent);

            ElementSpan nextPaths = ElementSpan.Skip(ref parentPaths, 1);
            ret = OpenImageLayer(state.Parent, parentPaths.Items[parentPaths.Index], 1, number - 1u, nextPaths);
            if (ret != 0)
            {
                ReleaseObject(state.Parent);
                state.Parent = null;
                return ret;
            }
            return 0;
        }

        public static void GetLayerGeometry(Decoder state, ref DiskGeometry2 info)
        {
            info = state.Geometry;
        }

        public static int ReadLayerBytes(Decoder state, long off, uint size, BufferPointer buf)
        {
            ClusterRange r = default(ClusterRange);

            if (off + size > (long)((ulong)state.Geometry.TotalSectors * (ulong)state.Geometry.SectorSize))
            {
                return -207;
            }

            for (InitChunkCursor(ref r, state.Channel.Weight, (ulong)off, size); HasChunkRemaining(ref r) != 0; AdvanceChunkCursor(ref r))
            {
                int ret = ReadLayerBlock(state, r.ChunkIndex, r.ChunkOffset, r.ChunkLength, buf);
                if (ret != 0)
                {
                    return ret;
                }
                buf = BufferPointer.Add(ref buf, (int)r.ChunkLength);
            }
            return 0;
        }

        public static int ReadLayerBlock(Decoder state, uint block, uint offset, uint length, BufferPointer buf)
        {
            if (state.Table[(int)block] >= 0xFFFFFFFEu)
            {
                if (state.Parent == null)
                {
                    BufferPointer.Fill(buf, 0, (int)length);
                }
                else
                {
                    long parentOffset = (long)state.Channel.Weight * block + offset;
                    int ret = ReadLayerBytes(state.Parent, parentOffset, length, buf);
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
            }
            else
            {
                long position = state.Channel.Timeout + (long)state.BlockStride * state.Table[(int)block] + state.Channel.Depth + offset;
                if (TryReadBlock(state.Stream, position, length, buf) == 0)
                {
                    return -202;
                }
            }
            return 0;
        }

        public static void CopySourceEntryToTarget(DescriptorRef source, DescriptorArray target)
        {
            DescriptorRef targetRef = DescriptorRef.Convert(target);
            if (DescriptorRef.IsNotEqual(source, targetRef))
            {
                DescriptorArray.ExtractBlock(target).CopyFrom(DescriptorRef.ExtractBlock(source));
            }
            target.GetBlock().Flags = ReadUInt32LittleEndian(source.GetBlock().Flags);
            target.GetBlock().Size = ReadUInt32LittleEndian(source.GetBlock().Size);
            target.GetBlock().SourceAddress = ReadUInt32LittleEndian(source.GetBlock().SourceAddress);
            target.GetBlock().TargetAddress = ReadUInt32LittleEndian(source.GetBlock().TargetAddress);
        }

        public static void CopyEntryIfChanged(DescriptorRef source, DescriptorArray target)
        {
            DescriptorRef targetRef = DescriptorRef.Convert(target);
            if (DescriptorRef.IsNotEqual(source, targetRef))
            {
                DescriptorArray.ExtractBlock(target).CopyFrom(DescriptorRef.ExtractBlock(source));
            }
            CopySourceEntryToTarget(source, target);
        }

        public static void CopyRecordToTarget(ChannelRef source, ChannelArray target)
        {
            ChannelRef targetRef = ChannelRef.Convert(target);
            if (ChannelRef.IsNotEqual(source, targetRef))
            {
                ChannelArray.ExtractRecord(target).CopyFrom(ChannelRef.ExtractRecord(source));
            }
            target.GetRecord().Mode = ReadUInt32LittleEndian(source.GetRecord().Mode);
            target.GetRecord().Threshold = ReadUInt32LittleEndian(source.GetRecord().Threshold);
            target.GetRecord().Limit = ReadUInt32LittleEndian(source.GetRecord().Limit);
            target.GetRecord().Window = ReadUInt32LittleEndian(source.GetRecord().Window);
            target.GetRecord().Period = ReadUInt32LittleEndian(source.GetRecord().Period);
            target.GetRecord().Retry = ReadUInt32LittleEndian(source.GetRecord().Retry);
            target.GetRecord().Timeout = ReadUInt32LittleEndian(source.GetRecord().Timeout);

            DmaDescriptor targetEntry = default(DmaDescriptor);
            target.GetRecord().ReadEntry(ref targetEntry);
            DescriptorArray targetEntries = DescriptorArray.Convert(DmaDescriptor.Wrap(targetEntry));
            DmaDescriptor sourceEntry = default(DmaDescriptor);
            source.GetRecord().ReadEntry(ref sourceEntry);
            CopySourceEntryToTarget(DescriptorRef.Convert(DmaDescriptor.Wrap(sourceEntry)), targetEntries);

            target.GetRecord().Priority = ReadUInt32LittleEndian(source.GetRecord().Priority);
            target.GetRecord().Token = ReadUInt64LittleEndian(source.GetRecord().Token);
            target.GetRecord().Weight = ReadUInt32LittleEndian(source.GetRecord().Weight);
            target.GetRecord().Depth = ReadUInt32LittleEndian(source.GetRecord().Depth);
            target.GetRecord().Gain = ReadUInt32LittleEndian(source.GetRecord().Gain);
            target.GetRecord().Bias = ReadUInt32LittleEndian(source.GetRecord().Bias);

            DmaDescriptor targetRecord = default(DmaDescriptor);
            target.GetRecord().ReadRecord(ref targetRecord);
            DescriptorArray targetRecords = DescriptorArray.Convert(DmaDescriptor.Wrap(targetRecord));
            DmaDescriptor sourceRecord = default(DmaDescriptor);
            source.GetRecord().ReadRecord(ref sourceRecord);
            CopySourceEntryToTarget(DescriptorRef.Convert(DmaDescriptor.Wrap(sourceRecord)), targetRecords);
        }

        public static void CopyRecordIfChanged(ChannelRef source, ChannelArray target)
        {
            ChannelRef targetRef = ChannelRef.Convert(target);
            if (ChannelRef.IsNotEqual(source, targetRef))
            {
                ChannelArray.ExtractRecord(target).CopyFrom(ChannelRef.ExtractRecord(source));
            }
            CopyRecordToTarget(source, target);
        }

        public static Packer CreateExtendedState()
        {
            return new Packer();
        }

        public static void ResetExtendedState(Packer state)
        {
            state.Geometry.TotalSectors = 0u;
            state.Geometry.Heads = 0u;
            state.Geometry.SectorsPerTrack = 0u;
            state.Geometry.SectorSize = 0u;
            state.Stream = null;
            UIntPointer emptyTable = UIntPointer.FromValue(null);
            state.Table = emptyTable;
            state.CurrentBlock = 0u;
            BufferPointer emptyCache = BufferPointer.FromValue(null);
            state.Buffer = emptyCache;
            state.BlockSize = 0u;
            state.SectorsPerBlock = 0u;
            state.BlockCount = 0u;
            state.DataOffset = 0ul;
            state.DataLength = 0ul;
            state.Reserved = 0u;
            state.HeaderLength = 0u;
            state.Flag = 0;
            state.TagInfo = null;
        }

        public static void DisposeExtendedState(Packer state)
        {
            if (state.Stream != null)
            {
                CloseStream(state.Stream);
            }
            if (UIntPointer.AreNotEqual(state.Table, null))
            {
                ReleaseObject(state.Table);
            }
            if (BufferPointer.AreNotEqual(state.Buffer, null))
            {
                ReleaseBuffer(state.Buffer);
            }
            if (state.TagInfo != null)
            {
                CloseDriver(state.TagInfo);
                ReleaseObject(state.TagInfo);
            }
            ResetExtendedState(state);
        }

        public static int OpenExtendedImage(Packer state, BytePointer filepath, byte mode)
        {
            BufferPointer parentPathOut = BufferPointer.FromValue(null);
            return OpenExtendedImageCore(state, filepath, mode, parentPathOut, 0u, 0u);
        }

        public static int OpenExtendedImageWithSize(Packer state, BytePointer filepath, byte mode, uint parentMode)
        {
            BufferPointer parentPathOut = BufferPointer.FromValue(null);
            return OpenExtendedImageCore(state, filepath, mode, parentPathOut, 0u, parentMode);
        }

        public static int OpenExtendedImageCore(Packer state, BytePointer filepath, byte mode, BufferPointer parentPathOut, uint parentPathCapacity, uint parentMode)
        {
            int ret = OpenExtendedImageChecked(state, filepath, mode, parentPathOut, parentPathCapacity, parentMode);
            if (ret != 0)
            {
                DisposeExtendedState(state);
            }
            return ret;
        }

        private static int OpenExtendedImageChecked(Packer state, BytePointer filepath, byte mode, BufferPointer parentPathOut, uint parentPathCapacity, uint parentMode)
        {
            long filesize = 0;
            RegisterWord reg = default(RegisterWord);
            HeaderRecord3 locator = default(HeaderRecord3);
            BufferPointer parentPath = new BufferPointer(260u);
            ControlBlock4 headerCopy = new ControlBlock4();
            ExtendedBlock dynamicHeader = new ExtendedBlock();
            int ret;

            if (TryOpenFile(filepath, mode, ref state.Stream) == 0)
            {
                return -201;
            }

            if (TryGetLength(state.Stream, ref filesize) == 0)
            {
                return -204;
            }

            if (filesize < (long)(ControlBlock4.ByteSize() * 2u + ExtendedBlock.ByteSize() - 1u))
            {
                return -206;
            }

            uint footerSize = (uint)(filesize % 512L);
            if (footerSize == 0u)
            {
                footerSize = 512u;
            }
            else if (footerSize != 511u)
            {
                return -206;
            }

            BufferPointer.Fill(ControlBlock4.GetBytes(ControlBlock4.Wrap(state.Control)), 0, (int)ControlBlock4.ByteSize());
            BufferPointer footerBytes = ControlBlock4.GetBytes(ControlBlock4.Wrap(state.Control));
            if (TryReadBlock(state.Stream, filesize - footerSize, footerSize, footerBytes) == 0)
            {
                return -202;
            }

            BufferPointer.Fill(ControlBlock4.GetBytes(ControlBlock4.Wrap(headerCopy)), 0, (int)ControlBlock4.ByteSize());
            BufferPointer headerCopyBytes = ControlBlock4.GetBytes(ControlBlock4.Wrap(headerCopy));
            if (TryReadBlock(state.Stream, 0L, footerSize, headerCopyBytes) == 0)
            {
                return -202;
            }

            BytePointer copyData = ControlBlock4.GetBytes(ControlBlock4.Wrap(headerCopy));
            BytePointer footerData = ControlBlock4.GetBytes(ControlBlock4.Wrap(state.Control));
            if (BytePointer.Compare(ref footerData, ref copyData, 64) != 0)
            {
                return -206;
            }

            uint checksum = SumBytes(ControlBlock4.GetBytes(ControlBlock4.Wrap(state.Control)), footerSize);
            state.Control.ReadRegister(ref reg);
            UIntPointer checksumField = RegisterWord.GetRegister(reg);
            BufferCursor2 checksumCursor = UIntPointer.ToSegment(ref checksumField);
            BytePointer checksumBytes = BufferCursor2.ToSpan(ref checksumCursor);
            checksum = checksum - SumBytes(checksumBytes, 4u);
            checksum = ~checksum;
            CopyHeader(ControlBlock4.Wrap(state.Control), ControlBlock4.Wrap(state.Control));

            state.Control.ReadRegister(ref reg);
            if (RegisterWord.GetValue(reg) != 0u)
            {
                state.Control.ReadRegister(ref reg);
                if (checksum != RegisterWord.GetValue(reg))
                {
                    return -206;
                }
            }

            if (state.Control.Size != 0x00010000u)
            {
                return -206;
            }
            if (state.Control.Crc == 2u)
            {
                return -206;
            }
            if (state.Control.Crc != 3u && state.Control.Crc != 4u)
            {
                return -206;
            }
            if (state.Control.Timestamp == ulong.MaxValue)
            {
                return -206;
            }

            BufferPointer footerReserved = state.Control.Footer;
            if (IsRangeZero(BufferPointer.ToBytePointer(ref footerReserved), 427u) == 0)
            {
                return -206;
            }

            BufferPointer dynamicBytes = ExtendedBlock.GetBytes(ExtendedBlock.Wrap(dynamicHeader));
            if (TryReadBlock(state.Stream, (long)state.Control.Timestamp, ExtendedBlock.ByteSize(), dynamicBytes) == 0)
            {
                return -202;
            }

            checksum = SumBytes(ExtendedBlock.GetBytes(ExtendedBlock.Wrap(dynamicHeader)), ExtendedBlock.ByteSize());
            dynamicHeader.ReadRegister(ref reg);
            UIntPointer dynamicChecksumField = RegisterWord.GetRegister(reg);
            BufferCursor2 dynamicChecksumCursor = UIntPointer.ToSegment(ref dynamicChecksumField);
            BytePointer dynamicChecksumBytes = BufferCursor2.ToSpan(ref dynamicChecksumCursor);
            checksum = checksum - SumBytes(dynamicChecksumBytes, 4u);
            checksum = ~checksum;
            CopyHeaderFlags(ExtendedBlock.Wrap(dynamicHeader), ExtendedBlock.Wrap(dynamicHeader));

            dynamicHeader.ReadRegister(ref reg);
            if (checksum != RegisterWord.GetValue(reg))
            {
                return -206;
            }

            BytePointer cookie = BytePointer.FromString("cxsparse");
            BufferPointer preamble = dynamicHeader.Preamble;
            BytePointer preambleBytes = BufferPointer.ToBytePointer(ref preamble);
            if (BytePointer.Compare(ref preambleBytes, ref cookie, 8) != 0)
            {
                return -206;
            }
            if (dynamicHeader.Counter != ulong.MaxValue)
            {
                return -206;
            }
            if (dynamicHeader.Version != 0x00010000u)
            {
                return -206;
            }
            if (IsPowerOfTwo(dynamicHeader.Index) == 0)
            {
                return -206;
            }
            if (dynamicHeader.Index < 512u)
            {
                return -206;
            }
            if (dynamicHeader.Status != 0u)
            {
                return -206;
            }

            if (state.Control.Crc == 4u && parentMode != 2u)
            {
                for (uint i = 0u; i < 8u; i++)
                {
                    dynamicHeader.ReadBank(ref locator, (int)i);
                    switch (locator.Id)
                    {
                        case 0:
                        case 1466511986:
                        case 1466511979:
                        case 1462923893:
                        case 1462922101:
                        case 1298228000:
                        case 1298228056:
                            dynamicHeader.ReadBank(ref locator, (int)i);
                            if (locator.Flags != 0u)
                            {
                                return -206;
                            }
                            break;
                        default:
                            return -206;
                    }
                }
            }

            BufferPointer trailer = dynamicHeader.Trailer;
            if (IsRangeZero(BufferPointer.ToBytePointer(ref trailer), 256u) == 0)
            {
                return -206;
            }

            state.Geometry.TotalSectors = (uint)state.Control.Port * (uint)state.Control.Code * state.Control.Kind;
            state.Geometry.Heads = state.Control.Code;
            state.Geometry.SectorsPerTrack = state.Control.Kind;
            state.Geometry.SectorSize = 512u;
            state.BlockSize = dynamicHeader.Index;
            state.SectorsPerBlock = state.BlockSize / 512u;
            if (state.Control.Nonce > 136899993600ul)
            {
                state.Geometry.TotalSectors = (uint)(state.Control.Nonce / 512ul);
            }

            state.BlockCount = (uint)DivideRoundUpInt64((long)state.Geometry.TotalSectors * (long)state.Geometry.SectorSize, state.BlockSize);
            if (state.BlockCount > dynamicHeader.Revision)
            {
                return -206;
            }

            if (state.BlockCount > uint.MaxValue / 4u)
            {
                return -206;
            }

            if ((ulong)dynamicHeader.Marker > (ulong)filesize || (ulong)state.BlockCount * 4ul > (ulong)filesize - (ulong)dynamicHeader.Marker)
            {
                return -206;
            }

            state.DataOffset = dynamicHeader.Marker;
            state.DataLength = (ulong)filesize - footerSize;
            state.Reserved = footerSize;

            BufferPointer table = CreateBuffer(state.BlockCount * 4u);
            state.Table = UIntPointer.FromBufferPointer(ref table);
            if (UIntPointer.AreEqual(state.Table, null))
            {
                return -205;
            }

            BufferPointer tableBytes = UIntPointer.ToBufferPointer(ref state.Table);
            if (TryReadBlock(state.Stream, (long)dynamicHeader.Marker, state.BlockCount * 4u, tableBytes) == 0)
            {
                return -202;
            }

            for (uint i = 0u; i < state.BlockCount; i++)
            {
                state.Table[(int)i] = SwapUInt32(state.Table[(int)i]);
            }

            if (BufferPointer.AreNotEqual(parentPathOut, null))
            {
                parentPathOut[0] = 0;
            }

            if (state.Control.Crc == 4u && parentMode != 2u)
            {
                ret = ValidateImageHeader(state.Stream, filepath, ExtendedBlock.Wrap(dynamicHeader), parentPath, 260u);
                if (ret != 0)
                {
                    if (ret == -201)
                    {
                        ret = -206;
                    }
                    return ret;
                }

                state.TagInfo = CreateDriver();
                if (state.TagInfo == null)
                {
                    return -205;
                }
                ResetDriver(state.TagInfo);

                BytePointer parentName = BufferPointer.ToBytePointer(ref parentPath);
                ret = ExecuteDefault(state.TagInfo, parentName, 1);
                if (ret != 0)
                {
                    ReleaseObject(state.TagInfo);
                    state.TagInfo = null;
                    if (parentMode != 1u)
                    {
                        return ret;
                    }
                }

                if (BufferPointer.AreNotEqual(parentPathOut, null))
                {
                    NativeString parentText = default(NativeString);
                    StringBuffer output = default(StringBuffer);
                    BytePointer parentBytes = BufferPointer.ToBytePointer(ref parentPath);
                    AssignBytes(ref parentText, parentBytes);
                    InitBuffer(ref output, parentPathOut, 0u, parentPathCapacity);
                    if (TryAppendSlice(ref output, ref parentText) == 0 || TryAppendNul(ref output) == 0)
                    {
                        if (state.TagInfo != null)
                        {
                            CloseDriver(state.TagInfo);
                            ReleaseObject(state.TagInfo);
                            state.TagInfo = null;
                        }
                        return -207;
                    }
                }
            }

            state.HeaderLength = DivideRoundUpUInt32(state.SectorsPerBlock, 8u);
            state.HeaderLength = DivideRoundUpUInt32(state.HeaderLength, 512u) * 512u;
            BufferPointer cache = CreateBuffer(state.HeaderLength);
            state.Buffer = cache;
            if (BufferPointer.AreEqual(state.Buffer, null))
            {
                return -205;
            }

            state.CurrentBlock = uint.MaxValue;
            if (state.Control.Crc == 3u)
            {
                state.Flag = 0;
            }
            else if (state.TagInfo == null)
            {
                state.Flag = 1;
            }
            else
            {
                state.Flag = 0;
            }
            return 0;
        }

        public static int ValidateImageHeader(FileStream stream, BytePointer filepath, ExtendedBlock header, BufferPointer parentPath, uint capacity)
        {
            HeaderRecord3 bank = default(HeaderRecord3);
            BufferPointer directoryStorage = new BufferPointer(260u);
            BufferPointer nameStorage = new BufferPointer(260u);
            NativeString source = default(NativeString);
            StringBuffer directory = default(StringBuffer);
            StringBuffer name = default(StringBuffer);
            StringBuffer output = default(StringBuffer);
            NativeString locator = default(NativeString);
            NativeString relative = default(NativeString);

            AssignBytes(ref source, filepath);
            InitBuffer(ref output, parentPath, 0u, capacity);
            InitBuffer(ref directory, directoryStorage, 0u, 260u);
            InitBuffer(ref name, nameStorage, 0u, 260u);

            for (uint i = 0u; i < 8u; i++)
            {
                header.ReadBank(ref bank, (int)i);
                HeaderRecord3 entry = HeaderRecord3.Duplicate(bank);
                if (entry.Id == 0u || entry.Id == 1298228000u || entry.Id == 1298228056u)
                {
                    continue;
                }
                if (NativeString.PlatformKind == 0u)
                {
                    if (entry.Id == 1462922101u || entry.Id == 1462923893u || entry.Id == 1466511979u || entry.Id == 1466511986u)
                    {
                        if (LoadVolumeHeader(stream, ref source, entry, ref output, ref directory, ref name) != 0)
                        {
                            continue;
                        }
                        if (PathExists(BufferPointer.ToBytePointer(ref parentPath)) != 0)
                        {
                            return 0;
                        }
                    }
                }
            }

            BytePointer separator = ResolveBytePointer(4u);
            BufferPointer extra = header.Extra;
            if (FindSequenceIndex(BufferPointer.ToBytePointer(ref extra), 256u, separator, ref locator.ByteLength, 4u) == 0)
            {
                return -206;
            }

            BufferPointer extraText = header.Extra;
            BytePointer extraBytes = BufferPointer.ToBytePointer(ref extraText);
            locator.Bytes = extraBytes;
            if (locator.ByteLength == uint.MaxValue)
            {
                locator.ByteLength = 256u;
            }

            directory.Length = 0u;
            if (CharOffsetLoose(ref locator, ref directory) == uint.MaxValue)
            {
                return -206;
            }

            GetBufferSlice(ref directory, ref relative);
            if (MatchForwardMode(ref relative) == 0)
            {
                return -206;
            }
            if (ResolveRelativePath(ref relative, ref source, ref name, ref output) == 0)
            {
                return -206;
            }
            if (TryAppendNul(ref output) == 0)
            {
                return -206;
            }
            return 0;
        }
    }
}
