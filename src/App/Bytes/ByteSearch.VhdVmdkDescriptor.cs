/*
 * Reads disk images and the descriptors that join them, and turns their on-disk records into host
 * byte order. OpenContext accepts a file only when the footer at its end passes every check, then
 * serves reads through flat-image state kept in a Slot. ReadRange and ReadBlock serve a
 * block-mapped image: they use a block table, a cached sector bitmap for one block at a time and,
 * for sectors the image does not hold, an optional parent driver in TagInfo. LoadVolume parses a
 * descriptor, may open a parent, and opens each listed extent either as a file table (Items) or as
 * a raw stream range (Sectors); Writer.Reserved records which, and FindPageIndex later maps a
 * sector to its extent. The Copy and Swap helpers rewrite a record's multi-byte fields in place or
 * into a copy, and must run exactly once after each read.
 */
using System;
using System.IO;
using System.Text;
using Buffers;
using Compression;

namespace App.Bytes
{
    internal partial class ByteSearch
    {
        /// <summary>
        /// Reads one locator record described by header and turns its text into a NUL-terminated
        /// path, resolved against basePath and left in resolvedPath. locator receives the path text
        /// and scratch is working space. Returns 0 on success, -205 when the buffer can't be
        /// allocated, -202 when the read fails, and -206 for anything that can't be used as a path,
        /// including an Id outside the four accepted values.
        /// </summary>
        public static int LoadVolumeHeader(FileStream stream, ref NativeString basePath, HeaderRecord3 header, ref StringBuffer resolvedPath, ref StringBuffer locator, ref StringBuffer scratch)
        {
            BufferPointer data = CreateBuffer(header.Length + 2u);
            NativeString text = default(NativeString);
            NativeString locatorText = default(NativeString);
            if (BufferPointer.AreEqual(data, null))
            {
                // The buffer is checked before the try block, so this return skips ReleaseBuffer,
                // which has nothing to free.
                return -205;
            }
            try
            {
                // header.Timestamp is used as the absolute file offset of the locator data, and
                // header.Length as its byte count.
                if (TryReadBlock(stream, (long)header.Timestamp, header.Length, data) == 0)
                {
                    return -202;
                }
                // For these two Ids the stored bytes are converted by CharOffsetStrict rather than
                // copied as they stand. The text ends at the first match of the three-byte
                // sequence from ResolveBytePointer(3u).
                if (header.Id == 1462922101u || header.Id == 1462923893u)
                {
                    BytePointer terminator = ResolveBytePointer(3u);
                    if (FindSequenceIndex(BufferPointer.ToBytePointer(ref data), header.Length, terminator, ref text.ByteLength, 3u) == 0)
                    {
                        return -206;
                    }
                    BytePointer start = BufferPointer.ToBytePointer(ref data);
                    text.Bytes = start;
                    // When the search leaves uint.MaxValue in ByteLength, all header.Length bytes
                    // are taken as the text.
                    if (text.ByteLength == uint.MaxValue)
                    {
                        text.ByteLength = header.Length;
                    }
                    // locator is emptied first, so the converted text replaces whatever it held
                    // instead of following it.
                    locator.Length = 0u;
                    if (CharOffsetStrict(ref text, ref locator) == uint.MaxValue)
                    {
                        return -206;
                    }
                }
                else if (header.Id == 1466511979u || header.Id == 1466511986u)
                {
                    BytePointer terminator = ResolveBytePointer(0u);
                    if (FindSequenceIndex(BufferPointer.ToBytePointer(ref data), header.Length, terminator, ref text.ByteLength, 0u) == 0)
                    {
                        return -206;
                    }
                    BytePointer start = BufferPointer.ToBytePointer(ref data);
                    text.Bytes = start;
                    if (text.ByteLength == uint.MaxValue)
                    {
                        text.ByteLength = header.Length;
                    }
                    // For these Ids the bytes are appended to locator unchanged. A 0 from
                    // TryAppendSlice rejects the record with -206.
                    if (TryAppendSlice(ref locator, ref text) == 0)
                    {
                        return -206;
                    }
                }
                else
                {
                    return -206;
                }
                // From here both branches share locatorText, a view over locator's current
                // contents.
                GetBufferSlice(ref locator, ref locatorText);
                if (MatchForwardMode(ref locatorText) == 0)
                {
                    return -206;
                }
                byte forward = CheckForwardMode(ref locatorText);
                // Only the first pair of Ids is checked against CheckForwardMode. The first Id
                // needs a non-zero result and the second needs zero, while the other two Ids
                // accept either.
                if (header.Id == 1462922101u && forward == 0 || header.Id == 1462923893u && forward != 0)
                {
                    return -206;
                }
                // The locator may be relative, so it is resolved against basePath with scratch as
                // working space. The NUL appended next lets resolvedPath be passed on as a
                // terminated name.
                if (ResolveRelativePath(ref locatorText, ref basePath, ref scratch, ref resolvedPath) == 0)
                {
                    return -206;
                }
                if (TryAppendNul(ref resolvedPath) == 0)
                {
                    return -206;
                }
                return 0;
            }
            finally
            {
                // Runs on every path after the allocation, including each early -202 and -206
                // return.
                ReleaseBuffer(data);
            }
        }

        public static void GetGeometry(Packer packer, ref DiskGeometry2 geometry)
        {
            geometry = packer.Geometry;
        }

        /// <summary>
        /// Reads length bytes, starting at byte offset of the image, into target. InitChunkCursor
        /// with packer.BlockSize yields pieces as a block index, an offset within that block and a
        /// length, and each piece goes to ReadBlock. Returns -207 when the range runs past
        /// TotalSectors * SectorSize. Otherwise it returns the first non-zero ReadBlock status, and
        /// by then the earlier pieces are already written.
        /// </summary>
        public static int ReadRange(Packer packer, long offset, uint length, BufferPointer target)
        {
            ClusterRange range = default(ClusterRange);
            // Example: 1000 sectors of 512 bytes give 512000 bytes, so offset 511900 with length
            // 100 passes, but length 101 returns -207.
            if (offset + (long)length > (long)((ulong)packer.Geometry.TotalSectors * (ulong)packer.Geometry.SectorSize))
            {
                return -207;
            }
            for (InitChunkCursor(ref range, packer.BlockSize, (ulong)offset, length); HasChunkRemaining(ref range) != 0; AdvanceChunkCursor(ref range))
            {
                int status = ReadBlock(packer, range.ChunkIndex, range.ChunkOffset, range.ChunkLength, target);
                if (status != 0)
                {
                    return status;
                }
                // target is advanced by each piece's length, so the next piece lands right after
                // it in the caller's buffer.
                target = BufferPointer.Add(ref target, (int)range.ChunkLength);
            }
            return 0;
        }

        /// <summary>
        /// Reads length bytes at offset inside block into target. A Table entry of uint.MaxValue
        /// marks a block that has no data in this image. Any other entry is the block's start in
        /// the file, counted in 512-byte units.
        /// </summary>
        public static int ReadBlock(Packer packer, uint block, uint offset, uint length, BufferPointer target)
        {
            BitCursor cursor = default(BitCursor);
            int status;
            if (packer.Table[(int)block] == uint.MaxValue)
            {
                // Without a parent (TagInfo null) the missing block reads as zeros. With a parent,
                // the same byte range of the parent is read, at BlockSize * block + offset.
                // Example: BlockSize 2097152, block 3 and offset 1024 give parent offset 6292480.
                if (packer.TagInfo == null)
                {
                    BufferPointer.Fill(target, 0, (int)length);
                }
                else
                {
                    status = ReadFromDriver(packer.TagInfo, (long)packer.BlockSize * (long)block + offset, length, target);
                    if (status != 0)
                    {
                        return status;
                    }
                }
                return 0;
            }
            // Only one block's sector bitmap is cached. Reading another block replaces it, and
            // CurrentBlock is set only after a successful read, so a failed read never leaves a
            // wrong block marked as cached.
            if (block != packer.CurrentBlock)
            {
                if (TryReadBlock(packer.Stream, packer.Table[(int)block] * 512L, packer.HeaderLength, packer.Buffer) == 0)
                {
                    return -202;
                }
                packer.CurrentBlock = block;
            }
            // The bit cursor, built with 512, splits the range into per-sector pieces. Each piece
            // carries its sector index within the block, its offset within that sector and its
            // length, and its own bitmap bit decides where it is read from.
            for (InitBitCursor(ref cursor, 512u, offset, length); HasBitsRemaining(ref cursor) != 0; AdvanceBitCursor(ref cursor))
            {
                BytePointer bitmap = BufferPointer.ToBytePointer(ref packer.Buffer);
                // A set bit means the sector is stored in this image. A clear bit falls back to
                // zeros or to the parent, as for a whole missing block.
                if (TestBit2(cursor.SectorIndex, bitmap) != 0)
                {
                    // A sector present in this image is read from: block start + HeaderLength
                    // (the bitmap size) + sector * 512 + offset within the sector.
                    if (TryReadBlock(packer.Stream, packer.Table[(int)block] * 512L + packer.HeaderLength + cursor.SectorIndex * 512u + cursor.SectorOffset, cursor.SectorLength, target) == 0)
                    {
                        return -202;
                    }
                }
                else if (packer.TagInfo == null)
                {
                    BufferPointer.Fill(target, 0, (int)cursor.SectorLength);
                }
                else
                {
                    // The parent offset is the sector's absolute byte position: BlockSize * block
                    // + sector index * 512 + offset in the sector.
                    status = ReadFromDriver(packer.TagInfo, (long)packer.BlockSize * (long)block + cursor.SectorIndex * 512u + cursor.SectorOffset, cursor.SectorLength, target);
                    if (status != 0)
                    {
                        return status;
                    }
                }
                target = BufferPointer.Add(ref target, (int)cursor.SectorLength);
            }
            return 0;
        }

        /// <summary>
        /// Tests bit number bit in bitmap, counting from the most significant bit of each byte.
        /// Example: bit 10 is in byte 1 with shift 7 - 2 = 5, so the mask is 0x20. The result is
        /// the masked byte, not 0 or 1, so callers compare it with 0.
        /// </summary>
        public static byte TestBit2(uint bit, BytePointer bitmap)
        {
            uint byteIndex = bit / 8u;
            uint shift = bit % 8u;
            shift = 7u - shift;
            byte mask = (byte)(1u << (int)shift);
            byte result = (byte)((uint)bitmap[(int)byteIndex] & (uint)mask);
            return result;
        }

        public static Slot CreateContext()
        {
            Slot slot = new Slot();
            return slot;
        }

        public static void ReleaseContext(Slot slot)
        {
            // Only resets the flat-image state held in slot. An open stream is closed by
            // CloseContext, which closes it first and then calls this.
            ResetFlatImage(FileState.Identity(slot.State));
        }

        public static void CloseContext(Slot slot)
        {
            FileStream stream = GetFlatStream(FileState.Identity(slot.State));
            if (stream != null)
            {
                CloseStream(stream);
            }
            ReleaseContext(slot);
        }

        /// <summary>
        /// Opens path and accepts it only when the footer at the end of the file passes every check
        /// below. On success the stream is attached to slot's flat state with offset 0 and the
        /// computed geometry, and ReadFromContext reads through it. Returns 0, -201 when the open
        /// fails, -204 when the length can't be read, -202 when the read fails, or -206 when any
        /// check fails.
        /// </summary>
        public static int OpenContext(Slot slot, BytePointer path, byte access)
        {
            long length = 0;
            RegisterWord checksumRegister = default(RegisterWord);
            RegisterWord storedChecksum = default(RegisterWord);
            FileStream stream = null;
            ControlBlock4 footer = new ControlBlock4();
            DiskGeometry2 geometry = default(DiskGeometry2);
            bool attached = false;
            try
            {
                if (TryOpenFile(path, access, ref stream) == 0)
                {
                    return -201;
                }
                if (TryGetLength(stream, ref length) == 0)
                {
                    return -204;
                }
                // The file must hold at least one byte less than the footer structure, which is
                // enough for the 511-byte form of the footer.
                if (length < (long)(ulong)(ControlBlock4.ByteSize() - 1u))
                {
                    return -206;
                }
                // The footer size comes from the file length modulo 512. A multiple of 512 means a
                // 512-byte footer, a remainder of 511 means a 511-byte one, and any other
                // remainder is rejected. Example: 1048576 + 512 bytes gives 512, and 1048576 + 511
                // gives 511.
                uint footerSize = (uint)(length % 512L);
                if (footerSize == 0u)
                {
                    footerSize = 512u;
                }
                else if (footerSize != 511u)
                {
                    return -206;
                }
                // The footer is zeroed before the read, so with a 511-byte footer the last byte is
                // 0 rather than leftover data.
                BufferPointer.Fill(ControlBlock4.GetBuffer(ControlBlock4.Wrap(footer)), 0, (int)ControlBlock4.ByteSize());
                BufferPointer footerBuffer = ControlBlock4.GetBuffer(ControlBlock4.Wrap(footer));
                if (TryReadBlock(stream, length - footerSize, footerSize, footerBuffer) == 0)
                {
                    return -202;
                }
                // Checksum: all footerSize bytes are summed, the four bytes of the stored checksum
                // field are subtracted again, and the result is complemented. This must happen
                // before CopyHeader swaps the fields in place. The byte sum itself does not depend
                // on byte order.
                uint checksum = SumBytes(ControlBlock4.GetBuffer(ControlBlock4.Wrap(footer)), footerSize);
                footer.ReadRegister(ref checksumRegister);
                UIntPointer checksumPointer = RegisterWord.GetRegister(checksumRegister);
                BufferCursor2 checksumCursor = UIntPointer.ToSegment(ref checksumPointer);
                BytePointer checksumBytes = BufferCursor2.ToSpan(ref checksumCursor);
                checksum = checksum - SumBytes(checksumBytes, 4u);
                checksum = ~checksum;
                // Swaps the footer's multi-byte fields in place. It must run exactly once, because
                // a second call would swap them back.
                CopyHeader(ControlBlock4.Wrap(footer), ControlBlock4.Wrap(footer));
                // The stored checksum is read again after the swap, so it is compared in the same
                // byte order as the computed value.
                footer.ReadRegister(ref storedChecksum);
                if (checksum != RegisterWord.GetValue(storedChecksum))
                {
                    return -206;
                }
                // Besides the checksum, the fields Size, Crc and Timestamp must hold these exact
                // values, and the 427 bytes at Footer must all be zero. Any mismatch returns -206.
                if (footer.Size != 65536u)
                {
                    return -206;
                }
                if (footer.Crc != 2u)
                {
                    return -206;
                }
                if (footer.Timestamp != ulong.MaxValue)
                {
                    return -206;
                }
                BufferPointer reserved = footer.Footer;
                if (IsRangeZero(BufferPointer.ToBytePointer(ref reserved), 427u) == 0)
                {
                    return -206;
                }
                // The sector count is Port * Code * Kind, with Code kept as Heads and Kind as
                // SectorsPerTrack. Example: 1024 * 16 * 63 = 1032192 sectors, which need at least
                // 528482304 bytes of data.
                geometry.TotalSectors = (uint)footer.Port * (uint)footer.Code * footer.Kind;
                geometry.Heads = footer.Code;
                geometry.SectorsPerTrack = footer.Kind;
                geometry.SectorSize = 512u;
                // Nonce holds the data size. It may exceed the geometry's size but not fall short
                // of it, and data plus footer must equal the file length exactly.
                ulong currentSize = footer.Nonce;
                ulong minimumSize = geometry.TotalSectors * 512ul;
                if (currentSize < minimumSize)
                {
                    return -206;
                }
                if ((long)(currentSize + footerSize) != length)
                {
                    return -206;
                }
                // attached is set only once the slot holds the stream, so the finally block won't
                // close a stream the slot now uses.
                AttachFlatStream(FileState.Identity(slot.State), stream, 0u, ref geometry);
                attached = true;
                return 0;
            }
            finally
            {
                // On every failure the stream opened here is closed, and the slot is reset through
                // CloseContext.
                if (!attached)
                {
                    if (stream != null)
                    {
                        CloseStream(stream);
                        stream = null;
                    }
                    CloseContext(slot);
                }
            }
        }

        public static void GetContextGeometry(Slot slot, ref DiskGeometry2 geometry)
        {
            GetFlatGeometry(FileState.Identity(slot.State), ref geometry);
        }

        public static int ReadFromContext(Slot slot, long offset, uint length, BufferPointer target)
        {
            // Reads through the flat-image state attached by OpenContext; offset and length are
            // passed on unchanged.
            int status = ReadFlatBlock(FileState.Identity(slot.State), offset, length, target);
            return status;
        }

        /// <summary>
        /// Copies source into target unless they are the same object, then stores byte-swapped
        /// values of the listed fields and of the checksum word in target. Unlisted fields keep
        /// their stored bytes. Each swap reads from source, so an in-place call (source == target)
        /// works, but a second call on the same object restores the original order.
        /// </summary>
        public static void CopyHeader(ControlBlock4 source, ControlBlock4 target)
        {
            if (!object.ReferenceEquals(source, target)) target.CopyFrom(source);
            target.Flags = SwapUInt32(source.Flags);
            target.Size = SwapUInt32(source.Size);
            target.Timestamp = SwapUInt64(source.Timestamp);
            target.Checksum = SwapUInt32(source.Checksum);
            target.Offset = SwapUInt32(source.Offset);
            target.Length = SwapUInt32(source.Length);
            target.Sequence = SwapUInt64(source.Sequence);
            target.Nonce = SwapUInt64(source.Nonce);
            target.Port = SwapUInt16(source.Port);
            target.Crc = SwapUInt32(source.Crc);
            RegisterWord register = default(RegisterWord);
            source.ReadRegister(ref register);
            RegisterWord swapped = default(RegisterWord);
            RegisterWord.SetValue(ref swapped, SwapUInt32(RegisterWord.GetValue(register)));
            target.Register = swapped;
        }

        /// <summary>
        /// Gives the same result as CopyHeader, which also copies source into target before
        /// swapping.
        /// </summary>
        public static void CloneHeader(ControlBlock4 source, ControlBlock4 target)
        {
            if (!object.ReferenceEquals(source, target)) target.CopyFrom(source);
            CopyHeader(source, target);
        }

        /// <summary>
        /// Same pattern as CopyHeader for a locator record: everything is copied, then Id, Version,
        /// Length, Flags and Timestamp are byte-swapped.
        /// </summary>
        public static void CopyHeaderFields(HeaderRecord3 source, HeaderRecord3 target)
        {
            if (!object.ReferenceEquals(source, target)) target.CopyFrom(source);
            target.Id = SwapUInt32(source.Id);
            target.Version = SwapUInt32(source.Version);
            target.Length = SwapUInt32(source.Length);
            target.Flags = SwapUInt32(source.Flags);
            target.Timestamp = SwapUInt64(source.Timestamp);
        }

        public static void CloneHeaderFields(HeaderRecord3 source, HeaderRecord3 target)
        {
            CopyHeaderFields(source, target);
        }

        public static void CopyHeaderFlags(ExtendedBlock source, ExtendedBlock target)
        {
            SwapHeaderFlags(source, target);
        }

        /// <summary>
        /// Converts the big-endian dynamic header fields to host order, in place when source and
        /// target are the same object, and the eight parent locator entries with them. The
        /// parent's unicode name is left as stored.
        /// </summary>
        public static void SwapHeaderFlags(ExtendedBlock source, ExtendedBlock target)
        {
            if (!object.ReferenceEquals(source, target)) target.CopyFrom(source);
            target.Counter = SwapUInt64(source.Counter);
            target.Marker = SwapUInt64(source.Marker);
            target.Version = SwapUInt32(source.Version);
            target.Revision = SwapUInt32(source.Revision);
            target.Index = SwapUInt32(source.Index);
            // The checksum is swapped through the target's own copy of the word.
            RegisterWord register = default(RegisterWord);
            target.ReadRegister(ref register);
            RegisterWord.SetValue(ref register, SwapUInt32(RegisterWord.GetValue(register)));
            target.Timestamp = SwapUInt32(source.Timestamp);
            target.Status = SwapUInt32(source.Status);
            HeaderRecord3 sourceBank = null;
            HeaderRecord3 targetBank = null;
            for (int index = 0; index < 8; index++)
            {
                source.ReadBank(ref sourceBank, index);
                target.ReadBank(ref targetBank, index);
                CopyHeaderFields(sourceBank, targetBank);
            }
        }

        /// <summary>
        /// Adds the bytes as unsigned values. The uint sum wraps modulo 2^32, and length 0 gives 0.
        /// </summary>
        public static uint SumBytes(BytePointer data, uint length)
        {
            uint sum = 0u;
            for (uint index = 0u; index < length; index++)
            {
                sum += (uint)data[(int)index];
            }
            uint result = sum;
            return result;
        }

        /// <summary>
        /// Copies source's record into target unless both refer to the same record, then rewrites
        /// Key, Index, Created and Modified as little-endian values read into host order.
        /// CopyRecordInfo, CopyTableInfo, CopyIndexInfo and CopyMapInfo follow the same pattern for
        /// their own fields.
        /// </summary>
        public static void CopyEntryInfo(EntryHandle2 source, EntryArray target)
        {
            EntryHandle2 converted = EntryHandle2.FromArray(target);
            if (EntryHandle2.IsNotEqual(source, converted))
            {
                EntryArray.GetRecords(target).CopyFrom(EntryHandle2.GetRecordField(source));
            }
            target.GetRecordAlias().Key = ReadUInt32LittleEndian(source.GetRecord().Key);
            target.GetRecordAlias().Index = ReadUInt32LittleEndian(source.GetRecord().Index);
            target.GetRecordAlias().Created = ReadUInt64LittleEndian(source.GetRecord().Created);
            target.GetRecordAlias().Modified = ReadUInt64LittleEndian(source.GetRecord().Modified);
        }

        /// <summary>
        /// Same pattern as CopyEntryInfo, applied to the thirteen fields of the packet record.
        /// </summary>
        public static void CopyRecordInfo(PacketHandle source, PacketArray target)
        {
            PacketHandle converted = PacketHandle.FromArray(target);
            if (PacketHandle.IsNotEqual(source, converted))
            {
                PacketArray.GetPacketsField(target).CopyFrom(PacketHandle.GetPacketValue(source));
            }
            target.GetFirstPacket().Sequence = ReadUInt64LittleEndian(source.GetPacket().Sequence);
            target.GetFirstPacket().Nonce = ReadUInt64LittleEndian(source.GetPacket().Nonce);
            target.GetFirstPacket().Length = ReadUInt32LittleEndian(source.GetPacket().Length);
            target.GetFirstPacket().Port = ReadUInt32LittleEndian(source.GetPacket().Port);
            target.GetFirstPacket().Token = ReadUInt64LittleEndian(source.GetPacket().Token);
            target.GetFirstPacket().Priority = ReadUInt32LittleEndian(source.GetPacket().Priority);
            target.GetFirstPacket().Attempts = ReadUInt32LittleEndian(source.GetPacket().Attempts);
            target.GetFirstPacket().Checksum = ReadUInt32LittleEndian(source.GetPacket().Checksum);
            target.GetFirstPacket().Retries = ReadUInt32LittleEndian(source.GetPacket().Retries);
            target.GetFirstPacket().Offset = ReadUInt32LittleEndian(source.GetPacket().Offset);
            target.GetFirstPacket().Size = ReadUInt32LittleEndian(source.GetPacket().Size);
            target.GetFirstPacket().Deadline = ReadUInt64LittleEndian(source.GetPacket().Deadline);
            target.GetFirstPacket().Status = ReadUInt32LittleEndian(source.GetPacket().Status);
        }

        /// <summary>
        /// Same pattern as CopyEntryInfo, applied to the ten fields of the segment record.
        /// </summary>
        public static void CopyTableInfo(SegmentHandle source, SegmentArray target)
        {
            SegmentHandle converted = SegmentHandle.FromArray(target);
            if (SegmentHandle.IsNotEqual(source, converted))
            {
                SegmentArray.GetSegmentsField(target).CopyFrom(SegmentHandle.GetSegmentValue(source));
            }
            target.GetFirstSegment().Width = ReadUInt32LittleEndian(source.GetSegment().Width);
            target.GetFirstSegment().Height = ReadUInt32LittleEndian(source.GetSegment().Height);
            target.GetFirstSegment().Stride = ReadUInt32LittleEndian(source.GetSegment().Stride);
            target.GetFirstSegment().Depth = ReadUInt32LittleEndian(source.GetSegment().Depth);
            target.GetFirstSegment().Epoch = ReadUInt64LittleEndian(source.GetSegment().Epoch);
            target.GetFirstSegment().Channels = ReadUInt32LittleEndian(source.GetSegment().Channels);
            target.GetFirstSegment().Alignment = ReadUInt32LittleEndian(source.GetSegment().Alignment);
            target.GetFirstSegment().Rotation = ReadUInt32LittleEndian(source.GetSegment().Rotation);
            target.GetFirstSegment().Layer = ReadUInt32LittleEndian(source.GetSegment().Layer);
            target.GetFirstSegment().Quality = ReadUInt32LittleEndian(source.GetSegment().Quality);
        }

        /// <summary>
        /// Same pattern as CopyEntryInfo, applied to Word0 through Word6.
        /// </summary>
        public static void CopyIndexInfo(RecordRef2 source, RecordHandle5 target)
        {
            RecordRef2 converted = RecordRef2.Convert(target);
            if (RecordRef2.NotEqual(source, converted))
            {
                RecordHandle5.ToRecord(target).CopyFrom(RecordRef2.ToRecord(source));
            }
            target.GetRecord().Word0 = ReadUInt32LittleEndian(source.GetRecord().Word0);
            target.GetRecord().Word1 = ReadUInt32LittleEndian(source.GetRecord().Word1);
            target.GetRecord().Word2 = ReadUInt32LittleEndian(source.GetRecord().Word2);
            target.GetRecord().Word3 = ReadUInt32LittleEndian(source.GetRecord().Word3);
            target.GetRecord().Word4 = ReadUInt32LittleEndian(source.GetRecord().Word4);
            target.GetRecord().Word5 = ReadUInt32LittleEndian(source.GetRecord().Word5);
            target.GetRecord().Word6 = ReadUInt32LittleEndian(source.GetRecord().Word6);
        }

        /// <summary>
        /// Same pattern as CopyEntryInfo, applied to Word0 through Word2.
        /// </summary>
        public static void CopyMapInfo(LargeRecordRef source, LargeRecordHandle target)
        {
            LargeRecordRef converted = LargeRecordRef.Convert(target);
            if (LargeRecordRef.NotEqual(source, converted))
            {
                LargeRecordHandle.ToRecord(target).CopyFrom(LargeRecordRef.ToRecord(source));
            }
            target.GetRecord().Word0 = ReadUInt32LittleEndian(source.GetRecord().Word0);
            target.GetRecord().Word1 = ReadUInt32LittleEndian(source.GetRecord().Word1);
            target.GetRecord().Word2 = ReadUInt32LittleEndian(source.GetRecord().Word2);
        }

        public static DiskGeometry CreateSession2()
        {
            DiskGeometry session = new DiskGeometry();
            return session;
        }

        public static void PrepareSession(DiskGeometry session)
        {
        }

        public static void FinishSession(DiskGeometry session)
        {
        }

        public static int BeginUpdate(DiskGeometry session, Tag driver, uint sector, uint count)
        {
            int status = -216;
            return status;
        }

        public static int WriteUpdate(DiskGeometry session, uint sector, uint count, BufferPointer data, uint flags)
        {
            int status = -216;
            return status;
        }

        public static ChainLink CreateBuffer()
        {
            ChainLink link = new ChainLink();
            return link;
        }

        /// <summary>
        /// Clears the link's payload reference and its rank; ResetBuffer does the same.
        /// </summary>
        public static void ClearBuffer(ChainLink link)
        {
            link.Payload = null;
            link.Rank = 0u;
        }

        public static void ResetBuffer(ChainLink link)
        {
            ClearBuffer(link);
        }

        /// <summary>
        /// Reads two records from the driver at fixed byte positions, converts each to host order,
        /// then goes on to LoadIndex. Returns the first non-zero driver status, or -212 when the
        /// entry key equals the rejected constant, or else whatever LoadIndex returns.
        /// </summary>
        public static int LoadMetadata(ChainLink link, Tag driver, uint sector, uint count)
        {
            EntryRecord3 entry = new EntryRecord3();
            PacketRecord packet = new PacketRecord();
            // Multiplying by 512L widens sector to long, so large sector numbers don't wrap.
            // Example: sector 4 gives 2048 + 1048576 = 1050624, and the packet record is read 512
            // bytes further on, at 1050624 + 512 = 1051136.
            long position = sector * 512L + 1048576L;
            BufferPointer entryBuffer = EntryRecord3.GetBuffer(EntryRecord3.Duplicate(entry));
            int status = ReadFromDriver(driver, position, EntryRecord3.RecordSize(), entryBuffer);
            if (status != 0)
            {
                return status;
            }
            EntryArray entries = EntryArray.FromRecord(EntryRecord3.Duplicate(entry));
            CopyEntryInfo(EntryHandle2.FromRecord(EntryRecord3.Duplicate(entry)), entries);
            if (entry.Key == 3221344269u)
            {
                return -212;
            }
            BufferPointer packetBuffer = PacketRecord.GetBuffer(PacketRecord.Duplicate(packet));
            status = ReadFromDriver(driver, position + 512L, PacketRecord.PacketSize(), packetBuffer);
            if (status != 0)
            {
                return status;
            }
            PacketArray packets = PacketArray.FromPacket(PacketRecord.Duplicate(packet));
            CopyRecordInfo(PacketHandle.FromPacket(PacketRecord.Duplicate(packet)), packets);
            // LoadIndex gets the fixed base 17825792 whatever sector was, so it reads at 17825792
            // + 2097152 = 19922944.
            return LoadIndex(link, driver, sector, count, 17825792L);
        }

        /// <summary>
        /// Reads the segment record at baseOffset + 2097152 and converts it. Width must equal the
        /// expected constant, or -212 is returned. An index is then built from the record's Epoch
        /// and handed to ApplyIndex on a local frame. Every path that gets past the read and the
        /// Width check returns -216.
        /// </summary>
        public static int LoadIndex(ChainLink link, Tag driver, uint sector, uint count, long baseOffset)
        {
            SegmentRecord segment = new SegmentRecord();
            Segment5 index = new Segment5();
            Frame3 frame = new Frame3();
            long position = baseOffset + 2097152L;
            BufferPointer segmentBuffer = SegmentRecord.GetBuffer(SegmentRecord.Duplicate(segment));
            int status = ReadFromDriver(driver, position, SegmentRecord.SegmentSize(), segmentBuffer);
            if (status != 0)
            {
                return status;
            }
            SegmentArray segments = SegmentArray.FromSegment(SegmentRecord.Duplicate(segment));
            CopyTableInfo(SegmentHandle.FromSegment(SegmentRecord.Duplicate(segment)), segments);
            if (segment.Width != 799797598u)
            {
                return -212;
            }
            // The block size is Epoch, raised to at least 4194304. Example: Epoch 1048576 gives
            // 4194304, so table[0] is (4 << 6) + 1 = 257. Epoch 8388608 stays 8388608 and gives (1
            // << 6) + 1 = 65.
            ulong minimum = 4194304ul;
            ulong blockSize;
            if (minimum > segment.Epoch)
            {
                blockSize = minimum;
            }
            else
            {
                blockSize = segment.Epoch;
            }
            // The index is zeroed first, so every field not set below is 0.
            BufferPointer.Fill(Segment5.ToBuffer(Segment5.Duplicate(index)), 0, (int)Segment5.Size());
            index.Quad0 = segment.Epoch;
            index.Word3 = 5u;
            UIntPointer table = index.Table;
            table[0] = ((uint)(blockSize / segment.Epoch) << 6) + 1u;
            IndexRecord2 indexRecord = IndexRecord2.Convert(Segment5.Duplicate(index));
            ApplyIndex(Frame3.Duplicate(frame), indexRecord);
            return -216;
        }

        /// <summary>
        /// Copies the index record's Word3 into Type and its Quad0 into BlockSize, and resets Stamp
        /// to 0.
        /// </summary>
        public static void ApplyIndex(Frame3 frame, IndexRecord2 record)
        {
            frame.Meta.Type = record.GetSegment().Word3;
            frame.Meta.BlockSize = record.GetSegment().Quad0;
            frame.Stamp = 0ul;
        }

        /// <summary>
        /// Puts a descriptor header into its empty state: no extents and every text field empty.
        /// Each of the first 1000 item entries gets zero sectors and an empty path, Mode and Kind
        /// are set to 1 and Marks to uint.MaxValue. Items must have room for 1000 entries.
        /// </summary>
        public static void InitializeState(ref FileHeader2 header)
        {
            // The empty string is a null byte pointer with length 0, and every text field gets
            // this same value.
            NativeString empty = default(NativeString);
            BytePointer nothing = BytePointer.FromValue(null);
            empty.Bytes = nothing;
            empty.ByteLength = 0u;
            header.Depth = 0u;
            for (uint index = 0u; index < 1000u; index++)
            {
                header.Items[(int)index].Sectors = 0u;
                header.Items[(int)index].Path = empty;
            }
            header.Mode = 1;
            header.Primary = empty;
            header.Secondary = empty;
            header.Extra = empty;
            header.Tertiary = empty;
            header.Quaternary = empty;
            header.Marks = uint.MaxValue;
            header.Kind = 1;
            header.Quinary = empty;
            header.Limit = 0u;
            header.Start = 0u;
            header.End = 0u;
            header.Total = 0u;
        }

        /// <summary>
        /// Returns 1 in two cases: when FindFirstText, searching with the space-and-tab set,
        /// reports uint.MaxValue, or when the byte at the position it reports is 35, the ASCII '#'.
        /// Returns 0 otherwise.
        /// </summary>
        public static byte IsCommentLine(ref NativeString line)
        {
            BytePointer whitespace = BytePointer.FromString(" \t");
            uint position = FindFirstText(ref line, whitespace);
            byte result;
            if (position == uint.MaxValue)
            {
                result = 1;
            }
            else
            {
                byte isComment;
                if (line.Bytes[(int)position] == 35)
                {
                    isComment = 1;
                }
                else
                {
                    isComment = 0;
                }
                result = isComment;
            }
            return result;
        }

        /// <summary>
        /// Clears only Stream and Flags. Position and Capacity keep their old values until
        /// SetStreamRange sets them again.
        /// </summary>
        public static void ResetStream(StreamState state)
        {
            state.Stream = null;
            state.Flags = 0u;
        }

        /// <summary>
        /// Closes the file only when one is open, so calling this on a state that is already reset
        /// just resets it again.
        /// </summary>
        public static void CloseStream(StreamState state)
        {
            if (state.Stream != null)
            {
                CloseStream(state.Stream);
            }
            ResetStream(state);
        }

        /// <summary>
        /// Opens path as one raw extent. offset is the extent's byte position in the file, start is
        /// its first sector on the disk, and sectors is its length. The file must hold offset +
        /// sectors * 512 bytes. Example: offset 1048576 with 2048 sectors needs at least 2097152
        /// bytes. On success Position, Flags and Capacity take offset, sectors and start. On any
        /// failure the stream is closed and the state reset.
        /// </summary>
        public static int SetStreamRange(StreamState state, BytePointer path, byte access, ulong offset, uint start, uint sectors)
        {
            long length = 0;
            int status;
            if (TryOpenFile(path, access, ref state.Stream) == 0)
            {
                status = -201;
            }
            else if (TryGetLength(state.Stream, ref length) == 0)
            {
                status = -204;
            }
            else if ((ulong)length < offset + sectors * 512ul)
            {
                status = -206;
            }
            else
            {
                state.Position = offset;
                state.Flags = sectors;
                state.Capacity = start;
                return 0;
            }
            CloseStream(state);
            return status;
        }

        /// <summary>
        /// offset is relative to the extent, so the file is read at Position + offset; a failed
        /// read returns -202.
        /// </summary>
        public static int ReadStreamSegment(StreamState state, long offset, uint length, BufferPointer target)
        {
            int status;
            if (TryReadBlock(state.Stream, (long)state.Position + offset, length, target) != 0)
            {
                status = 0;
            }
            else
            {
                status = -202;
            }
            return status;
        }

        public static Writer CreateLoader()
        {
            Writer writer = new Writer();
            return writer;
        }

        /// <summary>
        /// Zeroes every Writer field without releasing anything. DisposeLoader calls it after it
        /// has released the arrays and the parent driver.
        /// </summary>
        public static void ResetLoader(Writer writer)
        {
            writer.Geometry.TotalSectors = 0u;
            writer.Geometry.Heads = 0u;
            writer.Geometry.SectorsPerTrack = 0u;
            writer.Geometry.SectorSize = 0u;
            writer.Position = 0u;
            writer.Reserved = 0u;
            ItemSlice files = ItemSlice.Convert(null);
            writer.Items = files;
            SectorList streams = SectorList.Convert(null);
            writer.Sectors = streams;
            writer.Flag = 0;
            writer.TagInfo = null;
        }

        /// <summary>
        /// Only the array that matches Reserved (the flat-extent flag) is released. ResetLoader
        /// then clears all fields, so calling this twice is harmless.
        /// </summary>
        public static void DisposeLoader(Writer writer)
        {
            if (writer.Reserved == 0u)
            {
                if (ItemSlice.NotEqual(writer.Items, null))
                {
                    // Position is the entry count, and LoadVolume sets it before allocating the
                    // array. When that allocation failed the array is null and this loop is
                    // skipped.
                    for (uint index = 0u; index < writer.Position; index++)
                    {
                        ReleaseState(FileHandle.FromItem(writer.Items[(int)index]));
                    }
                    ReleaseObject(writer.Items);
                }
            }
            else if (SectorList.NotEqual(writer.Sectors, null))
            {
                for (uint index = 0u; index < writer.Position; index++)
                {
                    CloseStream(StreamState.Duplicate(writer.Sectors[(int)index]));
                }
                ReleaseObject(writer.Sectors);
            }
            if (writer.TagInfo != null)
            {
                CloseDriver(writer.TagInfo);
                ReleaseObject(writer.TagInfo);
            }
            ResetLoader(writer);
        }

        /// <summary>
        /// OpenLoader, OpenLoaderWithKey and OpenLoaderAt all end in LoadVolume with a fresh
        /// header. A null names list means extent paths come from the descriptor, and mode 0 treats
        /// a parent that fails to open as an error.
        /// </summary>
        public static int OpenLoader(Writer writer, BytePointer path, byte access)
        {
            NativeStringCursor names = NativeStringCursor.FromValue(null);
            int status = OpenLoaderWithKey(writer, path, access, names);
            return status;
        }

        public static int OpenLoaderWithKey(Writer writer, BytePointer path, byte access, NativeStringCursor names)
        {
            int status = OpenLoaderInternal(writer, path, access, names, 0u);
            return status;
        }

        /// <summary>
        /// mode is passed through to LoadVolume. 1 tolerates a parent that can't be opened, and 2
        /// ignores the parent; mode 2 fails with -206 when the descriptor's parent field is 0.
        /// </summary>
        public static int OpenLoaderAt(Writer writer, BytePointer path, byte access, uint mode)
        {
            NativeStringCursor names = NativeStringCursor.FromValue(null);
            int status = OpenLoaderInternal(writer, path, access, names, mode);
            return status;
        }

        public static int OpenLoaderInternal(Writer writer, BytePointer path, byte access, NativeStringCursor names, uint mode)
        {
            FileHeader2 header = default(FileHeader2);
            int status = LoadVolume(writer, path, access, names, ref header, mode);
            return status;
        }

        /// <summary>
        /// Loads the descriptor at path and opens every extent it lists into writer. The descriptor
        /// file is opened with access 1, whatever access is, and closed as soon as OpenImage has
        /// parsed it into header and descriptor. Relative names are resolved against path, using
        /// 260-byte buffers. After parsing, any failure makes the finally block release the
        /// descriptor buffer and undo writer through DisposeLoader.
        /// </summary>
        public static int LoadVolume(Writer writer, BytePointer path, byte access, NativeStringCursor names, ref FileHeader2 header, uint mode)
        {
            FileStream file = null;
            BufferPointer scratchData = new BufferPointer(260u);
            BufferPointer pathData = new BufferPointer(260u);
            StringBuffer descriptor = default(StringBuffer);
            NativeString basePath = default(NativeString);
            StringBuffer scratch = default(StringBuffer);
            StringBuffer fullPath = default(StringBuffer);
            if (TryOpenFile(path, 1, ref file) == 0)
            {
                return -201;
            }
            int status = OpenImage(file, ref header, ref descriptor);
            CloseStream(file);
            if (status != 0)
            {
                return status;
            }
            AssignBytes(ref basePath, path);
            InitBuffer(ref scratch, scratchData, 0u, 260u);
            InitBuffer(ref fullPath, pathData, 0u, 260u);
            // This check runs before the try block, so the descriptor buffer has to be released
            // here by hand.
            if (header.Pitch == 0u && mode == 2u)
            {
                ReleaseBuffer(descriptor.Data);
                return -206;
            }
            bool loaded = false;
            try
            {
                uint total;
                if (header.Pitch == 0u || mode == 2u)
                {
                    writer.TagInfo = null;
                }
                else
                {
                    NativeString parentPath = header.Quaternary;
                    NativeString resolved = default(NativeString);
                    if (MatchByMode(ref parentPath) == 0)
                    {
                        return -206;
                    }
                    if (ResolveRelativePath(ref parentPath, ref basePath, ref scratch, ref fullPath) == 0)
                    {
                        return -206;
                    }
                    GetBufferSlice(ref fullPath, ref resolved);
                    // The resolved parent path is compared with the descriptor's own path, and a
                    // zero result is rejected with -206.
                    if (CompareByMode(ref basePath, ref resolved) == 0)
                    {
                        return -206;
                    }
                    if (TryAppendNul(ref fullPath) == 0)
                    {
                        return -206;
                    }
                    // A failed allocation is caught here and reported as -205 instead of being
                    // thrown.
                    try
                    {
                        writer.TagInfo = new Tag();
                    }
                    catch
                    {
                        writer.TagInfo = null;
                    }
                    if (writer.TagInfo == null)
                    {
                        return -205;
                    }
                    ResetDriver(writer.TagInfo);
                    BytePointer parentName = BufferPointer.ToBytePointer(ref fullPath.Data);
                    // The parent is opened with access 1. If that fails, mode 1 drops the parent
                    // and carries on without one, while any other mode returns the parent's
                    // status.
                    status = ExecuteDefault(writer.TagInfo, parentName, 1);
                    if (status != 0)
                    {
                        if (mode != 1u)
                        {
                            return status;
                        }
                        ReleaseObject(writer.TagInfo);
                        writer.TagInfo = null;
                    }
                    if (writer.TagInfo != null)
                    {
                        DiskGeometry2 parentGeometry = default(DiskGeometry2);
                        total = 0u;
                        // When the parent's sector count differs from the sum of this descriptor's
                        // extents, the parent is wrapped in a new driver through InvokeDriver with
                        // that total, and the wrapper replaces TagInfo. Example: extents of 2048
                        // and 4096 sectors over a 4096-sector parent pass 6144 to InvokeDriver.
                        for (uint index = 0u; index < header.Depth; index++)
                        {
                            total += header.Items[(int)index].Sectors;
                        }
                        QueryGeometry(writer.TagInfo, ref parentGeometry);
                        if (parentGeometry.TotalSectors != total)
                        {
                            Tag striped = CreateDriver();
                            if (striped == null)
                            {
                                return -205;
                            }
                            status = InvokeDriver(striped, writer.TagInfo, 1, total);
                            if (status != 0)
                            {
                                return -206;
                            }
                            writer.TagInfo = striped;
                        }
                    }
                }
                // Reserved (the flat-extent flag) picks which array is used, Items or Sectors,
                // and DisposeLoader and FindPageIndex rely on the same choice.
                writer.Position = header.Depth;
                writer.Reserved = header.Height;
                if (writer.Reserved == 0u)
                {
                    try
                    {
                        ItemSlice files = new ItemSlice(writer.Position);
                        writer.Items = files;
                    }
                    catch
                    {
                        ItemSlice files = ItemSlice.Convert(null);
                        writer.Items = files;
                    }
                    if (ItemSlice.IsEqual(writer.Items, null))
                    {
                        return -205;
                    }
                    // Every entry is reset before any is opened. That lets DisposeLoader release
                    // all Position entries even when the loop below stops early.
                    for (uint index = 0u; index < writer.Position; index++)
                    {
                        ResetState(FileHandle.FromItem(writer.Items[(int)index]));
                    }
                }
                else
                {
                    try
                    {
                        SectorList streams = new SectorList(writer.Position);
                        writer.Sectors = streams;
                    }
                    catch
                    {
                        SectorList streams = SectorList.Convert(null);
                        writer.Sectors = streams;
                    }
                    if (SectorList.IsEqual(writer.Sectors, null))
                    {
                        return -205;
                    }
                    for (uint index = 0u; index < writer.Position; index++)
                    {
                        ResetStream(StreamState.Duplicate(writer.Sectors[(int)index]));
                    }
                }
                // total is the first sector of the extent being opened, which is the sum of the
                // sector counts before it. Example: counts 2048, 4096 and 1024 give starts 0, 2048
                // and 6144, and a final total of 7168.
                total = 0u;
                for (uint index = 0u; index < writer.Position; index++)
                {
                    // Extent names come from one of three sources. With no names list and both
                    // Width and Height 0, every extent uses the descriptor's own path. With no
                    // names list otherwise, the extent's Path is resolved against the descriptor's
                    // path. With a names list, names[index] is used as given.
                    if (NativeStringCursor.AreEqual(names, null) && header.Width == 0u && header.Height == 0u)
                    {
                        fullPath.Length = 0u;
                        if (TryAppendSlice(ref fullPath, ref basePath) == 0)
                        {
                            return -207;
                        }
                    }
                    else if (NativeStringCursor.AreEqual(names, null))
                    {
                        NativeString extentPath = header.Items[(int)index].Path;
                        if (MatchByMode(ref extentPath) == 0)
                        {
                            return -206;
                        }
                        if (ResolveRelativePath(ref extentPath, ref basePath, ref scratch, ref fullPath) == 0)
                        {
                            return -206;
                        }
                    }
                    else
                    {
                        fullPath.Length = 0u;
                        NativeStringCursor name = NativeStringCursor.Add(ref names, (int)index);
                        if (TryAppendSlice(ref fullPath, ref NativeStringCursor.FirstItemRef(ref name)) == 0)
                        {
                            return -207;
                        }
                    }
                    if (TryAppendNul(ref fullPath) == 0)
                    {
                        return -206;
                    }
                    if (writer.Reserved == 0u)
                    {
                        CompressionStream decompressor = writer.Compressor;
                        BytePointer extentName = BufferPointer.ToBytePointer(ref fullPath.Data);
                        // A file-table extent is opened with the descriptor's Width, the parent
                        // driver, the writer's Compressor and its first sector. It must then
                        // report exactly the sector count the descriptor lists.
                        status = LoadFileTable(FileHandle.FromItem(writer.Items[(int)index]), extentName, access, header.Width, writer.TagInfo, decompressor, total, header.Items[(int)index].Sectors);
                        if (status != 0)
                        {
                            return status;
                        }
                        if (writer.Items[(int)index].SectorCount != header.Items[(int)index].Sectors)
                        {
                            return -206;
                        }
                        total += writer.Items[(int)index].SectorCount;
                    }
                    else
                    {
                        BytePointer extentName = BufferPointer.ToBytePointer(ref fullPath.Data);
                        // A raw extent starts Offset * 512 bytes into its file. SetStreamRange
                        // leaves its sector count in Flags, which must match the descriptor.
                        status = SetStreamRange(StreamState.Duplicate(writer.Sectors[(int)index]), extentName, access, header.Items[(int)index].Offset * 512ul, total, header.Items[(int)index].Sectors);
                        if (status != 0)
                        {
                            return status;
                        }
                        if (writer.Sectors[(int)index].Flags != header.Items[(int)index].Sectors)
                        {
                            return -206;
                        }
                        total += writer.Sectors[(int)index].Flags;
                    }
                }
                // With no parent field, the geometry comes from the descriptor. With a parent
                // field but no parent opened, Heads and SectorsPerTrack are unknown and Flag
                // (geometry guessed) is set. Otherwise the parent's geometry must cover exactly
                // the same sectors.
                if (header.Pitch == 0u)
                {
                    writer.Geometry.TotalSectors = total;
                    writer.Geometry.Heads = header.Start;
                    writer.Geometry.SectorsPerTrack = header.End;
                    writer.Geometry.SectorSize = 512u;
                    writer.Flag = 0;
                }
                else if (writer.TagInfo == null)
                {
                    writer.Geometry.TotalSectors = total;
                    writer.Geometry.Heads = 0u;
                    writer.Geometry.SectorsPerTrack = 0u;
                    writer.Geometry.SectorSize = 512u;
                    writer.Flag = 1;
                }
                else
                {
                    QueryGeometry(writer.TagInfo, ref writer.Geometry);
                    if (writer.Geometry.TotalSectors != total)
                    {
                        return -206;
                    }
                    writer.Flag = 0;
                }
                // loaded is set only here, so any return above it makes the finally block dispose
                // the writer.
                loaded = true;
                return 0;
            }
            finally
            {
                // The descriptor buffer is released on success as well as on failure.
                ReleaseBuffer(descriptor.Data);
                if (!loaded)
                {
                    DisposeLoader(writer);
                }
            }
        }

        /// <summary>
        /// Copies out the geometry that LoadVolume set.
        /// </summary>
        public static void GetLoaderGeometry(Writer writer, ref DiskGeometry2 geometry)
        {
            geometry = writer.Geometry;
        }

        /// <summary>
        /// Returns the index of the extent that holds sector, or uint.MaxValue when there are no
        /// extents. That extent is the last one whose first sector is not above sector, found by
        /// binary search over StartSector or Capacity, as Reserved selects. The search relies on
        /// start sectors ascending, as LoadVolume sets them. A sector past the last extent's end
        /// still gets the last index.
        /// </summary>
        public static uint FindPageIndex(Writer writer, uint sector)
        {
            uint result;
            if (writer.Position == 0u)
            {
                result = uint.MaxValue;
            }
            else
            {
                uint low = 0u;
                uint high = writer.Position - 1u;
                // Example with starts 0, 2048 and 6144 and sector 3000: middle 1 has 2048 <= 3000,
                // so low becomes 2 and the loop ends. 6144 > 3000 then steps low back to 1, the
                // extent starting at 2048.
                while (low < high)
                {
                    uint middle = (low + high) / 2u;
                    uint start;
                    if (writer.Reserved == 0u)
                    {
                        start = writer.Items[(int)middle].StartSector;
                    }
                    else
                    {
                        start = writer.Sectors[(int)middle].Capacity;
                    }
                    if (start <= sector)
                    {
                        low = middle + 1u;
                    }
                    else
                    {
                        // Stopping at middle 0 keeps high from wrapping below zero. low is then 0,
                        // and the check after the loop decides.
                        if (middle == 0u)
                        {
                            break;
                        }
                        high = middle - 1u;
                    }
                }
                uint found;
                if (writer.Reserved == 0u)
                {
                    found = writer.Items[(int)low].StartSector;
                }
                else
                {
                    found = writer.Sectors[(int)low].Capacity;
                }
                // The loop can end one past the answer after moving low beyond a start that was
                // not above sector; this steps it back. Because the first extent starts at sector
                // 0, low is never 0 when this runs.
                if (sector < found)
                {
                    low -= 1u;
                }
                result = low;
            }
            return result;
        }
    }
}
