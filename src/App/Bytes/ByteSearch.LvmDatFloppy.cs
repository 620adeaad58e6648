/*
 * Finds and checks an LVM2 physical-volume label and its metadata text on a block source, then
 * turns each segment of a single-volume striped layout into table entries. It also loads a
 * two-file floppy image: a .DAT-format index of per-sector headers, plus a companion data file
 * that holds only the stored sectors. ReadVolumeMetadata drives the first path through
 * ComputeCrc32, ValidateStripedVolume and FillSegmentTable. LoadDatImage fills a Loader that
 * ReadRangeInto and ReadChunkInto later use to answer byte-range reads, and that
 * ReleaseReaderState tears down. The rest are bit, byte-order, word-splitting and rounding
 * helpers.
 */
using Buffers;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        /// <summary>
        /// Table-driven CRC that works four bits at a time. Each byte is XORed into the low bits of
        /// the running value, then two nibble steps each shift right by 4 and XOR in the table
        /// entry picked by the low nibble. The seed is passed in, so a caller can chain calls over
        /// split data by passing one call's result as the next seed. A length of 0 returns the seed
        /// unchanged.
        /// </summary>
        public static uint ComputeCrc32(uint seed, BytePointer data, uint length)
        {
            // Sixteen entries, one per possible low nibble, so the index `crc & 15` always stays
            // in range.
            var crc_table = new uint[]
            {
                0u, 498536548u, 997073096u, 651767980u, 1994146192u, 1802195444u, 1303535960u, 1342533948u,
                3988292384u,
                4027552580u, 3604390888u, 3412177804u, 2607071920u, 2262029012u, 2685067896u, 3183342108u
            };

            uint crc = seed;
            for (uint position = 0u; position < length; position += 1u)
            {
                // Reads the current byte and then advances the local copy of the pointer, so the
                // caller's pointer is not moved.
                crc ^= (uint) BytePointer.ToHandle(ref data).ReadByte();
                data = BytePointer.Add(ref data, 1);
                // Two nibble steps per byte: after both, all 8 bits of the byte that was XORed in
                // have been consumed.
                crc = (crc >> 4) ^ crc_table[(int) crc & 15];
                crc = (crc >> 4) ^ crc_table[(int) crc & 15];
            }
            uint result = crc;

            return result;
        }

        /// <summary>
        /// Returns 1 only when the parsed metadata describes exactly one physical volume whose id
        /// text matches the label UUID, and every segment is a single striped area on that volume
        /// starting at offset 0. Any failed check returns 0 at once. FillSegmentTable relies on
        /// this shape: it reads element [0] of every list without checking counts.
        /// </summary>
        public static byte ValidateStripedVolume(ref Region region, BytePointer uuid)
        {
            // 256-byte scratch buffer that backs segmentType, so SetFromString has storage to
            // write the comparison text into.
            var textBuffer = new BufferPointer(256u);
            var segmentType = default(NativeString);
            BytePointer textBytes = BufferPointer.ToBytePointer(ref textBuffer);
            segmentType.Bytes = textBytes;
            byte result;
            // Marker must be exactly 1. Any other value rejects the region before any list is
            // indexed.
            if (region.Marker != 1u)
            {
                result = 0;
            }
            else if (region.SectionList[0].Extent != 1u)
            {
                result = 0;
            }
            else
            {
                ref PhysicalVolumeRecord volume = ref region.SectionList[0].NodeList[0];
                ref NativeString volumeId = ref volume.Id;
                // The id text must be exactly 38 bytes long, which is 32 UUID characters plus 6
                // separators, before any per-character comparison is made.
                if (volumeId.ByteLength != 38u)
                {
                    result = 0;
                }
                else
                {
                    // Compares the first 16 raw UUID bytes with the text id, skipping one
                    // separator position after indexes 5, 9 and 13. Trace: uuid[0..5] match
                    // Id[0..5], uuid[6] matches Id[7], uuid[10] matches Id[12], and uuid[15]
                    // matches Id[17].
                    for (uint index = 0u, textIndex = 0u; index < 16u; index += 1u, textIndex += 1u)
                    {
                        if (uuid[(int) index] != volumeId.Bytes[(int) textIndex])
                        {
                            return 0;
                        }
                        if (index == 5u || index == 9u || index == 13u || index == 17u || index == 21u || index == 25u)
                        {
                            textIndex += 1u;
                        }
                    }
                    // Every segment of section 0 is checked. An empty segment list passes straight
                    // to result 1.
                    for (uint index = 0u; index < region.SectionList[0].Total; index += 1u)
                    {
                        ref Chunk chunk = ref region.SectionList[0].GroupList[(int) index];
                        // Each segment must hold exactly one block, and that block must start at
                        // 0.
                        if (chunk.Count != 1u)
                        {
                            return 0;
                        }
                        if (chunk.Blocks[0].Low != 0u)
                        {
                            return 0;
                        }
                        // Rewrites the comparison text on each pass. CompareStringBuffers then
                        // matches the whole string, since uint.MaxValue is passed as its length
                        // limit.
                        SetFromString(ref segmentType, "striped", NativeString.EncodingKind);
                        if (CompareStringBuffers(ref chunk.Blocks[0].Tail, ref segmentType, uint.MaxValue, 0) != 0)
                        {
                            return 0;
                        }
                        // Exactly one slot is allowed, and its name must equal the volume's Name.
                        // That is what ties the segment to the single physical volume accepted
                        // above.
                        if (chunk.Blocks[0].Capacity != 1u)
                        {
                            return 0;
                        }
                        if (CompareStringBuffers(ref chunk.Blocks[0].Slots[0].Text, ref volume.Name, uint.MaxValue, 0) != 0)
                        {
                            return 0;
                        }
                    }
                    result = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one entry per segment of section 0, starting at the caller's index. The index is
        /// shared with the caller and advances for every segment, even when entries is null or
        /// already full, so a null table can be used just to count. The loop stops as soon as index
        /// reaches capacity.
        /// </summary>
        public static void FillSegmentTable(ref Region region, uint startSector, uint capacity, ref uint index, EntrySpan entries)
        {
            for (uint segment = 0u; segment < region.SectionList[0].Total; segment += 1u)
            {
                // Entries are written only when a table was given and a slot is still free. The
                // index still advances below either way.
                if (EntrySpan.AreNotEqual(entries, null) && index < capacity)
                {
                    ref Chunk chunk = ref region.SectionList[0].GroupList[(int) segment];
                    ref PhysicalVolumeRecord volume = ref region.SectionList[0].NodeList[0];
                    entries[(int) index].Byte0 = 0;
                    // Start = startSector + the volume's ExtentStart + stripe number × extent
                    // size. Example: startSector 2048, ExtentStart 2048, Number 10 and Span 8192
                    // give 2048 + 2048 + 81920 = 86016.
                    entries[(int) index].DWord8 = (startSector + volume.ExtentStart) + (chunk.Blocks[0].Slots[0].Number * region.SectionList[0].Span);
                    // Length is the segment's Mid count scaled by the same Span. Example: Mid 5
                    // with Span 8192 gives 40960.
                    entries[(int) index].DWord12 = chunk.Blocks[0].Mid * region.SectionList[0].Span;
                }
                index += 1u;
                // Checked after the increment, so filling the last free slot ends the loop instead
                // of letting index grow past capacity.
                if (capacity == index)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the first 2048 bytes at startSector (four 512-byte sectors) and looks for a valid
        /// label. It follows the label to the volume header and the metadata-area header, then
        /// reads and parses the metadata text. It returns 0 after filling entries, passes through
        /// any nonzero ReadFromDriver status, and returns -212 for every format or consistency
        /// failure. The single sectorBuffer is reused for all three reads, so each read overwrites
        /// the previous data.
        /// </summary>
        public static int ReadVolumeMetadata(Tag source, uint startSector, uint capacity, ref uint index, EntrySpan entries)
        {
            var area0 = default(Cell16);
            var area1 = default(Cell16);
            var area2 = default(Cell16);
            var area3 = default(Cell16);
            var locationRecord = default(Record6);
            var sectorBuffer = new BufferPointer(2048u);
            var uuidBuffer = new BufferPointer(32u);
            var label = default(Handle32);
            var header = default(Handle40);
            var area = default(Handle16);
            var mdaHeader = default(EntryPointer);
            var location = default(RecordPointer);
            var text = default(NativeString);
            var region = default(Region);
            // Byte offset of the volume start. It is widened to long before multiplying, so large
            // sector numbers do not wrap in 32 bits.
            long offset = startSector*512L;
            int status = ReadFromDriver(source, offset, 2048u, sectorBuffer);
            int result;
            if (status != 0)
            {
                result = status;
            }
            else
            {
                label = Handle32.FromCell(null);
                uint sector;
                // Scans sectors 0 to 3 of the buffer. The first sector that passes all four checks
                // ends the loop with sector holding its index.
                for (sector = 0u; sector < 4u; sector += 1u)
                {
                    label = Handle32.FromMemory(BufferPointer.Add(ref sectorBuffer, (int) sector*512));
                    BytePointer labelId = BytePointer.FromString("LABELONE");
                    BufferPointer head = label.GetCellRef().Head;
                    BytePointer headBytes = BufferPointer.ToBytePointer(ref head);
                    // The first 8 bytes must equal "LABELONE". Any mismatch simply tries the next
                    // sector.
                    if (BytePointer.Compare(ref headBytes, ref labelId, 8) != 0)
                    {
                        continue;
                    }
                    BufferPointer labelMemory = Handle32.ToMemory(label);
                    BufferPointer crcStart = BufferPointer.Add(ref labelMemory, 20);
                    BytePointer crcBytes = BufferPointer.ToBytePointer(ref crcStart);
                    // CRC over the 492 bytes from offset 20 to 511 of this sector, compared with
                    // the little-endian value stored in Flags.
                    uint crc = ComputeCrc32(4120356559u, crcBytes, 492u);
                    if (crc != ReadUInt32LittleEndian(label.GetCellRef().Flags))
                    {
                        continue;
                    }
                    CopyEntryState(Cursor32.FromHandle(label), label);
                    // The sector number recorded inside the label must equal the sector it was
                    // found in. A label copied into the wrong sector is skipped.
                    if (label.GetCellRef().Stamp != sector)
                    {
                        continue;
                    }
                    BytePointer labelType = BytePointer.FromString("LVM2 001");
                    BufferPointer tail = label.GetCellRef().Tail;
                    BytePointer tailBytes = BufferPointer.ToBytePointer(ref tail);
                    if (BytePointer.Compare(ref tailBytes, ref labelType, 8) != 0)
                    {
                        continue;
                    }
                    break;
                }
                // The loop only ends with sector == 4 when no sector passed every check.
                if (sector == 4u)
                {
                    result = -212;
                }
                else
                {
                    var headerMemory = Handle32.ToMemory(label);
                    // The volume header sits at the label's start plus its Extra offset, both
                    // inside the same 2048-byte buffer.
                    header = Handle40.FromMemory(BufferPointer.Add(ref headerMemory, (int) label.GetCellRef().Extra));
                    CopyEntryFlags(Cursor40.FromHandle(header), header);
                    // Four area descriptors are read in order. Descriptor 0 must be non-empty and
                    // descriptor 1 must be zero. Descriptor 2 must have a nonzero Stamp and Mark,
                    // and descriptor 3 must be zero.
                    header.GetCellRef().ViewCell(ref area0, 0);
                    area = Handle16.FromCell(Cell16.Clone(area0));
                    CopyEntryCounts(Cursor16.FromHandle(area), area);
                    if (area.GetCellRef().Stamp == 0ul)
                    {
                        result = -212;
                    }
                    else
                    {
                        header.GetCellRef().ViewCell(ref area1, 1);
                        area = Handle16.FromCell(Cell16.Clone(area1));
                        CopyEntryCounts(Cursor16.FromHandle(area), area);
                        if (area.GetCellRef().Stamp != 0ul)
                        {
                            result = -212;
                        }
                        else
                        {
                            header.GetCellRef().ViewCell(ref area2, 2);
                            area = Handle16.FromCell(Cell16.Clone(area2));
                            CopyEntryCounts(Cursor16.FromHandle(area), area);
                            if (area.GetCellRef().Stamp == 0ul || area.GetCellRef().Mark == 0ul)
                            {
                                result = -212;
                            }
                            else
                            {
                                // Descriptor 2's Stamp and Mark become the metadata offset and
                                // size. Both are checked again against the metadata-area header
                                // below.
                                ulong metadataOffset = area.GetCellRef().Stamp;
                                ulong metadataSize = area.GetCellRef().Mark;
                                header.GetCellRef().ViewCell(ref area3, 3);
                                area = Handle16.FromCell(Cell16.Clone(area3));
                                CopyEntryCounts(Cursor16.FromHandle(area), area);
                                if (area.GetCellRef().Stamp != 0ul)
                                {
                                    result = -212;
                                }
                                else
                                {
                                    BufferPointer uuidField = header.GetCellRef().Head;
                                    BytePointer uuidBytes = BufferPointer.ToBytePointer(ref uuidField);
                                    // Copies 32 bytes of the header's Head field, the text form
                                    // that ValidateStripedVolume compares against. The copy is
                                    // made before sectorBuffer is overwritten by the next read.
                                    BufferPointer.CopyFromBytes(ref uuidBytes, ref uuidBuffer, 32);
                                    // offset now points at the metadata area, relative to the
                                    // volume start.
                                    offset += (long) metadataOffset;

                                    status = ReadFromDriver(source, offset, 512u, sectorBuffer);
                                    if (status != 0)
                                    {
                                        result = status;
                                    }
                                    else
                                    {
                                        mdaHeader = EntryPointer.FromMemory(sectorBuffer);
                                        var checksumStart = BufferPointer.Add(ref sectorBuffer, 4);
                                        BytePointer checksumBytes = BufferPointer.ToBytePointer(ref checksumStart);
                                        // CRC over bytes 4 to 511 of the metadata-area header,
                                        // compared with its little-endian Tag field, which
                                        // occupies the first four bytes.
                                        uint checksum = ComputeCrc32(4120356559u, checksumBytes, 508u);
                                        if (checksum != ReadUInt32LittleEndian(mdaHeader.GetEntry().Tag))
                                        {
                                            result = -212;
                                        }
                                        else
                                        {
                                            CopyEntryStats(EntryHandle.FromPointer(mdaHeader), mdaHeader);
                                            BytePointer magic = BytePointer.FromString(" LVM2 x[5A%r0N*>");
                                            BufferPointer magicField = mdaHeader.GetEntry().Body;
                                            BytePointer magicBytes = BufferPointer.ToBytePointer(ref magicField);
                                            // The 16-byte magic must match. The header's own
                                            // offset and size must also equal the values taken
                                            // from descriptor 2, which ties both structures
                                            // together.
                                            if (BytePointer.Compare(ref magicBytes, ref magic, 16) != 0)
                                            {
                                                result = -212;
                                            }
                                            else if (mdaHeader.GetEntry().Count != 1u)
                                            {
                                                result = -212;
                                            }
                                            else if (mdaHeader.GetEntry().Ticks != metadataOffset)
                                            {
                                                result = -212;
                                            }
                                            else if (mdaHeader.GetEntry().Hash != metadataSize)
                                            {
                                                result = -212;
                                            }
                                            else
                                            {
                                                // Location record 0 gives the metadata text's offset
                                                // within the area (Key) and its size (Stamp). Both
                                                // must be nonzero.
                                                mdaHeader.GetEntry().Locate(ref locationRecord, 0);
                                                location = RecordPointer.FromRecord(Record6.Copy(locationRecord));
                                                CopyEntryTimes(RecordHandle3.FromPointer(location), location);
                                                if (location.GetRecordCopy().Key == 0ul)
                                                {
                                                    result = -212;
                                                }
                                                else if (location.GetRecordCopy().Stamp == 0ul)
                                                {
                                                    result = -212;
                                                }
                                                else
                                                {
                                                    ulong textOffset = location.GetRecordCopy().Key;
                                                    ulong textSize = location.GetRecordCopy().Stamp;
                                                    // The text must fit into the 2048-byte sectorBuffer,
                                                    // which the next read fills.
                                                    if (textSize > 2048ul)
                                                    {
                                                        result = -212;
                                                    }
                                                    else
                                                    {
                                                        // Text offset is relative to the metadata area, so
                                                        // it is added onto the area offset already in
                                                        // offset.
                                                        offset += (long) textOffset;
                                                        status = ReadFromDriver(source, offset, (uint) textSize, sectorBuffer);
                                                        if (status != 0)
                                                        {
                                                            result = status;
                                                        }
                                                        else
                                                        {
                                                            BytePointer terminator = ResolveBytePointer(NativeString.EncodingKind);
                                                            BytePointer textBytes = BufferPointer.ToBytePointer(ref sectorBuffer);
                                                            // Searches only the bytes just read for the
                                                            // terminator, and stores the length found in
                                                            // text.ByteLength. If the terminator is missing
                                                            // within textSize, the metadata is rejected.
                                                            if (FindByteSequence(textBytes, (uint) textSize, terminator, ref text.ByteLength) == 0)
                                                            {
                                                                result = -212;
                                                            }
                                                            else
                                                            {
                                                                text.Bytes = BufferPointer.ToBytePointer(ref sectorBuffer);
                                                                // Clears the region before parsing, so no earlier
                                                                // content is mixed into the result.
                                                                ResetMetadataRoot(ref region);
                                                                if (ParseMetadata(ref region, ref text, NativeString.EncodingKind) == 0)
                                                                {
                                                                    result = -212;
                                                                }
                                                                else
                                                                {
                                                                    BytePointer uuid = BufferPointer.ToBytePointer(ref uuidBuffer);
                                                                    if (ValidateStripedVolume(ref region, uuid) == 0)
                                                                    {
                                                                        result = -212;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Only a region that passes ValidateStripedVolume
                                                                        // reaches FillSegmentTable, which indexes element
                                                                        // [0] lists without its own checks.
                                                                        FillSegmentTable(ref region, startSector, capacity, ref index, entries);
                                                                        result = 0;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new, unopened Loader. LoadDatImage fills it, and ReleaseReaderState clears it.
        /// </summary>
        public static Loader CreateReaderState()
        {
            var result = new Loader();

            return result;
        }

        /// <summary>
        /// Clears every stream, geometry field, counter and table reference without closing or
        /// freeing anything. Call it alone only when nothing is held. Otherwise use
        /// ReleaseReaderState, which releases first and then calls this.
        /// </summary>
        public static void ResetReaderState(Loader loader)
        {
            loader.SourceStream = null;
            loader.TargetStream = null;
            loader.Geometry.TotalSectors = 0u;
            loader.Geometry.Heads = 0u;
            loader.Geometry.SectorsPerTrack = 0u;
            loader.Geometry.SectorSize = 0u;
            loader.Count = 0u;
            loader.BlockSize = 0u;
            var pairs = PairHandle.FromPair(null);
            loader.Handles = pairs;
            var sectorOffsets = UIntPointer.FromValue(null);
            loader.FirstTable = sectorOffsets;
            var headerPositions = UIntPointer.FromValue(null);
            loader.SecondTable = headerPositions;
        }

        /// <summary>
        /// Closes both streams and frees the three tables if they are set, then resets the loader.
        /// The release must come before the reset, because the reset drops the references the
        /// releases need. Running it twice is harmless: the second call finds everything null.
        /// </summary>
        public static void ReleaseReaderState(Loader loader)
        {
            if (loader.SourceStream != null)
            {
                CloseStream(loader.SourceStream);
            }
            if (loader.TargetStream != null)
            {
                CloseStream(loader.TargetStream);
            }
            var empty = PairHandle.FromPair(null);
            if (PairHandle.DataNotEquals(loader.Handles, empty))
            {
                ReleaseObject(loader.Handles);
            }
            if (UIntPointer.AreNotEqual(loader.FirstTable, null))
            {
                ReleaseObject(loader.FirstTable);
            }
            if (UIntPointer.AreNotEqual(loader.SecondTable, null))
            {
                ReleaseObject(loader.SecondTable);
            }
            ResetReaderState(loader);
        }

        /// <summary>
        /// Opens a DAT floppy image and builds per-sector tables from its headers, then opens the
        /// companion data file, which has the same directory and name with a ".DAT" suffix. It
        /// returns 0 with both streams open. Codes: -201 open failure, -202 read failure, -204
        /// length query failure, -205 allocation failure, -206 bad format. Every failure path
        /// reaches ReleaseReaderState, so the loader never keeps a partial state.
        /// </summary>
        public static int LoadDatImage(Loader loader, BytePointer imagePath, byte mode)
        {
            long fileLength = 0L;
            var extensionBuffer = new BufferPointer(16u);
            var extension = default(NativeString);
            var extensionBytes = BufferPointer.ToBytePointer(ref extensionBuffer);
            extension.Bytes = extensionBytes;
            var header = new Frame2();
            var path = default(NativeString);
            var directory = default(NativeString);
            var name = default(NativeString);
            var suffix = default(NativeString);
            var pathBuffer = new BufferPointer(260u);
            var dataPath = default(StringBuffer);
            SetFromString(ref extension, ".DAT", NativeString.EncodingKind);
            int status;
            if (TryOpenFile(imagePath, mode, ref loader.SourceStream) == 0)
            {
                status = -201;
            }
            else if (TryGetLength(loader.SourceStream, ref fileLength) == 0)
            {
                status = -204;
            }
            else if (Frame2.FrameSize() > fileLength)
            {
                status = -206;
            }
            else
            {
                var headerMemory = Frame2.ToMemory(Frame2.Copy(header));
                if (TryReadBlock(loader.SourceStream, 0L, Frame2.FrameSize(), headerMemory) == 0)
                {
                    status = -202;
                }
                else
                {
                    var signature = BytePointer.FromString("ver 1.10  ");
                    var head = header.Head;
                    var headBytes = BufferPointer.ToBytePointer(ref head);
                    // The header is accepted if its first 10 bytes match any one of three
                    // signatures, tried in turn.
                    bool known = BytePointer.Compare(ref headBytes, ref signature, 10) == 0;
                    if (!known)
                    {
                        var signature2 = BytePointer.FromString("2DD ver1.0");
                        var head2 = header.Head;
                        var headBytes2 = BufferPointer.ToBytePointer(ref head2);
                        known = BytePointer.Compare(ref headBytes2, ref signature2, 10) == 0;
                    }
                    if (!known)
                    {
                        var signature3 = BytePointer.FromString("");
                        var head3 = header.Head;
                        var headBytes3 = BufferPointer.ToBytePointer(ref head3);
                        known = BytePointer.Compare(ref headBytes3, ref signature3, 10) == 0;
                    }
                    if (!known)
                    {
                        status = -206;
                    }
                    else
                    {
                        // Two tracks per Flag value, one per head, which matches Heads = 2 below.
                        // Example: Flag 80 gives 160 track headers.
                        uint trackCount = header.Flag*2u;
                        // Cheap lower bound: the header plus all track headers must fit. Sector
                        // headers are checked one at a time as they are read.
                        if ((long) (Frame2.FrameSize() + (ulong) FlagPair.FlagSize()*trackCount) > fileLength)
                        {
                            status = -206;
                        }
                        else
                        {
                            loader.Geometry.Heads = 2u;
                            loader.Geometry.SectorsPerTrack = 0u;
                            loader.Geometry.SectorSize = 0u;
                            long position = Frame2.FrameSize();
                            loader.Count = 0u;
                            loader.BlockSize = 0u;
                            byte sizeCode = 255;
                            uint sectorIndex = 0u;
                            uint storedCount = 0u;
                            status = 0;
                            // Headers are read in file order, with one track header followed by
                            // that track's sector headers. position tracks the file offset
                            // throughout.
                            for (uint track = 0u; track < trackCount; track += 1u)
                            {
                                var trackHeader = new FlagPair();
                                if (position + FlagPair.FlagSize() > fileLength)
                                {
                                    status = -206;
                                    break;
                                }
                                var trackMemory = FlagPair.ToMemory(FlagPair.Copy(trackHeader));
                                if (TryReadBlock(loader.SourceStream, position, FlagPair.FlagSize(), trackMemory) == 0)
                                {
                                    status = -202;
                                    break;
                                }
                                position += FlagPair.FlagSize();
                                // The first track fixes SectorsPerTrack and triggers allocation of
                                // the three per-sector tables. Every later track must report the
                                // same count.
                                if (loader.Geometry.SectorsPerTrack == 0u)
                                {
                                    loader.Geometry.SectorsPerTrack = trackHeader.First;
                                    if (loader.Geometry.SectorsPerTrack == 0u)
                                    {
                                        status = -206;
                                        break;
                                    }
                                    ulong totalSectors = (ulong) loader.Geometry.SectorsPerTrack*trackCount;
                                    // Each sector has a header in the image, so the total count
                                    // cannot exceed fileLength divided by the header size. The
                                    // uint.MaxValue/4 limit keeps TotalSectors*4 table sizes from
                                    // wrapping. Example: 9 sectors × 160 tracks = 1440 sectors.
                                    if (totalSectors > (ulong) (fileLength/ByteBlock.BlockSize()) || totalSectors > uint.MaxValue/4u)
                                    {
                                        status = -206;
                                        break;
                                    }
                                    loader.Geometry.TotalSectors = loader.Geometry.SectorsPerTrack*trackCount;
                                    // Handles holds each sector's two header bytes, FirstTable
                                    // holds its index into the data file, and SecondTable holds
                                    // its header's file offset. All three are indexed by the
                                    // linear sector number.
                                    loader.Handles = PairHandle.FromMemory(CreateBuffer(BytePair.PairSize()*loader.Geometry.TotalSectors));
                                    var empty = PairHandle.FromPair(null);
                                    if (PairHandle.DataEquals(loader.Handles, empty))
                                    {
                                        status = -205;
                                        break;
                                    }
                                    var offsetBuffer = CreateBuffer(loader.Geometry.TotalSectors*4u);
                                    loader.FirstTable = UIntPointer.FromBufferPointer(ref offsetBuffer);
                                    if (UIntPointer.AreEqual(loader.FirstTable, null))
                                    {
                                        status = -205;
                                        break;
                                    }
                                    var positionBuffer = CreateBuffer(loader.Geometry.TotalSectors*4u);
                                    loader.SecondTable = UIntPointer.FromBufferPointer(ref positionBuffer);
                                    if (UIntPointer.AreEqual(loader.SecondTable, null))
                                    {
                                        status = -205;
                                        break;
                                    }
                                }
                                else if (trackHeader.First != loader.Geometry.SectorsPerTrack)
                                {
                                    status = -206;
                                    break;
                                }
                                // Each track header's Second must be 1. Any other value rejects
                                // the image.
                                if (trackHeader.Second != 1)
                                {
                                    status = -206;
                                    break;
                                }
                                for (uint sector = 0u; sector < trackHeader.First; sector += 1u)
                                {
                                    var sectorHeader = new ByteBlock();
                                    if (position + ByteBlock.BlockSize() > fileLength)
                                    {
                                        status = -206;
                                        break;
                                    }
                                    // Records the header offset before the read, so it is stored
                                    // even for the sector whose read then fails.
                                    loader.SecondTable[(int) sectorIndex] = (uint) position;
                                    var sectorMemory = ByteBlock.ToMemory(ByteBlock.Copy(sectorHeader));
                                    if (TryReadBlock(loader.SourceStream, position, ByteBlock.BlockSize(), sectorMemory) == 0)
                                    {
                                        status = -202;
                                        break;
                                    }
                                    position += ByteBlock.BlockSize();
                                    // The first sector's size code fixes SectorSize as 128 shifted
                                    // left by the code: 0→128, 1→256, 2→512, 3→1024, 4→2048. Other
                                    // codes, or a later sector with a different code, reject the
                                    // image.
                                    if (loader.Geometry.SectorSize == 0u)
                                    {
                                        sizeCode = sectorHeader.Flag5;
                                        switch (sectorHeader.Flag5)
                                        {
                                            case 0:
                                                loader.Geometry.SectorSize = 128u;
                                                break;
                                            case 1:
                                                loader.Geometry.SectorSize = 256u;
                                                break;
                                            case 2:
                                                loader.Geometry.SectorSize = 512u;
                                                break;
                                            case 3:
                                                loader.Geometry.SectorSize = 1024u;
                                                break;
                                            case 4:
                                                loader.Geometry.SectorSize = 2048u;
                                                break;
                                            default:
                                                status = -206;
                                                break;
                                        }
                                        // The break inside the switch only leaves the switch, so
                                        // this second break is what leaves the sector loop.
                                        if (status != 0)
                                        {
                                            break;
                                        }
                                    }
                                    else if (sizeCode != sectorHeader.Flag5)
                                    {
                                        status = -206;
                                        break;
                                    }
                                    loader.Handles[(int) sectorIndex].First = sectorHeader.Flag0;
                                    loader.Handles[(int) sectorIndex].Second = sectorHeader.Flag1;
                                    // FirstTable gets the number of stored sectors seen so far.
                                    // For a stored sector this is its slot in the data file, so
                                    // the first stored sector maps to slot 0.
                                    loader.FirstTable[(int) sectorIndex] = storedCount;
                                    // Flag0 of 0 means the sector's bytes are in the data file, so
                                    // it takes the next slot. Flag0 of 1 means the sector is
                                    // filled with the byte in Flag1 and uses no slot. Any other
                                    // value is a format error.
                                    if (loader.Handles[(int) sectorIndex].First == 0)
                                    {
                                        // Count ends up as the linear index of the last stored
                                        // sector, while BlockSize counts all stored sectors.
                                        loader.Count = sectorIndex;
                                        loader.BlockSize += 1u;
                                        storedCount += 1u;
                                    }
                                    else if (loader.Handles[(int) sectorIndex].First != 1)
                                    {
                                        status = -206;
                                        break;
                                    }
                                    sectorIndex += 1u;
                                }
                                // A break out of the sector loop leaves status nonzero. This
                                // passes it on to the track loop.
                                if (status != 0)
                                {
                                    break;
                                }
                            }
                            if (status == 0)
                            {
                                AssignBytes(ref path, imagePath);
                                // Splits the image path and rebuilds it as directory + name +
                                // ".DAT" in a 260-byte buffer with a terminating NUL. The original
                                // suffix is dropped.
                                SplitSuffixDefault(ref path, ref directory, ref name, ref suffix);
                                InitBuffer(ref dataPath, pathBuffer, 0u, 260u);
                                TryAppendSlice(ref dataPath, ref directory);
                                TryAppendSlice(ref dataPath, ref name);
                                TryAppendSlice(ref dataPath, ref extension);
                                TryAppendNul(ref dataPath);
                                if (TryOpenFile(BufferPointer.ToBytePointer(ref pathBuffer), mode, ref loader.TargetStream) == 0)
                                {
                                    status = -201;
                                }
                                else if (TryGetLength(loader.TargetStream, ref fileLength) == 0)
                                {
                                    status = -204;
                                }
                                else if ((long) ((ulong) storedCount*loader.Geometry.SectorSize) != fileLength)
                                {
                                    status = -206;
                                }
                                else
                                {
                                    // Success returns here directly, skipping the
                                    // ReleaseReaderState call that every failure path falls
                                    // through to.
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
            ReleaseReaderState(loader);
            return status;
        }

        /// <summary>
        /// Copies the geometry that LoadDatImage set. Before a successful load, or after a release,
        /// every field is 0.
        /// </summary>
        public static void GetReaderParams(Loader loader, ref DiskGeometry2 geometry)
        {
            geometry = loader.Geometry;
        }

        /// <summary>
        /// Reads length bytes starting at a byte offset in the logical disk into destination,
        /// sector by sector. It returns -207 if the range falls outside TotalSectors × SectorSize,
        /// or passes on the first nonzero status from ReadChunkInto. A zero length returns 0
        /// without reading.
        /// </summary>
        public static int ReadRangeInto(Loader loader, long offset, uint length, BufferPointer destination)
        {
            if (offset < 0L || offset + (long)(ulong)length > (long) ((ulong) loader.Geometry.TotalSectors*loader.Geometry.SectorSize))
            {
                return -207;
            }
            var range = default(ClusterRange);
            // The cursor splits the range at sector boundaries. Each step covers at most one
            // sector, so ReadChunkInto never crosses a sector.
            InitChunkCursor(ref range, loader.Geometry.SectorSize, (ulong)offset, length);
            while (HasChunkRemaining(ref range) != 0)
            {
                int status = ReadChunkInto(loader, range.ChunkIndex, range.ChunkOffset, range.ChunkLength, destination);
                if (status != 0)
                {
                    return status;
                }
                // Moves the local destination forward by the bytes just written, so the next piece
                // lands right after them.
                destination = BufferPointer.Add(ref destination, (int) range.ChunkLength);
                AdvanceChunkCursor(ref range);
            }
            return 0;
        }

        /// <summary>
        /// Serves one piece of one sector. A stored sector (First == 0) is read from the data file
        /// at its slot × SectorSize + offset. Otherwise length bytes of destination are filled with
        /// the sector's fill byte. chunk must be below TotalSectors, which ReadRangeInto's bounds
        /// check ensures.
        /// </summary>
        public static int ReadChunkInto(Loader loader, uint chunk, uint offset, uint length, BufferPointer destination)
        {
            int result;
            if (loader.Handles[(int)chunk].First == 0)
            {
                if (TryReadBlock(loader.TargetStream, (long) loader.FirstTable[(int)chunk]*loader.Geometry.SectorSize + offset, length, destination) == 0)
                {
                    result = -202;
                    return result;
                }
            }
            else
            {
                BufferPointer.Fill(destination, loader.Handles[(int)chunk].Second, (int) length);
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Sets up the first piece of a range. Example: chunkSize 512, offset 1000, length 100
        /// gives ChunkIndex 1, ChunkOffset 488, and ChunkLength 24, that is 512 − 488, since 24 is
        /// below 100.
        /// </summary>
        public static void InitChunkCursor(ref ClusterRange range, uint chunkSize, ulong offset, ulong length)
        {
            range.ChunkSize = chunkSize;
            range.StartOffset = offset;
            range.TotalLength = length;
            range.ChunkIndex = (uint) (range.StartOffset/(ulong) range.ChunkSize);
            range.ChunkOffset = (uint) (range.StartOffset%(ulong) range.ChunkSize);
            range.ChunkLength = range.ChunkSize - range.ChunkOffset;
            // A range that ends inside its first chunk is cut to its total length. Example: offset
            // 1000 and length 10 give ChunkLength 10.
            if (range.ChunkLength > range.TotalLength)
            {
                range.ChunkLength = (uint) range.TotalLength;
            }
            range.Remaining = range.TotalLength;
        }

        /// <summary>
        /// Returns 1 while bytes remain. A zero-length range gives 0 at once.
        /// </summary>
        public static byte HasChunkRemaining(ref ClusterRange range)
        {
            byte result;
            if (range.Remaining > 0ul)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Consumes the current piece, then moves to the start of the next chunk. Continuing the
        /// example: Remaining 100 − 24 = 76, ChunkIndex 2, ChunkOffset 0, ChunkLength 76. The next
        /// advance makes Remaining 0.
        /// </summary>
        public static void AdvanceChunkCursor(ref ClusterRange range)
        {
            range.Remaining -= (ulong) range.ChunkLength;
            range.ChunkIndex += 1u;
            range.ChunkOffset = 0u;
            if (range.Remaining > range.ChunkSize)
            {
                range.ChunkLength = range.ChunkSize;
            }
            else
            {
                range.ChunkLength = (uint) range.Remaining;
            }
        }

        /// <summary>
        /// Absolute byte position of the current piece. In the first example it gives 512 × 1 + 488
        /// = 1000, the original offset.
        /// </summary>
        public static ulong GetChunkOffset(ref ClusterRange range)
        {
            return ((ulong) range.ChunkSize*range.ChunkIndex + range.ChunkOffset);
        }

        /// <summary>
        /// Same splitting as InitChunkCursor, but in 32-bit arithmetic with unitSize as the piece
        /// size. Example: unitSize 8, offset 5, length 20 give SectorIndex 0, SectorOffset 5,
        /// SectorLength 3.
        /// </summary>
        public static void InitBitCursor(ref BitCursor cursor, uint unitSize, uint offset, uint length)
        {
            cursor.UnitSize = unitSize;
            cursor.StartOffset = offset;
            cursor.TotalLength = length;
            cursor.SectorIndex = cursor.StartOffset/cursor.UnitSize;
            cursor.SectorOffset = cursor.StartOffset%cursor.UnitSize;
            cursor.SectorLength = cursor.UnitSize - cursor.SectorOffset;
            if (cursor.SectorLength > cursor.TotalLength)
            {
                cursor.SectorLength = cursor.TotalLength;
            }
            cursor.Remaining = cursor.TotalLength;
        }

        public static byte HasBitsRemaining(ref BitCursor cursor)
        {
            byte result;
            if (cursor.Remaining > 0u)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Continuing that example: Remaining 17 and SectorLength 8, then Remaining 9 and
        /// SectorLength 8, then Remaining 1 and SectorLength 1.
        /// </summary>
        public static void AdvanceBitCursor(ref BitCursor cursor)
        {
            cursor.Remaining -= cursor.SectorLength;
            cursor.SectorIndex += 1u;
            cursor.SectorOffset = 0u;
            if (cursor.Remaining > cursor.UnitSize)
            {
                cursor.SectorLength = cursor.UnitSize;
            }
            else
            {
                cursor.SectorLength = cursor.Remaining;
            }
        }

        public static uint GetBitCursorPosition(ref BitCursor cursor)
        {
            return (cursor.UnitSize*cursor.SectorIndex + cursor.SectorOffset);
        }

        /// <summary>
        /// Least-significant-bit-first test. Example: bitIndex 10 reads byte 1 with mask 0x04.
        /// </summary>
        public static byte TestBit(uint bitIndex, BytePointer bits)
        {
            uint byteIndex = bitIndex/8u;
            uint bitOffset = bitIndex%8u;
            var mask = (byte) (1u << (int) bitOffset);
            byte result;
            if ((bits[(int) byteIndex] & mask) != 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Most-significant-bit-first test. Example: bitIndex 10 reads byte 1 with mask 0x20, since
        /// the offset 2 becomes 7 − 2 = 5.
        /// </summary>
        public static byte TestBitReversed(uint bitIndex, BytePointer bits)
        {
            uint byteIndex = bitIndex/8u;
            uint bitOffset = bitIndex%8u;
            bitOffset = 7u - bitOffset;
            var mask = (byte) (1u << (int) bitOffset);
            byte result;
            if ((bits[(int) byteIndex] & mask) != 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Uses the same bit order as TestBit. It sets with OR, or clears by ANDing with the
        /// inverted mask, leaving the other seven bits of the byte unchanged.
        /// </summary>
        public static void SetBit(uint bitIndex, BufferPointer bits, byte value)
        {
            uint byteIndex = bitIndex/8u;
            uint bitOffset = bitIndex%8u;
            var mask = (byte) (1u << (int) bitOffset);
            if (value != 0)
            {
                bits[(int) byteIndex] |= mask;
            }
            else
            {
                mask = (byte) ~(uint) mask;
                bits[(int) byteIndex] &= mask;
            }
        }

        public static byte GetLowByte(ushort value)
        {
            byte result = (byte) value;

            return result;
        }

        public static byte GetHighByte(ushort value)
        {
            byte result = (byte) (value >> 8);

            return result;
        }

        public static ushort MakeUInt16(byte low, byte high)
        {
            // Example: low 0x34 and high 0x12 give 0x1234.
            ushort result = (ushort) (((uint) high << 8) + low);

            return result;
        }

        public static byte GetUInt32Bits0To7(uint value)
        {
            byte result = (byte) value;

            return result;
        }

        public static byte GetUInt32Bits8To15(uint value)
        {
            byte result = (byte) (value >> 8);

            return result;
        }

        public static byte GetUInt32Bits16To23(uint value)
        {
            byte result = (byte) (value >> 16);

            return result;
        }

        public static byte GetUInt32Bits24To31(uint value)
        {
            byte result = (byte) (value >> 24);

            return result;
        }

        public static ushort GetUInt32Bits0To15(uint value)
        {
            ushort result = (ushort) value;

            return result;
        }

        /// <summary>
        /// Middle 16 bits. Example: 0x12345678 gives 0x3456.
        /// </summary>
        public static ushort GetUInt32Bits8To23(uint value)
        {
            ushort result = (ushort) (value >> 8);

            return result;
        }

        public static ushort GetUInt32Bits16To31(uint value)
        {
            ushort result = (ushort) (value >> 16);

            return result;
        }

        public static uint MakeUInt32(ushort low, ushort high)
        {
            uint result = ((uint) high << 16) + low;

            return result;
        }

        /// <summary>
        /// Packs low into bits 0–7, middle into bits 8–23 and high into bits 24–31, with no
        /// overlap. Example: 0x78, 0x3456 and 0x12 give 0x12345678.
        /// </summary>
        public static uint MakeUInt32FromParts(byte low, ushort middle, byte high)
        {
            uint result = low + ((uint) middle << 8) + ((uint) high << 24);

            return result;
        }

        public static byte GetUInt64Bits0To7(ulong value)
        {
            byte result = (byte) value;

            return result;
        }

        public static byte GetUInt64Bits8To15(ulong value)
        {
            byte result = (byte) (value >> 8);

            return result;
        }

        public static byte GetUInt64Bits16To23(ulong value)
        {
            byte result = (byte) (value >> 16);

            return result;
        }

        public static byte GetUInt64Bits24To31(ulong value)
        {
            byte result = (byte) (value >> 24);

            return result;
        }

        public static byte GetUInt64Bits32To39(ulong value)
        {
            byte result = (byte) (value >> 32);

            return result;
        }

        public static byte GetUInt64Bits40To47(ulong value)
        {
            byte result = (byte) (value >> 40);

            return result;
        }

        public static byte GetUInt64Bits48To55(ulong value)
        {
            byte result = (byte) (value >> 48);

            return result;
        }

        public static byte GetUInt64Bits56To63(ulong value)
        {
            byte result = (byte) (value >> 56);

            return result;
        }

        public static ushort GetUInt64Bits0To15(ulong value)
        {
            var result = (ushort) value;
            return result;
        }

        public static ushort GetUInt64Bits8To23(ulong value)
        {
            var result = (ushort) (value >> 8);
            return result;
        }

        public static ushort GetUInt64Bits16To31(ulong value)
        {
            var result = (ushort) (value >> 16);
            return result;
        }

        /// <summary>
        /// Bits 24–39 straddle the two 32-bit halves. Example: 0x0000_00AB_CD00_0000 gives 0xABCD.
        /// </summary>
        public static ushort GetUInt64Bits24To39(ulong value)
        {
            var result = (ushort) (value >> 24);
            return result;
        }

        public static ushort GetUInt64Bits32To47(ulong value)
        {
            var result = (ushort) (value >> 32);
            return result;
        }

        public static ushort GetUInt64Bits40To55(ulong value)
        {
            var result = (ushort) (value >> 40);
            return result;
        }

        public static ushort GetUInt64Bits48To63(ulong value)
        {
            var result = (ushort) (value >> 48);
            return result;
        }

        /// <summary>
        /// word0 fills the low 16 bits and word3 the high 16 bits. The fields do not overlap, so
        /// the additions act as OR.
        /// </summary>
        public static ulong MakeUInt64FromWords(ushort word0, ushort word1, ushort word2, ushort word3)
        {
            ulong result = ((ulong) word3 << 48) + ((ulong) word2 << 32) + ((ulong) word1 << 16) + word0;

            return result;
        }

        /// <summary>
        /// Packs low into bits 0–7, part1 into 8–23, part2 into 24–39, part3 into 40–55 and high
        /// into 56–63, the layout the 8-bit and 16-bit getters above read back.
        /// </summary>
        public static ulong MakeUInt64FromParts(byte low, ushort part1, ushort part2, ushort part3, byte high)
        {
            ulong result = ((ulong) high << 56) + ((ulong) part3 << 40) + ((ulong) part2 << 24) + ((ulong) part1 << 8) + low;

            return result;
        }

        /// <summary>
        /// Returns the same reference it was given. Nothing is copied.
        /// </summary>
        public static object PassThrough(object value)
        {
            object result = value;

            return result;
        }

        /// <summary>
        /// Copies each public field of source's runtime type onto target, read and set through
        /// reflection. target has to be an instance of that type or one derived from it, or
        /// FieldInfo.SetValue throws. Non-public fields and properties are not copied.
        /// </summary>
        public static void CopyFieldValues(object source, object target)
        {
            var fields = source.GetType().GetFields();
            int index = 0;
            System.Reflection.FieldInfo fieldInfo;
            while (index < fields.Length)
            {
                fieldInfo = fields[index];
                fieldInfo.SetValue(target, fieldInfo.GetValue(source));
                index++;
            }
        }

        public static ushort ReadUInt16LittleEndian(BytePointer data)
        {
            // data[0] is the low byte. Example: bytes 0x34, 0x12 give 0x1234.
            ushort result = (ushort) (data[0] + ((uint) data[1] << 8));

            return result;
        }

        public static ushort ReadUInt16BigEndian(BytePointer data)
        {
            // data[0] is the high byte. Example: bytes 0x12, 0x34 give 0x1234.
            ushort result = (ushort) (data[1] + ((uint) data[0] << 8));

            return result;
        }

        public static uint ReadUInt32LittleEndian(BytePointer data)
        {
            uint value = 0u;
            // Walks from data[3] down to data[0], shifting each earlier byte up, so data[0] ends
            // in the low byte. Example: bytes 01 02 03 04 give 0x04030201.
            for (uint index = 0u; index < 4u; index += 1u)
            {
                value <<= 8;
                value += data[(int) (3u - index)];
            }
            uint result = value;

            return result;
        }

        public static uint ReadUInt32BigEndian(BytePointer data)
        {
            uint value = 0u;
            // Walks forward, so data[0] ends in the high byte. Example: bytes 01 02 03 04 give
            // 0x01020304.
            for (uint index = 0u; index < 4u; index += 1u)
            {
                value <<= 8;
                value += data[(int) index];
            }
            uint result = value;

            return result;
        }

        public static ulong ReadUInt64LittleEndian(BytePointer data)
        {
            ulong value = 0ul;
            // Eight-byte version of the little-endian loop. data[7] enters first and ends in the
            // top byte.
            for (uint index = 0u; index < 8u; index += 1u)
            {
                value <<= 8;
                value += data[(int) (7u - index)];
            }
            ulong result = value;

            return result;
        }

        public static ulong ReadUInt64BigEndian(BytePointer data)
        {
            ulong value = 0ul;
            for (uint index = 0u; index < 8u; index += 1u)
            {
                value <<= 8;
                value += data[(int) index];
            }
            ulong result = value;

            return result;
        }

        public static void WriteUInt16LittleEndian(ushort value, BufferPointer target)
        {
            target[0] = (byte) (value & 255);
            target[1] = (byte) (value >> 8);
        }

        public static void WriteUInt16BigEndian(ushort value, BufferPointer target)
        {
            target[0] = (byte) (value >> 8);
            target[1] = (byte) (value & 255);
        }

        /// <summary>
        /// Returns 0 at the first nonzero byte, otherwise 1. A length of 0 returns 1 without
        /// reading anything.
        /// </summary>
        public static byte IsRangeZero(BytePointer data, uint length)
        {
            uint index = 0u;
            byte result;
            while (index < length)
            {
                if (data[(int) index] != 0)
                {
                    result = 0;
                    return result;
                }
                index += 1u;
            }
            result = 1;
            return result;
        }

        /// <summary>
        /// Ceiling division for positive divisors. Example: 1000 and 512 give (1000 + 511) / 512 =
        /// 2. A divisor of 0 throws DivideByZeroException.
        /// </summary>
        public static long DivideRoundUpInt64(long value, long divisor)
        {
            long adjustment = divisor - 1L;
            long adjusted = value + adjustment;
            long quotient = adjusted/divisor;
            long result = quotient;

            return result;
        }

        /// <summary>
        /// Same rounding in unsigned 32-bit arithmetic. Example: 1024 and 512 give 1535 / 512 = 2.
        /// </summary>
        public static uint DivideRoundUpUInt32(uint value, uint divisor)
        {
            uint adjustment = divisor - 1u;
            uint adjusted = value + adjustment;
            uint quotient = adjusted/divisor;
            uint result = quotient;

            return result;
        }

        public static byte IsPowerOfTwo(uint value)
        {
            byte result;
            // A power of two has one set bit, so clearing its lowest set bit leaves 0. A value of
            // 0 also yields 1 here, because 0 & 0xFFFFFFFF is 0.
            if ((ulong) (value & value - 1u) == 0ul)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }
}
