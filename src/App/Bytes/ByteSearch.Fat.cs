using System;
using System.Linq;
using System.Threading.Tasks;
using Buffers;
namespace App.Bytes{
internal partial class ByteSearch {
    public static int LoadFat16Chain(SegmentInfo file, BlockRef2 ver, StatsBlock fsInfo, Tag @base, long offset)
    {
        uint clusterSize__ = (uint)(ver.GetControl().Checksum * fsInfo.End);
        BufferPointer fatPtr__ = CreateBuffer(clusterSize__);
        file.Buffer = ShortCursor.FromBuffer(ref fatPtr__);
        int rc__;
        if (ShortCursor.IsEqualBoxed(file.Buffer, null))
        {
            rc__ = -205;
        }
        else
        {
            BufferPointer ptr__ = ShortCursor.ToBuffer(ref file.Buffer);
            rc__ = ReadFromDriver(@base, offset + ((long)ver.GetControl().Checksum * (long)ver.GetControl().Length), clusterSize__, ptr__);
            if (rc__ == 0 && ver.GetControl().Kind >= 2)
            {
                BufferPointer ptr2___ = CreateBuffer(clusterSize__);
                ShortCursor ptr2__ = ShortCursor.FromBuffer(ref ptr2___);
                if (ShortCursor.IsEqualBoxed(ptr2__, null))
                {
                    rc__ = -205;
                }
                else
                {
                    for (uint i__ = 1; i__ < ver.GetControl().Kind; ++i__)
                    {
                        BufferPointer ptr2___2 = ShortCursor.ToBuffer(ref ptr2__);
                        rc__ = ReadFromDriver(@base, offset + (long)ver.GetControl().Checksum * (long)ver.GetControl().Length + (long)clusterSize__ * (long)i__, clusterSize__, ptr2___2);
                        if (rc__ != 0)
                        {
                            break;
                        }
                        BufferPointer ptr___ = ShortCursor.ToBuffer(ref file.Buffer);
                        BytePointer sptr__ = BufferPointer.ToBytePointer(ref ptr___);
                        BufferPointer ptr2__2 = ShortCursor.ToBuffer(ref ptr2__);
                        BytePointer sptr2__ = BufferPointer.ToBytePointer(ref ptr2__2);
                        if (BytePointer.Compare(ref sptr2__, ref sptr__, (int)clusterSize__) != 0)
                        {
                            rc__ = -212;
                            break;
                        }
                    }

                    ReleaseObject(ptr2__);
                }
            }

            if (rc__ == 0)
            {
                file.Bytes = (long)ver.GetControl().Checksum * (long)ver.GetControl().Length + (long)clusterSize__ * (long)ver.GetControl().Kind + (long)ver.GetControl().Checksum * (long)fsInfo.Start;
                file.Index = fsInfo.Reserved;
                file.Total = (uint)ver.GetControl().Checksum * (uint)ver.GetControl().Version;
                return 0;
            }
        }

        ReleaseOutputBuffer(file);
        return rc__;
    }

    public static byte IsFat16RangeUnused(SegmentInfo file, long offset, uint len)
    {
        ClusterRange ctx__;
        ctx__ = default(ClusterRange);
        byte rc__;
        if (offset < file.Bytes)
        {
            rc__ = 1;
        }
        else if (offset + (long)(ulong)len > file.Bytes + (long)((ulong)file.Total * (ulong)file.Index))
        {
            rc__ = 1;
        }
        else
        {
            offset -= file.Bytes;
            InitChunkCursor(ref ctx__, file.Total, (ulong)offset, len);
            rc__ = 0;
            while (HasChunkRemaining(ref ctx__) != 0)
            {
                if (IsFat16ClusterAllocated(file, ctx__.ChunkIndex) != 0)
                {
                    rc__ = 1;
                    break;
                }

                AdvanceChunkCursor(ref ctx__);
            }
        }

        return rc__;
    }

    public static byte IsFat16EntryFree(ushort cl)
    {
        byte rc__ = (byte)(cl == 0 ? 1 : 0);
        return rc__;
    }

    public static byte IsFat16ClusterAllocated(SegmentInfo file, uint ci)
    {
        ushort cl__ = file.Buffer[(int)ci + 2];
        byte rc__ = (byte)(IsFat16EntryFree(cl__) != 0 ? 0 : 1);
        return rc__;
    }

    public static uint GetFat16Entry(SegmentInfo file, uint ci)
    {
        uint cl__ = file.Buffer[(int)ci];
        return cl__;
    }

    public static byte IsFat16EndOfChain(uint cl)
    {
        byte rc__ = (byte)(cl >= 65528 ? 1 : 0);
        return rc__;
    }

    public static ExtentInfo CreateFat32Table()
    {
        ExtentInfo file__ = new ExtentInfo();
        return file__;
    }

    public static void ResetFat32Table(ExtentInfo file)
    {
        UIntPointer ptr__ = UIntPointer.FromValue(null);
        file.Extent = ptr__;
        file.Size = 0;
        file.Start = 0;
        file.Length = 0;
    }

    public static void ReleaseFat32Table(ExtentInfo file)
    {
        if (UIntPointer.AreNotEqual(file.Extent, null))
        {
            ReleaseObject(file.Extent);
        }

        ResetFat32Table(file);
    }

    public static int LoadFat32Chain(ExtentInfo file, BlockRef2 ver, StatsBlock fsInfo, Tag @base, long offset)
    {
        uint clusterSize__ = (uint)(ver.GetControl().Checksum * fsInfo.End);
        BufferPointer fatPtr__ = CreateBuffer(clusterSize__);
        file.Extent = UIntPointer.FromBufferPointer(ref fatPtr__);
        int rc__;
        if (UIntPointer.AreEqual(file.Extent, null))
        {
            rc__ = -205;
        }
        else
        {
            BufferPointer ptr__ = UIntPointer.ToBufferPointer(ref file.Extent);
            rc__ = ReadFromDriver(@base, offset + ((long)ver.GetControl().Checksum * (long)ver.GetControl().Length), clusterSize__, ptr__);
            if (rc__ == 0 && ver.GetControl().Kind >= 2)
            {
                BufferPointer ptr2___ = CreateBuffer(clusterSize__);
                UIntPointer ptr2__ = UIntPointer.FromBufferPointer(ref ptr2___);
                if (UIntPointer.AreEqual(ptr2__, null))
                {
                    rc__ = -205;
                }
                else
                {
                    for (uint i__ = 1; i__ < ver.GetControl().Kind; ++i__)
                    {
                        BufferPointer ptr2___2 = UIntPointer.ToBufferPointer(ref ptr2__);
                        rc__ = ReadFromDriver(@base, offset + (long)ver.GetControl().Checksum * (long)ver.GetControl().Length + (long)clusterSize__ * (long)i__, clusterSize__, ptr2___2);
                        if (rc__ != 0)
                        {
                            break;
                        }
                        BufferPointer ptr___ = UIntPointer.ToBufferPointer(ref file.Extent);
                        BytePointer sptr__ = BufferPointer.ToBytePointer(ref ptr___);
                        BufferPointer ptr2__2 = UIntPointer.ToBufferPointer(ref ptr2__);
                        BytePointer sptr2__ = BufferPointer.ToBytePointer(ref ptr2__2);
                        if (BytePointer.Compare(ref sptr2__, ref sptr__, (int)clusterSize__) != 0)
                        {
                            rc__ = -212;
                            break;
                        }
                    }

                    ReleaseObject(ptr2__);
                }
            }

            if (rc__ == 0)
            {
                file.Size = (long)ver.GetControl().Checksum * (long)ver.GetControl().Length + (long)clusterSize__ * (long)ver.GetControl().Kind + (long)ver.GetControl().Checksum * (long)fsInfo.Start;
                file.Start = fsInfo.Reserved;
                file.Length = (uint)ver.GetControl().Checksum * (uint)ver.GetControl().Version;
                return 0;
            }
        }

        ReleaseFat32Table(file);
        return rc__;
    }

    public static byte IsFat32RangeUnused(ExtentInfo file, long offset, uint len)
    {
        ClusterRange ctx__;
        ctx__ = default(ClusterRange);
        byte rc__;
        if (offset < file.Size)
        {
            rc__ = 1;
        }
        else if (offset + (long)(ulong)len > file.Size + (long)((ulong)file.Length * (ulong)file.Start))
        {
            rc__ = 1;
        }
        else
        {
            offset -= file.Size;
            InitChunkCursor(ref ctx__, file.Length, (ulong)offset, len);
            rc__ = 0;
            while (HasChunkRemaining(ref ctx__) != 0)
            {
                if (IsFat32ClusterAllocated(file, ctx__.ChunkIndex) != 0)
                {
                    rc__ = 1;
                    break;
                }

                AdvanceChunkCursor(ref ctx__);
            }
        }

        return rc__;
    }

    public static byte IsFat32EntryFree(uint cl)
    {
        byte rc__ = (byte)((cl & 268435455U) == 0U ? 1 : 0);
        return rc__;
    }

    public static byte IsFat32ClusterAllocated(ExtentInfo file, uint ci)
    {
        uint cl__ = file.Extent[(int)ci + 2];
        byte rc__ = (byte)(IsFat32EntryFree(cl__) != 0 ? 0 : 1);
        return rc__;
    }

    public static uint GetFat32Entry(ExtentInfo file, uint ci)
    {
        uint cl__ = file.Extent[(int)ci];
        return cl__;
    }

    public static byte IsFat32EndOfChain(uint cl)
    {
        byte rc__ = (byte)(cl >= 268435448U ? 1 : 0);
        return rc__;
    }

    public static void CopyVolumeInfo(BlockRef2 ver, ControlBlockArray br)
    {
        BlockRef2 @base__ = BlockRef2.Wrap(br);
        if (BlockRef2.IsDifferent(ver, @base__))
        {
            ControlBlockArray.BlockOf(br).Extend(BlockRef2.ControlOf(ver));
        }

        br.GetControl2().Checksum = ReadUInt16LittleEndian(ver.GetControl().Checksum);
        br.GetControl2().Length = ReadUInt16LittleEndian(ver.GetControl().Length);
        br.GetControl2().Reserved1 = ReadUInt16LittleEndian(ver.GetControl().Reserved1);
        br.GetControl2().Count = ReadUInt16LittleEndian(ver.GetControl().Count);
        br.GetControl2().Offset = ReadUInt16LittleEndian(ver.GetControl().Offset);
        br.GetControl2().Limit = ReadUInt16LittleEndian(ver.GetControl().Limit);
        br.GetControl2().Tag = ReadUInt16LittleEndian(ver.GetControl().Tag);
        br.GetControl2().Stamp = ReadUInt32LittleEndian(ver.GetControl().Stamp);
        br.GetControl2().Timestamp = ReadUInt32LittleEndian(ver.GetControl().Timestamp);
        br.GetControl2().Serial = ReadUInt32LittleEndian(ver.GetControl().Serial);
        br.GetControl2().Width = ReadUInt16LittleEndian(ver.GetControl().Width);
        br.GetControl2().Height = ReadUInt16LittleEndian(ver.GetControl().Height);
        br.GetControl2().Crc = ReadUInt32LittleEndian(ver.GetControl().Crc);
        br.GetControl2().Depth = ReadUInt16LittleEndian(ver.GetControl().Depth);
        br.GetControl2().Stride = ReadUInt16LittleEndian(ver.GetControl().Stride);
        br.GetControl2().Address = ReadUInt32LittleEndian(ver.GetControl().Address);
    }

    public static TagInfo CreateChainHandle()
    {
        TagInfo reader__ = new TagInfo();
        return reader__;
    }

    public static void ResetChainHandle(TagInfo reader)
    {
        reader.Id = 0;
        reader.Generation = 0;
        reader.Tag = null;
    }

    public static void ReleaseChainHandle(TagInfo reader)
    {
        if (reader.Tag != null)
        {
            if (reader.Generation == 0)
            {
                ReleaseWindow((ChunkInfo)reader.Tag);
            }
            else if (reader.Generation == 1)
            {
                ReleaseOutputBuffer((SegmentInfo)reader.Tag);
            }
            else
            {
                ReleaseFat32Table((ExtentInfo)reader.Tag);
            }

            ReleaseObject(reader.Tag);
        }

        ResetChainHandle(reader);
    }

    public static int OpenChainHandle(TagInfo reader, Tag @base, uint partitionIndex, uint clusterIndex)
    {
        ControlBlock partition__ = new ControlBlock();
        StatsBlock fsInfo__ = new StatsBlock();
        long partitionOffset__ = partitionIndex * 512L;
        BufferPointer ptr__ = ControlBlock.ToBuffer(ControlBlock.Clone(partition__));
        int rc__ = ReadFromDriver(@base, partitionOffset__, ControlBlock.BlockSize(), ptr__);
        if (rc__ == 0)
        {
            ControlBlockArray br__ = ControlBlockArray.Wrap(ControlBlock.Clone(partition__));
            CopyVolumeInfo(BlockRef2.Wrap(ControlBlock.Clone(partition__)), br__);
            if (IsValidVolumeGeometry(BlockRef2.Wrap(ControlBlock.Clone(partition__))) == 0)
            {
                rc__ = -212;
            }
            else
            {
                uint t__ = ComputeFatLayout(BlockRef2.Wrap(ControlBlock.Clone(partition__)), StatsBlock.Clone(fsInfo__));
                rc__ = CreateFatTable(BlockRef2.Wrap(ControlBlock.Clone(partition__)), StatsBlock.Clone(fsInfo__), t__, @base, partitionIndex, ref reader.Tag);
                if (rc__ == 0)
                {
                    reader.Generation = t__;
                    return 0;
                }
            }
        }

        ReleaseChainHandle(reader);
        return rc__;
    }

    public static byte IsValidVolumeGeometry(BlockRef2 ver)
    {
        byte rc__;
        if (ver.GetControl().Checksum != 512 && ver.GetControl().Checksum != 1024 && ver.GetControl().Checksum != 2048 && ver.GetControl().Checksum != 4096)
        {
            rc__ = 0;
        }
        else if (ver.GetControl().Version != 1 && ver.GetControl().Version != 2 && ver.GetControl().Version != 4 && ver.GetControl().Version != 8 && ver.GetControl().Version != 16 && ver.GetControl().Version != 32 && ver.GetControl().Version != 64 && ver.GetControl().Version != 128)
        {
            rc__ = 0;
        }
        else if ((uint)(ver.GetControl().Checksum * ver.GetControl().Version) > 32768)
        {
            rc__ = 0;
        }
        else if (ver.GetControl().Length == 0)
        {
            rc__ = 0;
        }
        else if (ver.GetControl().Kind == 0)
        {
            rc__ = 0;
        }
        else if ((uint)(ver.GetControl().Reserved1 * 32) % ver.GetControl().Checksum != 0)
        {
            rc__ = 0;
        }
        else if (ver.GetControl().Priority != 240 && (ver.GetControl().Priority < 248 || ver.GetControl().Priority > 255))
        {
            rc__ = 0;
        }
        else
        {
            rc__ = 1;
        }

        return rc__;
    }

    public static uint ComputeFatLayout(BlockRef2 ver, StatsBlock fsInfo)
    {
        fsInfo.Start = (uint)(ver.GetControl().Reserved1 * 32 + (int)(ver.GetControl().Checksum - 1)) / ver.GetControl().Checksum;
        uint t__;
        if (ver.GetControl().Offset != 0)
        {
            t__ = ver.GetControl().Offset;
        }
        else
        {
            t__ = ver.GetControl().Serial;
        }

        fsInfo.End = t__;
        uint totalClusters__;
        if (ver.GetControl().Count != 0)
        {
            totalClusters__ = ver.GetControl().Count;
        }
        else
        {
            totalClusters__ = ver.GetControl().Timestamp;
        }

        fsInfo.Capacity = totalClusters__;
        fsInfo.Used = fsInfo.Capacity - (ver.GetControl().Length + ver.GetControl().Kind * fsInfo.End + fsInfo.Start);
        fsInfo.Reserved = fsInfo.Used / ver.GetControl().Version;
        uint rc__;
        if (fsInfo.Reserved < 4085)
        {
            rc__ = 0;
        }
        else if (fsInfo.Reserved < 65525)
        {
            rc__ = 1;
        }
        else
        {
            rc__ = 2;
        }

        return rc__;
    }

    public static int CreateFatTable(BlockRef2 ver, StatsBlock fsInfo, uint fatType, Tag @base, uint partitionIndex, ref object out_)
    {
        int rc__;
        if (fatType == 0)
        {
            ChunkInfo fat12Reader__ = CreateWindow();
            if (fat12Reader__ == null)
            {
                return -205;
            }

            ResetWindow(fat12Reader__);
            rc__ = InitWindow(fat12Reader__, ver, fsInfo, @base, partitionIndex * 512L);
            if (rc__ != 0)
            {
                ReleaseObject(fat12Reader__);
                return rc__;
            }

            out_ = fat12Reader__;
        }
        else if (fatType == 1)
        {
            SegmentInfo fat16Reader__ = CreateOutputBuffer();
            if (fat16Reader__ == null)
            {
                return -205;
            }

            ResetOutputBuffer(fat16Reader__);
            rc__ = LoadFat16Chain(fat16Reader__, ver, fsInfo, @base, partitionIndex * 512L);
            if (rc__ != 0)
            {
                ReleaseObject(fat16Reader__);
                return rc__;
            }

            out_ = fat16Reader__;
        }
        else
        {
            ExtentInfo fat32Reader__ = CreateFat32Table();
            if (fat32Reader__ == null)
            {
                return -205;
            }

            ResetFat32Table(fat32Reader__);
            rc__ = LoadFat32Chain(fat32Reader__, ver, fsInfo, @base, partitionIndex * 512L);
            if (rc__ != 0)
            {
                ReleaseObject(fat32Reader__);
                return rc__;
            }

            out_ = fat32Reader__;
        }

        return 0;
    }

    public static int ReadChainRange(TagInfo reader, uint startCluster, uint count, BufferPointer buf, uint offset)
    {
        uint current__ = 0;
        for (; current__ < count; ++current__)
        {
            byte rc__;
            if (reader.Generation == 0)
            {
                rc__ = CheckRangeAvailable((ChunkInfo)reader.Tag, (startCluster + current__) * 512L, 512U);
            }
            else if (reader.Generation == 1)
            {
                rc__ = IsFat16RangeUnused((SegmentInfo)reader.Tag, (startCluster + current__) * 512L, 512U);
            }
            else
            {
                rc__ = IsFat32RangeUnused((ExtentInfo)reader.Tag, (startCluster + current__) * 512L, 512U);
            }

            SetBit(offset + current__, buf, rc__);
        }

        return 0;
    }

    public static void CopyDirectoryEntry(ExtentRef ver, ExtentArray br)
    {
        ExtentRef @base__ = ExtentRef.Wrap(br);
        if (ExtentRef.IsDifferent(ver, @base__))
        {
            ExtentArray.ExtentOf(br).CopyFrom(ExtentRef.ExtentOf(ver));
        }

        br.GetExtent2().Word14 = ReadUInt16LittleEndian(ver.GetExtent().Word14);
        br.GetExtent2().Word16 = ReadUInt16LittleEndian(ver.GetExtent().Word16);
        br.GetExtent2().Word18 = ReadUInt16LittleEndian(ver.GetExtent().Word18);
        br.GetExtent2().Word20 = ReadUInt16LittleEndian(ver.GetExtent().Word20);
        br.GetExtent2().Word22 = ReadUInt16LittleEndian(ver.GetExtent().Word22);
        br.GetExtent2().Word24 = ReadUInt16LittleEndian(ver.GetExtent().Word24);
        br.GetExtent2().Word26 = ReadUInt16LittleEndian(ver.GetExtent().Word26);
        br.GetExtent2().DWord28 = ReadUInt32LittleEndian(ver.GetExtent().DWord28);
    }

    public static void CopyNameEntryFields(DirectoryEntryList ver, DirectoryEntryBuffer br)
    {
        DirectoryEntryList @base__ = DirectoryEntryList.From(br);
        if (DirectoryEntryList.IsNotEqual(ver, @base__))
        {
            DirectoryEntryBuffer.EntriesOf(br).CopyFrom(DirectoryEntryList.RecordsOf(ver));
        }

        for (uint i__ = 0; i__ < 5; ++i__)
        {
            ShortCursor src2__ = ver.GetRecords().View1;
            ShortCursor dest2__ = br.GetEntries().View1;
            dest2__[(int)i__] = ReadUInt16LittleEndian(src2__[(int)i__]);
        }

        for (uint i__ = 0; i__ < 6; ++i__)
        {
            ShortCursor src2__ = ver.GetRecords().View14;
            ShortCursor dest2__ = br.GetEntries().View14;
            dest2__[(int)i__] = ReadUInt16LittleEndian(src2__[(int)i__]);
        }

        br.GetEntries().Word26 = ReadUInt16LittleEndian(ver.GetRecords().Word26);
        for (uint i__ = 0; i__ < 2; ++i__)
        {
            ShortCursor src2__ = ver.GetRecords().View28;
            ShortCursor dest2__ = br.GetEntries().View28;
            dest2__[(int)i__] = ReadUInt16LittleEndian(src2__[(int)i__]);
        }
    }

    public static VolumeContext CreateFileCursor()
    {
        VolumeContext reader__ = new VolumeContext();
        return reader__;
    }

    public static void ResetFileCursor(VolumeContext reader)
    {
        reader.Disk = null;
        reader.FirstSector = 0;
        reader.SectorCount = 0;
        reader.Handle = null;
        reader.Position = 0L;
        reader.Capacity = 0;
        reader.Version = 0;
        reader.Attributes = 0;
    }

    public static void ReleaseFileCursor(VolumeContext reader)
    {
        if (reader.Handle != null)
        {
            ReleaseObject(reader.Handle);
        }

        ResetFileCursor(reader);
    }

    public static int OpenFileCursor(VolumeContext reader, Tag @base, uint partitionIndex, uint clusterIndex)
    {
        ControlBlock partition__ = new ControlBlock();
        StatsBlock fsInfo__ = new StatsBlock();
        long partitionOffset__ = partitionIndex * 512L;
        BufferPointer ptr__ = ControlBlock.ToBuffer(ControlBlock.Clone(partition__));
        int rc__ = ReadFromDriver(@base, partitionOffset__, ControlBlock.BlockSize(), ptr__);
        if (rc__ == 0)
        {
            ControlBlockArray br__ = ControlBlockArray.Wrap(ControlBlock.Clone(partition__));
            CopyVolumeInfo(BlockRef2.Wrap(ControlBlock.Clone(partition__)), br__);
            if (IsValidVolumeGeometry(BlockRef2.Wrap(ControlBlock.Clone(partition__))) == 0)
            {
                rc__ = -212;
            }
            else
            {
                uint t__ = ComputeFatLayout(BlockRef2.Wrap(ControlBlock.Clone(partition__)), StatsBlock.Clone(fsInfo__));
                rc__ = CreateFatTable(BlockRef2.Wrap(ControlBlock.Clone(partition__)), StatsBlock.Clone(fsInfo__), t__, @base, partitionIndex, ref reader.Handle);
                if (rc__ == 0)
                {
                    reader.Disk = @base;
                    reader.FirstSector = partitionIndex;
                    reader.SectorCount = t__;
                    reader.Position = (long)partition__.Checksum * ((long)partition__.Length + (long)fsInfo__.End * (long)partition__.Kind + (long)fsInfo__.Start);
                    reader.Capacity = (uint)partition__.Checksum * (uint)partition__.Version;
                    if (t__ == 0 || t__ == 1)
                    {
                        reader.Version = 0;
                    }
                    else
                    {
                        reader.Version = partition__.Crc;
                    }

                    reader.Attributes = (uint)partition__.Checksum * fsInfo__.Start;
                    rc__ = 0;
                }
            }
        }

        return rc__;
    }

    public static uint GetCursorStartCluster(VolumeContext reader)
    {
        uint rc__ = reader.Version;
        return rc__;
    }

    public static void LoadEntryName(ref CacheBlock ver, ExtentArray br, byte longEntry)
    {
        DirectoryEntryBuffer fileEntry__;
        byte firstCluster__;
        uint lfnIndex__;
        if (longEntry != 0)
        {
            fileEntry__ = DirectoryEntryBuffer.From(ExtentArray.Unwrap(br));
            firstCluster__ = 1;
            lfnIndex__ = 0;
            bool endOfName__ = false;
            while (!endOfName__)
            {
                BufferPointer track__ = DirectoryEntryBuffer.ToBuffer(fileEntry__);
                fileEntry__ = DirectoryEntryBuffer.From(BufferPointer.Subtract(ref track__, (int)DirectoryEntry.RecordSize()));
                if (fileEntry__.GetEntries().Byte0 != firstCluster__ && fileEntry__.GetEntries().Byte0 != (firstCluster__ | 64))
                {
                    break;
                }

                CopyNameEntryFields(DirectoryEntryList.From(fileEntry__), fileEntry__);
                for (uint iName__ = 0; iName__ < 5; ++iName__)
                {
                    ShortCursor ptr3__ = fileEntry__.GetEntries().View1;
                    if (ptr3__[(int)iName__] == 0)
                    {
                        endOfName__ = true;
                        break;
                    }

                    BufferPointer br2__ = ver.LazyData;
                    BufferPointer out_ = BufferPointer.Add(ref br2__, (int)lfnIndex__);
                    WriteUInt16LittleEndian(ptr3__[(int)iName__], out_);
                    lfnIndex__ += 2;
                }

                for (uint iName__ = 0; !endOfName__ && iName__ < 6; ++iName__)
                {
                    ShortCursor ptr5__ = fileEntry__.GetEntries().View14;
                    if (ptr5__[(int)iName__] == 0)
                    {
                        endOfName__ = true;
                        break;
                    }

                    BufferPointer br2__ = ver.LazyData;
                    BufferPointer out_ = BufferPointer.Add(ref br2__, (int)lfnIndex__);
                    WriteUInt16LittleEndian(ptr5__[(int)iName__], out_);
                    lfnIndex__ += 2;
                }

                for (uint iName__ = 0; !endOfName__ && iName__ < 2; ++iName__)
                {
                    ShortCursor ptr7__ = fileEntry__.GetEntries().View28;
                    if (ptr7__[(int)iName__] == 0)
                    {
                        endOfName__ = true;
                        break;
                    }

                    BufferPointer br2__ = ver.LazyData;
                    BufferPointer out_ = BufferPointer.Add(ref br2__, (int)lfnIndex__);
                    WriteUInt16LittleEndian(ptr7__[(int)iName__], out_);
                    lfnIndex__ += 2;
                }

                ++firstCluster__;
            }

            BufferPointer br3__ = ver.LazyData;
            BytePointer bn__ = BufferPointer.ToBytePointer(ref br3__);
            ver.Owner.Bytes = bn__;
            ver.Owner.ByteLength = lfnIndex__;
            ver.Kind = 1;
        }
        else if ((br.GetExtent2().Byte11 & 8) != 0)
        {
            uint fileNameIndex__ = 0;
            for (uint iName__ = 0; iName__ < 11; ++iName__)
            {
                if (br.GetExtent2().Bytes[(int)iName__] == 32)
                {
                    break;
                }

                BufferPointer te__ = br.GetExtent2().Bytes;
                BufferPointer hn__ = ver.LazyData;
                hn__[(int)fileNameIndex__] = te__[(int)iName__];
                ++fileNameIndex__;
            }

            BufferPointer br4__ = ver.LazyData;
            BytePointer bn__ = BufferPointer.ToBytePointer(ref br4__);
            ver.Owner.Bytes = bn__;
            ver.Owner.ByteLength = fileNameIndex__;
            ver.Kind = 0;
        }
        else
        {
            uint fileNameIndex__ = 0;
            for (uint iName__ = 0; iName__ < 8; ++iName__)
            {
                if (br.GetExtent2().Bytes[(int)iName__] == 32)
                {
                    break;
                }

                BufferPointer br5__ = br.GetExtent2().Bytes;
                BufferPointer br6__ = ver.LazyData;
                br6__[(int)fileNameIndex__] = ToNameCase(br5__[(int)iName__], (byte)(br.GetExtent2().Byte12 & 8));
                ++fileNameIndex__;
            }

            if (br.GetExtent2().Bytes[8] != 32)
            {
                BufferPointer br5__ = ver.LazyData;
                br5__[(int)fileNameIndex__] = 46;
                ++fileNameIndex__;
                for (uint iExt__ = 0; iExt__ < 3; ++iExt__)
                {
                    if (br.GetExtent2().Bytes[(int)iExt__ + 8] == 32)
                    {
                        break;
                    }

                    BufferPointer ptr18__ = br.GetExtent2().Bytes;
                    BufferPointer ptr19__ = ver.LazyData;
                    ptr19__[(int)fileNameIndex__] = ToNameCase(ptr18__[(int)iExt__ + 8], (byte)(br.GetExtent2().Byte12 & 16));
                    ++fileNameIndex__;
                }
            }

            BufferPointer br4__ = ver.LazyData;
            BytePointer bn__ = BufferPointer.ToBytePointer(ref br4__);
            ver.Owner.Bytes = bn__;
            ver.Owner.ByteLength = fileNameIndex__;
            ver.Kind = 0;
        }

        ver.Timestamp = ((uint)br.GetExtent2().Word20 << 16) + br.GetExtent2().Word26;
        ver.Flags = br.GetExtent2().Byte11;
        ver.Mode = br.GetExtent2().Byte13;
        ver.Count = br.GetExtent2().Word14;
        ver.Index = br.GetExtent2().Word16;
        ver.Limit = br.GetExtent2().Word18;
        ver.Length = br.GetExtent2().Word22;
        ver.Tag = br.GetExtent2().Word24;
        ver.Serial = br.GetExtent2().DWord28;
    }

    // Byte 12 of a short entry: bit 3 marks a lower-case base name, bit 4 a lower-case extension.
    public static byte ToNameCase(byte ch, byte lower)
    {
        byte rc__ = ch;
        if (lower != 0 && ch >= 65 && ch <= 90)
        {
            rc__ = (byte)(ch + 32);
        }

        return rc__;
    }

    public static uint GetNextCluster(VolumeContext reader, uint clusterIndex)
    {
        uint rc__;
        if (reader.SectorCount == 0)
        {
            rc__ = ReadPackedOffset((ChunkInfo)reader.Handle, clusterIndex);
        }
        else if (reader.SectorCount == 1)
        {
            rc__ = GetFat16Entry((SegmentInfo)reader.Handle, clusterIndex);
        }
        else
        {
            rc__ = GetFat32Entry((ExtentInfo)reader.Handle, clusterIndex);
        }

        return rc__;
    }

    public static byte IsCursorEndOfChain(VolumeContext reader, uint cluster)
    {
        byte rc__;
        if (reader.SectorCount == 0)
        {
            rc__ = IsLargeValue(cluster);
        }
        else if (reader.SectorCount == 1)
        {
            rc__ = IsFat16EndOfChain(cluster);
        }
        else
        {
            rc__ = IsFat32EndOfChain(cluster);
        }

        return rc__;
    }

    public static int EnumerateClusters(VolumeContext reader, uint dirStartCluster, CacheBlockSpan lh, ref ulong count)
    {
        BufferPointer bi__ = BufferPointer.FromValue(null);
        ExtentArray file__;
        file__ = default(ExtentArray);
        count = 0;
        int rc__ = 0;
        uint entryCount__ = 0;
        if ((reader.SectorCount == 0 || reader.SectorCount == 1) && dirStartCluster == reader.Version)
        {
            bi__ = CreateBuffer(reader.Attributes);
            if (BufferPointer.AreEqual(bi__, null))
            {
                rc__ = -205;
            }
            else
            {
                long offset__ = (long)reader.FirstSector * 512L + reader.Position - reader.Attributes;
                rc__ = ReadFromDriver(reader.Disk, offset__, reader.Attributes, bi__);
                if (rc__ == 0)
                {
                    entryCount__ = reader.Attributes / BootSector.RecordSize();
                }
            }
        }
        else
        {
            uint clusterCount__ = 0;
            uint clusterIndex__ = dirStartCluster;
            while (IsCursorEndOfChain(reader, clusterIndex__) == 0)
            {
                ++clusterCount__;
                clusterIndex__ = GetNextCluster(reader, clusterIndex__);
            }

            bi__ = CreateBuffer(reader.Capacity * clusterCount__);
            if (BufferPointer.AreEqual(bi__, null))
            {
                rc__ = -205;
            }
            else
            {
                clusterCount__ = 0;
                clusterIndex__ = dirStartCluster;
                while (IsCursorEndOfChain(reader, clusterIndex__) == 0)
                {
                    long offset__ = (long)reader.FirstSector * 512L + reader.Position + (long)reader.Capacity * (clusterIndex__ - 2);
                    BufferPointer ptr__ = BufferPointer.Add(ref bi__, (int)(reader.Capacity * clusterCount__));
                    rc__ = ReadFromDriver(reader.Disk, offset__, reader.Capacity, ptr__);
                    if (rc__ != 0)
                    {
                        break;
                    }

                    ++clusterCount__;
                    clusterIndex__ = GetNextCluster(reader, clusterIndex__);
                }

                if (rc__ == 0)
                {
                    entryCount__ = reader.Capacity * clusterCount__ / BootSector.RecordSize();
                }
            }
        }

        if (rc__ == 0)
        {
            byte longEntry__ = 0;
            for (uint i__ = 0; i__ < entryCount__; ++i__)
            {
                file__ = ExtentArray.Wrap(BufferPointer.Add(ref bi__, (int)(BootSector.RecordSize() * i__)));
                byte first__ = file__.GetExtent2().Bytes[0];
                if (first__ == 0)
                {
                    break;
                }

                if (first__ == 229)
                {
                    continue;
                }

                if ((file__.GetExtent2().Byte11 & 63) == 15)
                {
                    longEntry__ = 1;
                    continue;
                }

                CopyDirectoryEntry(ExtentRef.Wrap(file__), file__);
                if (CacheBlockSpan.AreNotEqual(lh, null))
                {
                    LoadEntryName(ref lh.Blocks[lh.Offset + (int)count], file__, longEntry__);
                }

                ++count;
                longEntry__ = 0;
            }
        }

        if (BufferPointer.AreNotEqual(bi__, null))
        {
            ReleaseBuffer(bi__);
        }

        return rc__;
    }

    public static FileNode CreateEnumerationState()
    {
        FileNode track__ = new FileNode();
        return track__;
    }

    public static void ResetEnumerationState(VolumeContext reader, FileNode track)
    {
        track.Index = 0;
        track.Count = 0;
        track.Content = BufferPointer.FromValue(null);
        track.Size = 0;
    }

    public static void ReleaseEnumerationState(VolumeContext reader, FileNode track)
    {
        if (BufferPointer.AreNotEqual(track.Content, null))
        {
            ReleaseBuffer(track.Content);
        }

        ResetEnumerationState(reader, track);
    }

    public static int SeekEnumerationCluster(VolumeContext reader, FileNode track, uint firstCluster, uint size)
    {
        int rc__;
        if (size == 0)
        {
            track.Index = firstCluster;
            track.Count = 0;
            track.Size = size;
            rc__ = 0;
        }
        else
        {
            track.Content = CreateBuffer(reader.Capacity);
            if (BufferPointer.AreEqual(track.Content, null))
            {
                rc__ = -205;
            }
            else
            {
                long clusterOffset__ = (long)reader.FirstSector * 512L + reader.Position + (long)reader.Capacity * (firstCluster - 2);
                rc__ = ReadFromDriver(reader.Disk, clusterOffset__, reader.Capacity, track.Content);
                if (rc__ == 0)
                {
                    track.Index = firstCluster;
                    track.Count = 0;
                    track.Size = size;
                    return rc__;
                }
            }

            if (BufferPointer.AreNotEqual(track.Content, null))
            {
                ReleaseBuffer(track.Content);
                track.Content = BufferPointer.FromValue(null);
            }
        }

        return rc__;
    }

    public static int ReadEnumerationBytes(VolumeContext reader, FileNode track, uint len, BufferPointer out_)
    {
        int rc__;
        if (len == 0 || track.Count == track.Size)
        {
            rc__ = 0;
        }
        else
        {
            for (;;)
            {
                uint process__;
                if (track.Count + len > reader.Capacity)
                {
                    process__ = reader.Capacity - track.Count;
                }
                else
                {
                    process__ = len;
                }

                BufferPointer ptr__ = BufferPointer.Add(ref track.Content, (int)track.Count);
                BytePointer sptr__ = BufferPointer.ToBytePointer(ref ptr__);
                BufferPointer.CopyFromBytes(ref sptr__, ref out_, (int)process__);
                len -= process__;
                out_ = BufferPointer.Add(ref out_, (int)process__);
                track.Count += process__;
                if (len == 0)
                {
                    rc__ = 0;
                    break;
                }

                if (track.Count == reader.Capacity)
                {
                    track.Index = GetNextCluster(reader, track.Index);
                    long clusterOffset__ = (long)reader.FirstSector * 512L + reader.Position + (long)reader.Capacity * (track.Index - 2);
                    int rc2__ = ReadFromDriver(reader.Disk, clusterOffset__, reader.Capacity, track.Content);
                    if (rc2__ != 0)
                    {
                        rc__ = rc2__;
                        break;
                    }

                    track.Count = 0;
                }
            }
        }

        return rc__;
    }

    public static ushort ExtractDosYear(ushort xu)
    {
        ushort rc__ = (ushort)((xu >> 9) & 127);
        return rc__;
    }

    public static ushort ExtractDosMonth(ushort xu)
    {
        ushort rc__ = (ushort)((xu >> 5) & 15);
        return rc__;
    }

    public static ushort ExtractDosDay(ushort xu)
    {
        ushort rc__ = (ushort)(xu & 31);
        return rc__;
    }

    public static ushort ExtractDosHour(ushort xu)
    {
        ushort rc__ = (ushort)((xu >> 11) & 31);
        return rc__;
    }

    public static ushort ExtractDosMinute(ushort xu)
    {
        ushort rc__ = (ushort)((xu >> 5) & 63);
        return rc__;
    }

    public static ushort ExtractDosSecond(ushort xu)
    {
        ushort rc__ = (ushort)(xu & 31);
        return rc__;
    }
}
}
