/*
 * Reads disk images of several layouts and routes opened images through one handle. An indexed
 * container (IndexWriter) holds several disks: OpenGeometry selects one by index, checks its
 * per-track headers and sets its geometry, and ReadExtent and ReadSegment then turn byte ranges
 * into file positions that skip a 16-byte prefix before every sector. A track archive
 * (ArchiveState) is set up by InitSession from a type byte and per-track presence flags, and its
 * reads zero-fill absent tracks. ExecuteAt tries the Dispatcher's open handlers by format number,
 * and each Open method stores a format state in a Tag whose Kind indexes the close, geometry and
 * read tables (or is -1 or -5, handled directly), so a Tag is opened, read through ReadFromDriver
 * or QueryGeometry, then closed with CloseDriver. On an open Tag, AcquireHandle or AcquireCell
 * build a cursor of blocks, each probed by file-system readers whose used-sector state
 * ReadMappedRange turns into a bitmap.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        /// <summary>
        /// Reads length bytes at byte offset of the disk chosen by OpenGeometry into buffer, one
        /// track-sized piece at a time. The chunk cursor gets the track size, and each piece goes
        /// to ReadSegment with ChunkIndex as the track and ChunkOffset as the offset inside it. The
        /// first nonzero status from ReadSegment is returned at once, with the earlier pieces
        /// already in buffer.
        /// </summary>
        public static int ReadExtent(Buffers.IndexWriter writer, long offset, uint length, Buffers.BufferPointer buffer)
        {
            Buffers.ClusterRange range = default(Buffers.ClusterRange);
            int result;
            // The disk size is computed as a long so that a large disk does not wrap in uint
            // arithmetic. A range that ends exactly at the disk size is still allowed; anything
            // past it is -207 before any read.
            if (offset + length > (long)writer.Header.TotalSectors * writer.Header.SectorSize)
            {
                result = -207;
            }
            else
            {
                // Bytes per track, for example 18 sectors of 512 bytes give 9216, taken from the
                // geometry OpenGeometry stored in Header.
                uint trackSize = writer.Header.SectorSize * writer.Header.SectorsPerTrack;
                InitChunkCursor(ref range, trackSize, (ulong)offset, length);
                while (HasChunkRemaining(ref range) != 0)
                {
                    int status = ReadSegment(writer, range.ChunkIndex, range.ChunkOffset, range.ChunkLength, buffer);
                    if (status != 0)
                    {
                        return status;
                    }
                    // Moves buffer past the bytes just read so that the next piece lands right
                    // after them.
                    buffer = Buffers.BufferPointer.Add(ref buffer, (int)range.ChunkLength);
                    AdvanceChunkCursor(ref range);
                }
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Reads length bytes starting offset bytes into track of the selected disk. Inside the
        /// image each sector is stored as a 16-byte prefix followed by SectorSize data bytes. The
        /// bit cursor, given the sector size, splits the request into per-sector pieces, and the
        /// file position skips the prefix of every sector. Returns -202 on the first failed read.
        /// </summary>
        public static int ReadSegment(Buffers.IndexWriter writer, uint track, uint offset, uint length, Buffers.BufferPointer buffer)
        {
            Buffers.BitCursor cursor = default(Buffers.BitCursor);
            InitBitCursor(ref cursor, writer.Header.SectorSize, offset, length);
            while (HasBitsRemaining(ref cursor) != 0)
            {
                Buffers.BufferCursor offsets = writer.Buffer2;
                Buffers.UIntPointer entries = writer.Entries.Payload;
                // Position = start of the selected record (offsets[writer.Offset]) + the track's
                // entry + (SectorSize+16) for each earlier sector + 16 for this sector's prefix +
                // the offset inside the sector. With base 32, entry 4096, SectorSize 512, sector 2
                // and offset 10: 32 + 4096 + 1056 + 16 + 10 = 5210.
                if (TryReadBlock(writer.Stream,
                    (long)offsets[(int)writer.Offset] + entries[(int)track] + (writer.Header.SectorSize + 16u)*cursor.SectorIndex + 16L + cursor.SectorOffset, cursor.SectorLength, buffer) == 0)
                {
                    return -202;
                }
                // Advances by the piece just read so that consecutive sectors fill buffer without
                // gaps even though their prefixes lie between them in the file.
                buffer = Buffers.BufferPointer.Add(ref buffer, (int)cursor.SectorLength);
                AdvanceBitCursor(ref cursor);
            }
            return 0;
        }
        /// <summary>
        /// Writes one text line per index into lines, starting at element lines.Index, and then
        /// sets count to writer.Length. Each index's record is read first from its offset in
        /// writer.Buffer2. A failed read returns -202 with count untouched and the earlier lines
        /// already written. Each Label receives 34 bytes.
        /// </summary>
        public static int BuildOffsetTable(Buffers.IndexWriter writer, ref uint count, Buffers.ElementCursor lines)
        {
            uint index = 0;
            while (index < writer.Length)
            {
                Buffers.IndexRecord record = new Buffers.IndexRecord();
                Buffers.BufferPointer recordBytes = Buffers.IndexRecord.ToSlice(Buffers.IndexRecord.Copy(record));
                Buffers.BufferCursor offsets = writer.Buffer2;
                if (TryReadBlock(writer.Stream, (long)offsets[(int)index], Buffers.IndexRecord.RecordSize(), recordBytes) == 0)
                {
                    return -202;
                }
                // Line layout: bytes 0-8 hold 'OFFSET = ', bytes 9-16 the record's offset as an
                // 8-wide right-aligned decimal, bytes 17-32 the first 16 bytes of the record
                // header, and byte 33 a zero.
                Buffers.BufferPointer label = lines.Elements[lines.Index + (int)index].Label;
                Buffers.BytePointer prefix = Buffers.BytePointer.FromString("OFFSET = ");
                Buffers.BufferPointer.CopyFromBytes(ref prefix, ref label, 9);
                Buffers.BufferPointer line = lines.Elements[lines.Index + (int)index].Label;
                Buffers.BufferPointer number = Buffers.BufferPointer.Add(ref line, 9);
                Buffers.BufferCursor values = writer.Buffer2;
                // The number printed is the same Buffer2 value the record was read from. Values
                // above 99999999 lose their high digits in WriteDecimalPadded.
                WriteDecimalPadded((uint)values[(int)index], 8u, number);
                Buffers.BufferPointer start = lines.Elements[lines.Index + (int)index].Label;
                Buffers.BufferPointer afterNumber = Buffers.BufferPointer.Add(ref start, 8);
                // 8 + 9 = 17, so the header text starts right after the 8-digit field that began
                // at byte 9.
                Buffers.BufferPointer text = Buffers.BufferPointer.Add(ref afterNumber, 9);
                Buffers.BufferPointer header = record.Header;
                Buffers.BytePointer source = Buffers.BufferPointer.ToBytePointer(ref header);
                Buffers.BufferPointer.CopyFromBytes(ref source, ref text, 16);
                Buffers.BufferPointer terminator = lines.Elements[lines.Index + (int)index].Label;
                terminator[33] = 0;
                index = index + 1;
            }
            // Set only after every line is written, so a caller sees a count only when the whole
            // table is complete.
            count = writer.Length;
            return 0;
        }
        /// <summary>
        /// Makes index the selected disk. It reads the index record, counts the track entries,
        /// reads every track header, and accepts the disk only if all tracks agree on sectors per
        /// track and sector size and the combination is one listed below for the record's Version.
        /// On success, Header gets the geometry and writer.Offset becomes index, which ReadSegment
        /// then uses. Returns -207 for an index at or past writer.Length, -202 for a failed read,
        /// -205 when the track header buffer can't be made, and -206 for a rejected layout.
        /// </summary>
        public static int OpenGeometry(Buffers.IndexWriter writer, uint index)
        {
            Buffers.RecordView records = Buffers.RecordView.FromRecord((Buffers.Record)null);
            if (index >= writer.Length)
            {
                return -207;
            }
            Buffers.BufferPointer headerBytes = Buffers.IndexRecord.ToSlice(Buffers.IndexRecord.Copy(writer.Entries));
            Buffers.BufferCursor offsets = writer.Buffer2;
            if (TryReadBlock(writer.Stream, (long)offsets[(int)index], Buffers.IndexRecord.RecordSize(), headerBytes) == 0)
            {
                return -202;
            }
            uint trackCount = 0;
            // Tracks are the leading nonzero entries of the payload, at most 164. The first zero
            // entry ends the list, and any later entries are ignored.
            while (trackCount < 164)
            {
                Buffers.UIntPointer entries = writer.Entries.Payload;
                if (entries[(int)trackCount] == 0)
                {
                    break;
                }
                trackCount = trackCount + 1;
            }
            // One track header per counted track, HeaderSize bytes each.
            records = Buffers.RecordView.FromRef(CreateBuffer(Buffers.Record.HeaderSize()*trackCount));
            Buffers.RecordView empty = Buffers.RecordView.FromRecord((Buffers.Record)null);
            if (Buffers.RecordView.IsEqual(records, empty))
            {
                // Reads the record of writer.Offset, the index still selected, back into
                // headerBytes before returning -205, so that a failed switch does not leave the
                // other index's record there.
                TryReadBlock(writer.Stream, (long)offsets[(int)writer.Offset], Buffers.IndexRecord.RecordSize(), headerBytes);
                return -205;
            }
            int result = 0;
            // Each track header lies at the record's offset plus that track's entry. The loop
            // condition stops at the first failed read, leaving result at -202.
            for (uint track = 0; result == 0 && track < trackCount; track = track + 1)
            {
                Buffers.BufferPointer recordBytes = Buffers.Record.ToBuffer(Buffers.Record.Copy(records[(int)track]));
                Buffers.BufferCursor trackOffsets = writer.Buffer2;
                Buffers.UIntPointer entries = writer.Entries.Payload;
                if (TryReadBlock(writer.Stream, (long)trackOffsets[(int)index] + entries[(int)track], Buffers.Record.HeaderSize(), recordBytes) == 0)
                {
                    result = -202;
                }
            }
            if (result == 0)
            {
                // Track 0's Version field is taken as sectors per track and its Checksum field as
                // sector size. The later loop compares every other track against these two values.
                uint sectorsPerTrack = records[0].Version;
                uint sectorSize = records[0].Checksum;
                // result starts at -206 and only a listed layout sets it to 0, so any other
                // Version or combination is refused.
                result = -206;
                // Accepted layouts: Version 0 with 80 tracks and Version 16 with 160 tracks, both
                // of 8 or 9 sectors of 512 bytes; Version 32 with 154 tracks of 8 sectors of 1024
                // bytes, or 160 tracks of 15 or 18 sectors of 512 bytes.
                if (writer.Entries.Version == 0)
                {
                    if (trackCount == 80 && (sectorsPerTrack == 8 || sectorsPerTrack == 9) && sectorSize == 512)
                    {
                        result = 0;
                    }
                }
                else if (writer.Entries.Version == 16)
                {
                    if (trackCount == 160 && (sectorsPerTrack == 8 || sectorsPerTrack == 9) && sectorSize == 512)
                    {
                        result = 0;
                    }
                }
                else if (writer.Entries.Version == 32)
                {
                    if (trackCount == 154)
                    {
                        if (sectorsPerTrack == 8 && sectorSize == 1024)
                        {
                            result = 0;
                        }
                    }
                    else if (trackCount == 160 && (sectorsPerTrack == 15 || sectorsPerTrack == 18) && sectorSize == 512)
                    {
                        result = 0;
                    }
                }
                // Starts at track 1 because track 0 supplied the reference values; one differing
                // track rejects the whole disk with -206.
                for (uint track = 1; result == 0 && track < trackCount; track = track + 1)
                {
                    if (records[(int)track].Version != sectorsPerTrack)
                    {
                        result = -206;
                    }
                    else if (records[(int)track].Checksum != sectorSize)
                    {
                        result = -206;
                    }
                }
                if (result == 0)
                {
                    // TotalSectors counts every track, for example 160 tracks * 18 = 2880 sectors.
                    // Heads is fixed at 2 whatever the track count.
                    writer.Header.TotalSectors = sectorsPerTrack*trackCount;
                    writer.Header.Heads = 2;
                    writer.Header.SectorsPerTrack = sectorsPerTrack;
                    writer.Header.SectorSize = sectorSize;
                    writer.Offset = index;
                    return 0;
                }
            }
            // Failure path: the track header buffer is released, and the record of the
            // still-selected index is read back as in the -205 case.
            Buffers.RecordView none = Buffers.RecordView.FromRecord((Buffers.Record)null);
            if (Buffers.RecordView.NotEqual(records, none)) {
                ReleaseObject(records);
                records = Buffers.RecordView.FromRecord((Buffers.Record)null);
            }
            TryReadBlock(writer.Stream, (long)offsets[(int)writer.Offset], Buffers.IndexRecord.RecordSize(), headerBytes);
            return result;
        }
        /// <summary>
        /// Writes value as exactly width decimal digits with the least significant digit last, then
        /// turns leading zeros into spaces while keeping at least the final digit. For width 8:
        /// 1234 gives '    1234', 0 gives '       0', and 123456789 gives '23456789' because digits
        /// beyond width are dropped.
        /// </summary>
        public static void WriteDecimalPadded(uint value, uint width, Buffers.BufferPointer output)
        {
            uint position = 0;
            while (position < width)
            {
                uint digit = value % 10;
                // 48 is the ASCII code of '0', so each digit 0-9 becomes its character.
                output[(int)width - 1 - (int)position] = (byte)(digit + 48);
                value = value/10;
                position = position + 1;
            }
            position = 0;
            // Stops at width-1 so that a value of zero still shows one '0'. The first nonzero
            // digit ends the blanking, so inner zeros such as those in '1005' stay.
            while (position < width - 1)
            {
                if (output[(int)position] == (byte)'0') {
                    output[(int)position] = (byte)' ';
                }
                else {
                    break;
                }
                position = position + 1;
            }
        }
        /// <summary>
        /// Allocates an empty session; OpenSession resets it before InitSession fills it.
        /// </summary>
        public static Buffers.ArchiveState CreateSession()
        {
            Buffers.ArchiveState session = new Buffers.ArchiveState();
            return session;
        }
        /// <summary>
        /// Clears the stream reference and the geometry without closing the stream; ReleaseSession
        /// closes it first. Length, Count, Flag, Size, Start and both track tables keep their
        /// values.
        /// </summary>
        public static void ResetSession(Buffers.ArchiveState session)
        {
            session.Stream = null;
            session.Owner.TotalSectors = 0;
            session.Owner.Heads = 0;
            session.Owner.SectorsPerTrack = 0;
            session.Owner.SectorSize = 0;
        }
        /// <summary>
        /// Closes the stream if one is open, then clears the stream and geometry. This makes it
        /// usable on a half-opened session, which is how InitSession calls it on every failure.
        /// </summary>
        public static void ReleaseSession(Buffers.ArchiveState session)
        {
            if (session.Stream != null)
            {
                CloseStream(session.Stream);
            }
            ResetSession(session);
        }
        /// <summary>
        /// Opens path and reads the archive layout. Byte 0 gives a disk type from 1 to 5, the next
        /// Count bytes are per-track presence flags of 0 or 1, and track data starts at byte 162.
        /// Every failure closes the stream and clears the session through ReleaseSession. The codes
        /// are -201 when the open fails, -202 for a failed read, -206 for an unknown type or a flag
        /// above 1, and -204 when the file length can't be read or doesn't fit the layout.
        /// </summary>
        public static int InitSession(Buffers.ArchiveState session, Buffers.BytePointer path, byte mode)
        {
            long fileLength = default(long);
            Buffers.BufferPointer typeByte = new Buffers.BufferPointer(1u);
            int result;
            if (TryOpenFile(path, mode, ref session.Stream) == 0)
            {
                result = -201;
            }
            else if (TryReadBlock(session.Stream, 0, 1, typeByte) == 0)
            {
                result = -202;
            }
            else
            {
                byte diskType = typeByte[0];
                result = 0;

                // Length is bytes per track (sectors per track * sector size, for example 18*512 =
                // 9216) and Count is the number of tracks. TotalSectors is Count * sectors per
                // track, for example 160*18 = 2880 for type 3.
                switch (diskType)
                {
                    case 1:
                        session.Length = 8192;
                        session.Count = 154;
                        session.Owner.TotalSectors = 1232;
                        session.Owner.Heads = 2;
                        session.Owner.SectorsPerTrack = 8;
                        session.Owner.SectorSize = 1024;
                        break;

                    case 2:
                        session.Length = 7680;
                        session.Count = 160;
                        session.Owner.TotalSectors = 2400;
                        session.Owner.Heads = 2;
                        session.Owner.SectorsPerTrack = 15;
                        session.Owner.SectorSize = 512;
                        break;

                    case 3:
                        session.Length = 9216;
                        session.Count = 160;
                        session.Owner.TotalSectors = 2880;
                        session.Owner.Heads = 2;
                        session.Owner.SectorsPerTrack = 18;
                        session.Owner.SectorSize = 512;
                        break;

                    case 4:
                        session.Length = 4096;
                        session.Count = 160;
                        session.Owner.TotalSectors = 1280;
                        session.Owner.Heads = 2;
                        session.Owner.SectorsPerTrack = 8;
                        session.Owner.SectorSize = 512;
                        break;

                    case 5:
                        session.Length = 4608;
                        session.Count = 160;
                        session.Owner.TotalSectors = 1440;
                        session.Owner.Heads = 2;
                        session.Owner.SectorsPerTrack = 9;
                        session.Owner.SectorSize = 512;
                        break;

                    default:
                        result = -206;
                        break;
                }

                // Reached only for a known type, because Count is unset otherwise.
                if (result == 0)
                {
                    Buffers.BufferPointer trackFlags = session.FirstBufferProperty;
                    // Reads Count flag bytes starting at byte 1, one per track, into
                    // FirstBufferProperty.
                    if (TryReadBlock(session.Stream, 1, session.Count, trackFlags) == 0)
                    {
                        result = -202;
                    }
                }
                for (uint track = 0; result == 0 && track < session.Count; track = track + 1)
                {
                    Buffers.BufferPointer flags = session.FirstBufferProperty;
                    // Integer division by two is nonzero for any byte above 1, so only flags 0 and
                    // 1 pass.
                    if (flags[(int)track]/2 != 0)
                    {
                        result = -206;
                    }
                }
                if (result == 0 && TryGetLength(session.Stream, ref fileLength) == 0)
                {
                    result = -204;
                }
                if (result == 0)
                {
                    // A file that holds every track, present or not, is exactly Length*Count+162
                    // bytes. For type 5 that is 160*4608+162 = 737442, and such a file uses the
                    // identity map.
                    if (fileLength == (long)session.Length*session.Count + 162)
                    {
                        session.Flag = 1;
                    }
                    else
                    {
                        session.Flag = 0;
                    }
                    if (session.Flag != 0)
                    {
                        // Size is the number of stored tracks and Start is the last of them. Here
                        // every track is stored, so Start = Count-1. Tracks with flag 0 still read
                        // back as zeros in ReadSegment even though their bytes are in the file.
                        session.Size = session.Count;
                        session.Start = session.Count - 1;
                        for (uint track = 0; track < session.Count; track = track + 1)
                        {
                            Buffers.BufferPointer map = session.SecondBufferProperty;
                            map[(int)track] = (byte)track;
                        }
                    }
                    else
                    {
                        // Otherwise only flagged tracks are stored, packed in track order, and the
                        // n-th flagged track gets slot n. With flags 1,0,1 the map becomes 0,0,1
                        // and Size becomes 2.
                        session.Size = 0;
                        session.Start = 0;
                        for (uint track = 0; track < session.Count; track = track + 1)
                        {
                            Buffers.BufferPointer flags = session.FirstBufferProperty;
                            if (flags[(int)track] != 0)
                            {
                                // Start ends as the highest flagged track; it stays 0 when no
                                // track is flagged.
                                session.Start = track;
                                Buffers.BufferPointer map = session.SecondBufferProperty;
                                map[(int)track] = (byte)session.Size;
                                session.Size = session.Size + 1;
                            }
                            else
                            {
                                Buffers.BufferPointer map = session.SecondBufferProperty;
                                // Absent tracks get slot 0. ReadSegment checks the flag before it
                                // uses the map, so this slot is not used to read data.
                                map[(int)track] = 0;
                            }
                        }
                        // The packed file must hold exactly Size tracks. For type 5 with 100
                        // flagged tracks, that is 100*4608+162 = 460962 bytes.
                        if (fileLength != (long)session.Length*session.Size + 162)
                        {
                            result = -204;
                        }
                    }
                    if (result == 0)
                    {
                        return 0;
                    }
                }
            }

            // Reached on every failure path, including a length mismatch after the maps were
            // built, so no failed call keeps the file open.
            ReleaseSession(session);
            return result;
        }
        /// <summary>
        /// Gives the geometry that InitSession set; after ResetSession its fields are zero.
        /// </summary>
        public static void GetGeometry(Buffers.ArchiveState session, ref Buffers.DiskGeometry2 geometry)
        {
            geometry = session.Owner;
        }
        /// <summary>
        /// Performs the same track-by-track read as the IndexWriter overload, using session.Length
        /// as the track size. A range that ends past TotalSectors*SectorSize returns -207, and the
        /// status of the first failing piece is returned as is.
        /// </summary>
        public static int ReadExtent(Buffers.ArchiveState session, long offset, uint length, Buffers.BufferPointer buffer)
        {
            Buffers.ClusterRange range = default(Buffers.ClusterRange);
            int result;
            if (offset + length > (long)session.Owner.TotalSectors*session.Owner.SectorSize)
            {
                result = -207;
            } else {
                InitChunkCursor(ref range, session.Length, (ulong)offset, length);

                while (HasChunkRemaining(ref range) != 0)
                {
                    int status = ReadSegment(session, range.ChunkIndex, range.ChunkOffset, range.ChunkLength, buffer);
                    if (status != 0)
                    {
                        return status;
                    }
                    buffer = Buffers.BufferPointer.Add(ref buffer, (int)range.ChunkLength);
                    AdvanceChunkCursor(ref range);
                }
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Reads a piece of one track. A flagged track is read from its slot at 162 +
        /// map[track]*Length + offset. For example, track 5 in slot 3 of a 4608-byte layout, at
        /// offset 100, is read from 13824+162+100 = 14086. Returns -202 when the read fails.
        /// </summary>
        public static int ReadSegment(Buffers.ArchiveState session, uint track, uint offset, uint length, Buffers.BufferPointer buffer)
        {
            Buffers.BufferPointer flags = session.FirstBufferProperty;
            if (flags[(int)track] != 0)
            {
                Buffers.BufferPointer map = session.SecondBufferProperty;
                if (TryReadBlock(session.Stream, (long)map[(int)track]*session.Length + 162 + offset, length, buffer) == 0)
                {
                    return -202;
                }
            }
            else
            {
                // An unflagged track is not read at all; the caller's buffer gets length zero
                // bytes instead.
                Buffers.BufferPointer.Fill(buffer, 0, (int)length);
            }
            return 0;
        }
        /// <summary>
        /// Each Open method below follows one pattern. It creates the state (-205 if that gives
        /// null), resets it, and opens path with it. On success it stores the state in tag.Payload
        /// with a fixed Kind, which indexes the read, geometry and close handler tables. On failure
        /// the state is released and tag is not changed. This one uses Kind 0.
        /// </summary>
        public static int OpenPrimary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Writer image = CreateLoader();
            if (image == null)
            {
                return -205;
            }
            ResetLoader(image);
            int status = OpenLoader(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 0;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Same as OpenPrimary, but opens the image at offset. It shares Kind 0, so the same
        /// handlers serve both.
        /// </summary>
        public static int OpenPrimaryOffset(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint offset)
        {
            Buffers.Writer image = CreateLoader();
            if (image == null)
            {
                return -205;
            }
            ResetLoader(image);
            int status = OpenLoaderAt(image, path, mode, offset);
            int result;
            if (status == 0)
            {
                tag.Kind = 0;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 9; OpenSecondaryOffset opens the same state type with a size and shares the kind.
        /// </summary>
        public static int OpenSecondary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Packer image = CreateExtendedState();
            if (image == null)
            {
                return -205;
            }
            ResetExtendedState(image);
            int status = OpenExtendedImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 9;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenSecondaryOffset(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint size)
        {
            Buffers.Packer image = CreateExtendedState();
            if (image == null)
            {
                return -205;
            }
            ResetExtendedState(image);
            int status = OpenExtendedImageWithSize(image, path, mode, size);
            int result;
            if (status == 0)
            {
                tag.Kind = 9;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 10; ReleaseContext is called on the new state in the place where the other openers
        /// call a reset method.
        /// </summary>
        public static int OpenTertiary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Slot image = CreateContext();
            if (image == null)
            {
                return -205;
            }
            ReleaseContext(image);
            int status = OpenContext(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 10;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 14; OpenStore is passed zeros and null for its last three arguments.
        /// </summary>
        public static int OpenQuaternary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.FileContext image = CreateState();
            if (image == null)
            {
                return -205;
            }
            ResetState(image);
            int status = OpenStore(image, path, mode, 0u, null, 0u);
            int result;
            if (status == 0)
            {
                tag.Kind = 14;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 15, shared with OpenLinkLayer, which opens the same state type with a base path.
        /// </summary>
        public static int OpenQuinary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Scanner image = CreateCursor();
            if (image == null)
            {
                return -205;
            }
            ResetCursor(image);
            int status = ParseText(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 15;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenSenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.PageWriter image = CreateRedoImage();
            if (image == null)
            {
                return -205;
            }
            ResetRedoImage(image);
            int status = OpenRedoImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 16;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenSeptenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.TableWriter image = CreateGrowingImage();
            if (image == null)
            {
                return -205;
            }
            ResetGrowingImage(image);
            int status = OpenGrowingImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 17;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 18, shared with OpenFinalizer, which passes a key to the same state type.
        /// </summary>
        public static int OpenOctonary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Encryptor image = CreateDiskContext();
            if (image == null)
            {
                return -205;
            }
            ResetDiskContext(image);
            int status = OpenImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 18;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 19, shared with OpenChannelSet, which passes count layers to the same state type.
        /// </summary>
        public static int OpenNonary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Decoder image = CreateLayeredState();
            if (image == null)
            {
                return -205;
            }
            ResetLayeredState(image);
            int status = OpenLayeredImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 19;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenDenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.FileHost image = CreateDiskState();
            if (image == null)
            {
                return -205;
            }
            CloseDiskState(image);
            int status = OpenDisk(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 26;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 27 with an IndexWriter payload, the type the first ReadExtent and ReadSegment
        /// overloads and OpenGeometry work on.
        /// </summary>
        public static int OpenUndenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.IndexWriter image = CreateSnapshotImage();
            if (image == null)
            {
                return -205;
            }
            ResetSnapshotImage(image);
            int status = OpenSnapshotIndex(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 27;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenDuodenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Splitter image = CreateFileContext();
            if (image == null)
            {
                return -205;
            }
            CloseFileHandle(image);
            int status = OpenFddImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 28;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenTredenary(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Joiner image = CreateFileCursor2();
            if (image == null)
            {
                return -205;
            }
            ReleaseImageHandle(image);
            int status = MountFloppyImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 29;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 30 with an ArchiveState payload. InitSession already closes the stream on failure,
        /// and ReleaseObject then frees the session object itself.
        /// </summary>
        public static int OpenSession(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.ArchiveState image = CreateSession();
            if (image == null)
            {
                return -205;
            }
            ResetSession(image);
            int status = InitSession(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 30;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenRecord(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Loader image = CreateReaderState();
            if (image == null)
            {
                return -205;
            }
            ResetReaderState(image);
            int status = LoadDatImage(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 31;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenBlock(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.Saver image = CreateContext2();
            if (image == null)
            {
                return -205;
            }
            ResetContext(image);
            int status = DetectGeometry(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 33;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Returns 0 without reading tag or buffer; position keeps the caller's value.
        /// </summary>
        public static byte ProbeByte(Buffers.Tag tag, Buffers.BufferPointer buffer, uint length, ref uint position)
        {
            byte found = 0;
            return found;
        }
        public static Buffers.Tag CreateDriver()
        {
            Buffers.Tag tag = new Buffers.Tag();
            return tag;
        }
        /// <summary>
        /// Kind 35 lies outside every handler table and is neither -1 nor -5. On a reset tag,
        /// QueryGeometry leaves geometry alone, ReadFromDriver returns -207, and CloseDriver,
        /// seeing no payload, only sets Kind to 0.
        /// </summary>
        public static void ResetDriver(Buffers.Tag tag)
        {
            tag.Kind = 35;
            tag.Payload = null;
        }
        /// <summary>
        /// Searches every format, starting from index 0.
        /// </summary>
        public static int ExecuteDefault(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            int result = ExecuteAt(tag, path, mode, 0);
            return result;
        }
        /// <summary>
        /// Tries the formats from index first upward, going on while a format answers -206 (not
        /// this format) or -202 (too short for its header). Any other result, success or error, ends the search. Returns -206 when no
        /// format takes the file.
        /// </summary>
        public static int ExecuteAt(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint first)
        {
            int result = -206;
            // With first 27, only indexes 27 to 34 are tried. Empty table slots are skipped
            // without touching result, so an all-empty range still returns -206.
            for (uint format = first; format < 35; format = format + 1)
            {
                if (Buffers.Dispatcher.OpenHandlers[format] == null)
                {
                    continue;
                }
                result = Dispatch(tag, path, mode, format);
                // A file too short for this format's header (-202) is not of this format either.
                if (result == -202)
                {
                    result = -206;
                }
                if (result != -206)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// format is used directly as an index into OpenHandlers. Values of 35 or more, and
        /// indexes with no format, are refused before the call.
        /// </summary>
        public static int Dispatch(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint format)
        {
            if (format >= 35 || Buffers.Dispatcher.OpenHandlers[format] == null)
            {
                return -207;
            }
            return Buffers.Dispatcher.OpenHandlers[format](tag, path, mode);
        }
        /// <summary>
        /// Opens a flat image of the given size and geometry through OpenWorker, giving Kind -1.
        /// </summary>
        public static int InvokeWithRef(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint size, ref Buffers.DiskGeometry2 geometry)
        {
            int result = OpenWorker(tag, path, mode, size, ref geometry);
            return result;
        }
        /// <summary>
        /// Opens a Kind 18 image with keyLength bytes of key through OpenFinalizer.
        /// </summary>
        public static int InvokeWithSpan(Buffers.Tag tag, Buffers.BytePointer path, byte mode, Buffers.BytePointer key, uint keyLength)
        {
            int result = OpenFinalizer(tag, path, mode, key, keyLength);
            return result;
        }
        /// <summary>
        /// Opens a Kind 19 image with count layers through OpenChannelSet.
        /// </summary>
        public static int InvokeWithCallback(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint count, Buffers.ElementSpan layers)
        {
            int result = OpenChannelSet(tag, path, mode, count, layers);
            return result;
        }
        /// <summary>
        /// Opens a Kind 15 image with basePath through OpenLinkLayer.
        /// </summary>
        public static int InvokeSpan(Buffers.Tag tag, Buffers.BytePointer path, byte mode, Buffers.BytePointer basePath)
        {
            int result = OpenLinkLayer(tag, path, mode, basePath);
            return result;
        }
        /// <summary>
        /// Opens a Kind -5 reader on index of the already open source tag through OpenConnector.
        /// </summary>
        public static int InvokeDriver(Buffers.Tag tag, Buffers.Tag source, byte mode, uint index)
        {
            int result = OpenConnector(tag, source, mode, index);
            return result;
        }
        /// <summary>
        /// A tag with no payload only has its kind cleared. Otherwise the kind's close handler runs
        /// first, then the payload is released. Kinds other than those below 35, -1 and -5 are
        /// released without a close handler.
        /// </summary>
        public static void CloseDriver(Buffers.Tag tag)
        {
            if (tag.Payload == null)
            {
                tag.Kind = 0;
            }
            else
            {
                // Below 35, Kind is the table index. The close handler runs while the payload is
                // still alive, and Kind is zeroed before the payload is released.
                if (tag.Kind < 35)
                {
                    Buffers.Dispatcher.CloseHandlers[tag.Kind](tag.Payload);
                }
                else if (tag.Kind == 4294967295)
                {
                    CloseFlatImage((Buffers.FileState)tag.Payload);
                }
                else if (tag.Kind == 4294967291 /* -5 */)
                {
                    CloseReader((Buffers.Entry)tag.Payload);
                }
                tag.Kind = 0;
                ReleaseObject(tag.Payload);
                tag.Payload = null;
            }
        }
        /// <summary>
        /// Fills geometry from the handler for the tag's kind. For any other kind, geometry keeps
        /// whatever the caller passed in, so callers need to initialise it first.
        /// </summary>
        public static void QueryGeometry(Buffers.Tag tag, ref Buffers.DiskGeometry2 geometry)
        {
            if (tag.Kind < 35)
            {
                Buffers.Dispatcher.GeometryHandlers[tag.Kind](tag.Payload, ref geometry);
            }
            else if (tag.Kind == 4294967295 /* -1 */)
            {
                GetFlatGeometry((Buffers.FileState)tag.Payload, ref geometry);
            }
            else if (tag.Kind == 4294967291 /* -5 */)
            {
                GetReaderStatus((Buffers.Entry)tag.Payload, ref geometry);
            }
        }
        /// <summary>
        /// Routes a byte-range read to the payload by Kind: table handlers below 35, the flat image
        /// for -1, the reader for -5, and -207 for anything else, such as a reset tag's 35.
        /// </summary>
        public static int ReadFromDriver(Buffers.Tag tag, long offset, uint length, Buffers.BufferPointer buffer)
        {
            int result;
            if (tag.Kind < 35)
            {
                result = Buffers.Dispatcher.ReadHandlers[tag.Kind](tag.Payload, offset, length, buffer);
            } 
            else if (tag.Kind == 4294967295 /* -1 */)
            {
                result = ReadFlatBlock((Buffers.FileState)tag.Payload, offset, length, buffer);
            }
            else if (tag.Kind == 4294967291 /* -5 */)
            {
                result = ReadRange((Buffers.Entry)tag.Payload, offset, length, buffer);
            }
            else
            {
                result = -207;
            }
            return result;
        }
        /// <summary>
        /// Compares length bytes of expected with the device starting at offset, reading 512 bytes
        /// at a time; for example, 1300 bytes are read as 512, 512 and 276. The first differing
        /// chunk sets difference to Compare's result and returns 0, so a mismatch is still a
        /// successful return. A read error returns its status with difference unchanged. A zero
        /// length sets difference to 0 without reading.
        /// </summary>
        public static int CompareStream(Buffers.BytePointer expected, Buffers.Tag driver, long offset, uint length, ref int difference)
        {
            Buffers.BufferPointer buffer = new Buffers.BufferPointer(512u);
            while (length > 0)
            {
                uint chunk;
                if (length > 512)
                {
                    chunk = 512;
                }
                else
                {
                    chunk = length;
                }
                int status = ReadFromDriver(driver, offset, chunk, buffer);
                if (status != 0)
                {
                    return status;
                }
                Buffers.BytePointer actual = Buffers.BufferPointer.ToBytePointer(ref buffer);
                status = Buffers.BytePointer.Compare(ref expected, ref actual, (int)chunk);
                if (status != 0)
                {
                    difference = status;
                    return 0;
                }
                length = length - chunk;
                // Both sides advance by the same chunk, so expected and the device stay aligned
                // byte for byte.
                expected = Buffers.BytePointer.Add(ref expected, (int)chunk);
                offset = offset + chunk;
            }
            difference = 0;
            return 0;
        }
        /// <summary>
        /// Returns 1 with the first KnownGeometries entry whose SectorSize*TotalSectors equals
        /// size; a return of 0 leaves geometry unchanged. The product is taken as a long so it
        /// can't wrap; for example, 512*2880 = 1474560.
        /// </summary>
        public static byte FindGeometry(long size, ref Buffers.DiskGeometry2 geometry)
        {
            uint index = 0;
            while (index < Buffers.Dispatcher.KnownGeometries.Length)
            {
                if ((long)Buffers.Dispatcher.KnownGeometries[index].SectorSize*Buffers.Dispatcher.KnownGeometries[index].TotalSectors == size)
                {
                    geometry = Buffers.Dispatcher.KnownGeometries[index];
                    return 1;
                }
                index = index + 1;
            }
            return 0;
        }
        /// <summary>
        /// Flat image opener. Kind 4294967295 is -1 stored in a uint, which ReadFromDriver,
        /// QueryGeometry and CloseDriver handle outside the tables.
        /// </summary>
        public static int OpenWorker(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint size, ref Buffers.DiskGeometry2 geometry)
        {
            Buffers.FileState image = CreateFlatImage();
            if (image == null)
            {
                return -205;
            }
            ResetFlatImage(image);
            int status = OpenFlatImage(image, path, mode, size, ref geometry);
            int result;
            if (status == 0)
            {
                tag.Kind = 4294967295;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Same as OpenWorker without size and geometry arguments; it gives the same Kind -1.
        /// </summary>
        public static int OpenWorkerPlain(Buffers.Tag tag, Buffers.BytePointer path, byte mode)
        {
            Buffers.FileState image = CreateFlatImage();
            if (image == null)
            {
                return -205;
            }
            ResetFlatImage(image);
            int status = OpenFlatImagePlain(image, path, mode);
            int result;
            if (status == 0)
            {
                tag.Kind = 4294967295;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 18, like OpenOctonary, but the image is opened with keyLength bytes of key.
        /// </summary>
        public static int OpenFinalizer(Buffers.Tag tag, Buffers.BytePointer path, byte mode, Buffers.BytePointer key, uint keyLength)
        {
            Buffers.Encryptor image = CreateDiskContext();
            if (image == null)
            {
                return -205;
            }
            ResetDiskContext(image);
            int status = OpenImageWithKey(image, path, mode, key, keyLength);
            int result;
            if (status == 0)
            {
                tag.Kind = 18;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        /// <summary>
        /// Kind 19, like OpenNonary, but the image is opened with count layers.
        /// </summary>
        public static int OpenChannelSet(Buffers.Tag tag, Buffers.BytePointer path, byte mode, uint count, Buffers.ElementSpan layers)
        {
            Buffers.Decoder image = CreateLayeredState();
            if (image == null)
            {
                return -205;
            }
            ResetLayeredState(image);
            int status = OpenImageLayer(image, path, mode, count, layers);
            int result;
            if (status == 0)
            {
                tag.Kind = 19;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenLinkLayer(Buffers.Tag tag, Buffers.BytePointer path, byte mode, Buffers.BytePointer basePath)
        {
            Buffers.Scanner image = CreateCursor();
            if (image == null)
            {
                return -205;
            }
            ResetCursor(image);
            int status = OpenImageChain(image, path, mode, basePath);
            int result;
            if (status == 0)
            {
                tag.Kind = 15;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static int OpenConnector(Buffers.Tag tag, Buffers.Tag source, byte mode, uint index)
        {
            Buffers.Entry image = CreateReader();
            if (image == null)
            {
                return -205;
            }
            ResetReader(image);
            int status = OpenReader(image, source, mode, index);
            int result;
            if (status == 0)
            {
                // 4294967291 is -5 stored in a uint. Like -1, read, geometry and close handle it
                // outside the handler tables.
                tag.Kind = 4294967291;
                tag.Payload = image;
                result = 0;
            }
            else
            {
                ReleaseObject(image);
                result = status;
            }
            return result;
        }
        public static Buffers.Cursor CreatePending()
        {
            Buffers.Cursor cursor = new Buffers.Cursor();
            return cursor;
        }
        /// <summary>
        /// Empties the cursor without freeing anything; ClosePending frees the blocks first and
        /// then calls this.
        /// </summary>
        public static void ResetPending(Buffers.Cursor cursor)
        {
            cursor.Count = 0;
            Buffers.BlockSpan blocks = Buffers.BlockSpan.FromValue(null);
            cursor.Blocks = blocks;
        }
        /// <summary>
        /// ReleaseBlocks runs before the array itself is released because it reads each block's
        /// State and Checksum.
        /// </summary>
        public static void ClosePending(Buffers.Cursor cursor)
        {
            if (Buffers.BlockSpan.AreNotEqual((System.ValueType)cursor.Blocks, (System.ValueType)null))
            {
                ReleaseBlocks(cursor.Count, cursor.Blocks);
                ReleaseObject(cursor.Blocks);
            }
            ResetPending(cursor);
        }
        /// <summary>
        /// Builds the cursor's blocks from the device's partition table, using two passes at each
        /// stage. ScanPartitionTable first counts entries with no output array (limit 256) and then
        /// fills an array of that size; the entries are sorted with SortSectors; CollectBlocks
        /// first counts and then probes one block per entry of nonzero length. On success the
        /// entries are freed and the cursor takes the blocks and their count. On failure both
        /// arrays are freed and the status is returned. A table with no entries returns 0 and
        /// leaves the cursor unchanged.
        /// </summary>
        public static int AcquireHandle(Buffers.Cursor cursor, Buffers.Tag driver)
        {
            Buffers.BlockSpan blocks = Buffers.BlockSpan.FromValue(null);
            uint entryCount = default(uint), blockCount = default(uint);
            Buffers.EntrySpan entries = Buffers.EntrySpan.FromValue(null);
            int status = ScanPartitionTable(driver, 0u, 0u, 256u, ref entryCount, entries);
            if (status == 0 && entryCount != 0)
            {
                Buffers.EntrySpan allocated = new Buffers.EntrySpan(entryCount);
                entries = allocated;
                if (!Buffers.EntrySpan.AreEqual((System.ValueType)entries, (System.ValueType)null))
                {
                    // The second scan uses the count from the first one as its limit and counts
                    // again from zero. Both scans must see the same image.
                    uint capacity = entryCount;
                    entryCount = 0;
                    status = ScanPartitionTable(driver, 0u, 0u, capacity, ref entryCount, entries);
                    if (status == 0)
                    {
                        // Sorted before both CollectBlocks passes, so the blocks follow the order
                        // SortSectors gives.
                        SortSectors(entries, entryCount);
                        Buffers.BlockSpan none = Buffers.BlockSpan.FromValue(null);
                        // Counting pass: with no block array, CollectBlocks only sets blockCount,
                        // which sizes the array allocated next.
                        status = CollectBlocks(entryCount, entries, driver, ref blockCount, none);
                        if (status == 0)
                        {
                            Buffers.BlockSpan created = new Buffers.BlockSpan(blockCount);
                            blocks = created;
                            if (Buffers.BlockSpan.AreEqual((System.ValueType)blocks, (System.ValueType)null))
                            {
                                status = -205;
                            } else {
                                status = CollectBlocks(entryCount, entries, driver, ref blockCount, blocks);
                                if (status == 0)
                                {
                                    // Only the entries are freed here; the blocks now belong to
                                    // the cursor and are freed by ClosePending.
                                    ReleaseObject(entries);
                                    cursor.Count = blockCount;
                                    cursor.Blocks = blocks;
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
            if (Buffers.EntrySpan.AreNotEqual((System.ValueType)entries, (System.ValueType)null))
            {
                ReleaseObject(entries);
            }
            if (Buffers.BlockSpan.AreNotEqual((System.ValueType)blocks, (System.ValueType)null))
            {
                ReleaseObject(blocks);
            }
            return status;
        }
        /// <summary>
        /// Makes a single block covering the whole device, sectors 0 to TotalSectors as reported by
        /// QueryGeometry, and probes it with InitBlock. On success the cursor gets Count 1;
        /// otherwise the array is freed and InitBlock's status is returned.
        /// </summary>
        public static int AcquireCell(Buffers.Cursor cursor, Buffers.Tag driver)
        {
            Buffers.BlockSpan blocks = Buffers.BlockSpan.FromValue(null);
            Buffers.DiskGeometry2 geometry = default(Buffers.DiskGeometry2);
            Buffers.BlockSpan created = new Buffers.BlockSpan(1);
            blocks = created;
            if (Buffers.BlockSpan.AreEqual((System.ValueType)blocks, (System.ValueType)null))
            {
                return -205;
            }
            QueryGeometry(driver, ref geometry);
            int status = InitBlock(Buffers.BlockRecord.Clone(blocks[0]), driver, 0, geometry.TotalSectors);
            if (status == 0)
            {
                cursor.Count = 1;
                cursor.Blocks = blocks;
                return 0;
            }
            if (Buffers.BlockSpan.AreNotEqual((System.ValueType)blocks, (System.ValueType)null))
            {
                ReleaseObject(blocks);
            }
            return status;
        }
        /// <summary>
        /// Builds one block per partition entry with a nonzero length, in entry order. With no
        /// block array it only counts; otherwise each block is probed by InitBlock.
        /// </summary>
        public static int CollectBlocks(uint entryCount, Buffers.EntrySpan entries, Buffers.Tag driver, ref uint blockCount, Buffers.BlockSpan blocks)
        {
            uint count = 0;
            for (uint index = 0; index < entryCount; index = index + 1)
            {
                Buffers.FileHeader entry = entries[(int)index];
                // Entries of zero length are skipped in both passes, so the counting pass and the
                // filling pass agree on count.
                if (entry.DWord12 == 0)
                {
                    continue;
                }
                if (Buffers.BlockSpan.AreNotEqual((System.ValueType)blocks, (System.ValueType)null))
                {
                    // DWord8 is passed as the first sector and DWord12 as the sector count of the
                    // block.
                    int status = InitBlock(Buffers.BlockRecord.Clone(blocks[(int)count]), driver, entry.DWord8, entry.DWord12);
                    if (status != 0)
                    {
                        // Releases only the count blocks already probed; freeing the array is left
                        // to the caller.
                        ReleaseBlocks(count, blocks);
                        return status;
                    }
                }
                count = count + 1;
            }
            // blockCount is set only when every entry succeeds, so a failure leaves the caller's
            // count as it was.
            blockCount = count;
            return 0;
        }
        /// <summary>
        /// Records the sector range and tries each file-system probe of IoDispatch.ReadTable in
        /// order. The first probe that succeeds gives the file-system code (its table index) and
        /// leaves its used-sector state in the block. A volume that no probe recognises keeps the
        /// code uint.MaxValue; only an allocation failure is returned as an error.
        /// </summary>
        public static int InitBlock(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            block.Id = first;
            block.Length = count;
            // uint.MaxValue marks the block as unrecognised until a probe succeeds. ReleaseBlocks
            // and ReadMappedRange skip such a block because it is never below their table lengths.
            block.Checksum = uint.MaxValue;
            block.State = null;
            for (uint kind = 0; kind < Buffers.IoDispatch.ReadTable.Length; kind = kind + 1)
            {
                int status = Buffers.IoDispatch.ReadTable[kind](block, driver, first, count);
                if (status == 0)
                {
                    block.Checksum = kind;
                    return 0;
                }
                // Cleared after each failed probe so that the next probe starts with no state.
                // Failures other than -205, such as -212 from the HFS+ probe or a read error, just
                // move on to the next probe.
                block.State = null;
                if (status == -205)
                {
                    return status;
                }
            }
            return 0;
        }
        /// <summary>
        /// Releases the probe state of each block and marks it unrecognised.
        /// </summary>
        public static void ReleaseBlocks(uint count, Buffers.BlockSpan blocks)
        {
            for (uint index = 0; index < count; index = index + 1)
            {
                Buffers.BlockRecord block = blocks[(int)index];
                // Both checks are needed: an unrecognised block has no table entry, and a
                // recognised block may have had its State cleared.
                if (block.State != null && block.Checksum < Buffers.IoDispatch.ReleaseTable.Length)
                {
                    Buffers.IoDispatch.ReleaseTable[block.Checksum](block.State);
                    ReleaseObject(block.State);
                }
                block.State = null;
                block.Checksum = uint.MaxValue;
            }
        }
        /// <summary>
        /// Fills bits with one bit per sector from start to start+count (bit 0 of byte 0 first),
        /// 1 for a used sector. Sectors outside every recognised volume count as used; the others
        /// come from the volume's used-sector map through IoDispatch.TransferTable.
        /// </summary>
        public static int ReadMappedRange(uint blockCount, Buffers.BlockSpan blocks, uint start, uint count, Buffers.BufferPointer bits)
        {
            // Every bit starts as used, so sectors that no recognised volume covers stay 1.
            for (uint index = 0; index < count; index = index + 1)
            {
                SetBit(index, bits, 1);
            }
            // end and the overlap bounds are ulong so that Id+Length can't wrap. Example: start
            // 100, count 50 (end 150) and a block at Id 120 of Length 1000 give from 120 and to
            // 150, so the handler gets volume sector 0 and 30 sectors, written from bit 20.
            ulong end = (ulong)start + count;
            for (uint index = 0; index < blockCount; index = index + 1)
            {
                Buffers.BlockRecord block = blocks[(int)index];
                if (block.State == null || block.Checksum >= Buffers.IoDispatch.TransferTable.Length)
                {
                    continue;
                }
                ulong from = System.Math.Max((ulong)start, (ulong)block.Id);
                ulong to = System.Math.Min(end, (ulong)block.Id + block.Length);
                if (from >= to)
                {
                    continue;
                }
                // A handler error stops the scan at once; bits already written by earlier blocks
                // stay.
                int status = Buffers.IoDispatch.TransferTable[block.Checksum](block.State, (uint)(from - block.Id), (uint)(to - from), bits, (uint)(from - start));
                if (status != 0)
                {
                    return status;
                }
            }
            return 0;
        }
        /// <summary>
        /// IoDispatch probes. Each creates its file system's used-sector state, loads it from the
        /// volume at first (count sectors long) and, on success, leaves it in block.State.
        /// </summary>
        public static int ReadPartitionSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateVolumeState(), ResetVolumeState, RecoverNtfsFile, ReleaseVolumeState, driver, first, count);
        }
        public static int ReadVolumeSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateBitmapState(), ResetBitmapState, LoadBlockBitmap, ReleaseBitmapState, driver, first, count);
        }
        public static int ReadSessionSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateChainHandle(), ResetChainHandle, OpenChainHandle, ReleaseChainHandle, driver, first, count);
        }
        /// <summary>
        /// XFS probe. Shares its name with the NFD-r0 sector reader, which takes a Splitter.
        /// </summary>
        public static int ReadFileSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateChainState2(), ResetChainState, LoadChain, ReleaseChainState, driver, first, count);
        }
        public static int ReadNodeSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateChainState(), ResetChainState, ExtendChain, ReleaseChainState, driver, first, count);
        }
        /// <summary>
        /// The DiskGeometry kind is not supported: BeginUpdate always refuses it with -216.
        /// </summary>
        public static int ReadGeometrySectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            return LoadVolumeState(block, CreateSession2(), PrepareSession, BeginUpdate, FinishSession, driver, first, count);
        }
        /// <summary>
        /// Shared body of the probes above: resets state (-205 if it could not be created), loads it
        /// with load and, on success, leaves it in block.State; on failure releases it again.
        /// </summary>
        private static int LoadVolumeState<T>(Buffers.BlockRecord block, T state, System.Action<T> reset, System.Func<T, Buffers.Tag, uint, uint, int> load, System.Action<T> release, Buffers.Tag driver, uint first, uint count) where T : class
        {
            // A null state gives -205, which makes InitBlock stop without trying later probes.
            if (state == null)
            {
                return -205;
            }
            reset(state);
            int status = load(state, driver, first, count);
            if (status != 0)
            {
                // Released on failure so that block.State stays null and InitBlock's loop never
                // sees a half-loaded state.
                release(state);
                ReleaseObject(state);
                return status;
            }
            block.State = state;
            return 0;
        }
        /// <summary>
        /// HFS+ probe (file-system code 6). Checks the volume header signature 'H+' or 'HX' at byte
        /// 1024 and loads the allocation bitmap from the allocation file's first eight extents.
        /// Generation keeps the sectors per allocation block; blocks the bitmap does not cover
        /// stay marked as used.
        /// </summary>
        public static int ReadControllerSectors(Buffers.BlockRecord block, Buffers.Tag driver, uint first, uint count)
        {
            Buffers.BufferPointer header = new Buffers.BufferPointer(512u);
            // Volume start in bytes, counting 512-byte sectors whatever the device's own sector
            // size is.
            long volume = first * 512L;
            int status = ReadFromDriver(driver, volume + 1024L, 512u, header);
            if (status != 0)
            {
                return status;
            }
            uint signature = GetBigEndian16(header, 0);
            if (signature != 0x482B && signature != 0x4858)
            {
                return -212;
            }
            // Block size is at byte 40 and total allocation blocks at byte 44, both big-endian. A
            // size below 512 or not a power of two, or a zero block count, is -212, which
            // InitBlock treats as not this file system.
            uint blockSize = GetBigEndian32(header, 40);
            uint totalBlocks = GetBigEndian32(header, 44);
            if (blockSize < 512 || IsPowerOfTwo(blockSize) == 0 || totalBlocks == 0)
            {
                return -212;
            }
            // Sectors per block, for example 4096/512 = 8. The map covers the larger of the block
            // count the sector range needs and totalBlocks: 1,000,000 sectors at 8 per block need
            // 125000 blocks, so 125000/8 = 15625 bytes.
            uint sectorsPerBlock = blockSize / 512;
            ulong blocks = ((ulong)count + sectorsPerBlock - 1) / sectorsPerBlock;
            if (blocks < totalBlocks)
            {
                blocks = totalBlocks;
            }
            uint bytes = (uint)((blocks + 7) / 8);
            Buffers.ControllerState state = new Buffers.ControllerState();
            state.Generation = sectorsPerBlock;
            try
            {
                state.Data = new Buffers.BufferPointer(bytes);
            }
            catch (System.Exception)
            {
                // An allocation failure is reported as -205, which ends InitBlock's search.
                return -205;
            }
            // Setting every byte to 0xFF marks every block as used until the bitmap read from the
            // volume replaces it.
            Buffers.BufferPointer.Fill(state.Data, 0xFF, (int)bytes);
            // Allocation file fork: logical size at 112, extents (start block, block count) at 128.
            ulong remaining = ((ulong)GetBigEndian32(header, 112) << 32) | GetBigEndian32(header, 116);
            // Capped at the buffer size so that the extent reads never write past the end of
            // state.Data.
            if (remaining > bytes)
            {
                remaining = bytes;
            }
            uint position = 0;
            for (int extent = 0; extent < 8 && remaining > 0; extent++)
            {
                uint startBlock = GetBigEndian32(header, 128 + extent * 8);
                uint blockCount = GetBigEndian32(header, 132 + extent * 8);
                if (blockCount == 0)
                {
                    break;
                }
                // Each extent supplies at most blockCount*blockSize bytes, fewer when less
                // remains. The extents fill the buffer one after another from position.
                uint chunk = (uint)System.Math.Min((ulong)blockCount * blockSize, remaining);
                Buffers.BufferPointer target = Buffers.BufferPointer.Add(ref state.Data, (int)position);
                status = ReadFromDriver(driver, volume + (long)startBlock * blockSize, chunk, target);
                if (status != 0)
                {
                    // On a failed read the bitmap is freed and block.State is not set, so
                    // InitBlock goes on to its next probe.
                    ReleaseControllerState(state);
                    return status;
                }
                position = position + chunk;
                remaining = remaining - chunk;
            }
            // Stored directly rather than through LoadVolumeState. Generation, the number of
            // sectors per block, is what TransferControllerRange divides by.
            block.State = state;
            return 0;
        }
        /// <summary>
        /// Frees the bitmap and sets Generation to 0. TransferControllerRange divides by
        /// Generation, so it can't run on a released state.
        /// </summary>
        public static void ReleaseControllerState(Buffers.ControllerState state)
        {
            if (Buffers.BufferPointer.AreNotEqual(state.Data, null))
            {
                ReleaseBuffer(state.Data);
            }
            state.Data = Buffers.BufferPointer.FromValue(null);
            state.Generation = 0;
        }
        /// <summary>
        /// Used-sector bits for count sectors from sector first of an HFS+ volume, written from bit
        /// bitOffset. The HFS+ bitmap is most significant bit first, one bit per allocation block.
        /// </summary>
        public static int TransferControllerRange(Buffers.ControllerState state, uint first, uint count, Buffers.BufferPointer bits, uint bitOffset)
        {
            Buffers.BytePointer map = Buffers.BufferPointer.ToBytePointer(ref state.Data);
            for (uint index = 0; index < count; index = index + 1)
            {
                // Sectors map to allocation blocks by integer division; for example, with 8
                // sectors per block, sectors 16 to 23 all read bit 2 of the map.
                uint allocationBlock = (first + index) / state.Generation;
                SetBit(bitOffset + index, bits, TestBitReversed(allocationBlock, map));
            }
            return 0;
        }
    }
}
