/*
 * Parses the text form of LVM2 volume group metadata into fixed-size records by moving a cursor
 * over the bytes and going one level deeper at each brace. ParseMetadata reads the top-level
 * attributes and passes each named '{' section to ParseVolumeGroup. ParseVolumeGroup passes the
 * entries of its physical_volumes and logical_volumes blocks to ParsePhysicalVolume and
 * ParseLogicalVolume, and ParseLogicalVolume passes each segment to ParseStripeSegment. Each
 * nested parser takes the shared NativeString by ref, so on success the caller's text sits just
 * past that section's closing '}'; each returns 1 on success or 0 at the first error.
 * ResetMetadataRoot prepares a Region before parsing, and the CopyEntry methods copy fixed-layout
 * entries, then rewrite chosen fields through little-endian reads.
 */
using System;
using Buffers;
namespace App.Bytes
{
    internal partial class ByteSearch
    {
        /// <summary>
        /// Fills one physical-volume record from the body of its section, after the caller has
        /// consumed the volume's name and its '{'. Returns 1 only when the closing '}' is reached
        /// and id, dev_size, pe_start and pe_count have each been seen once. device, status and
        /// flags are optional. Returns 0 on a repeated key, on text that ends before '}', or on a
        /// number TryParseUIntRadix rejects; by then volume may be partly filled and text partly
        /// consumed.
        /// </summary>
        public static byte ParsePhysicalVolume(ref PhysicalVolumeRecord volume, ref NativeString text, uint length)
        {
            // One scratch buffer is refilled by SetFromString with each expected key in turn, so
            // it must be large enough for the longest literal compared.
            BufferPointer keyStorage = new BufferPointer(256);
            NativeString key = default(NativeString);
            key.Bytes = BufferPointer.ToBytePointer(ref keyStorage);
            // The closing brace is prepared once, outside the loop, because every pass checks for
            // it first.
            BufferPointer closeStorage = new BufferPointer(8);
            NativeString close = default(NativeString);
            close.Bytes = BufferPointer.ToBytePointer(ref closeStorage);
            SetFromString(ref close, "}", length);
            // There is one flag per known key. The flags catch repeats, and for the required keys
            // they let the test after the loop see which keys appeared.
            byte hasId = 0;
            byte hasDevice = 0;
            byte hasStatus = 0;
            byte hasDeviceSize = 0;
            byte hasExtentStart = 0;
            byte hasExtentCount = 0;
            byte hasFlags = 0;
            while (true)
            {
                NativeString name = default(NativeString);
                // Blanks and comments between attributes are skipped first. Reaching the end of
                // text here means the section never closed, which is an error.
                SkipWhitespaceAndComments(ref text, length);
                if (text.ByteLength == 0)
                {
                    return 0;
                }
                // Passing close.ByteLength as the limit compares only that many leading bytes of
                // text, so this tests whether text starts with '}'. The brace is consumed so that
                // the caller resumes after this section.
                if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                {
                    Advance(ref text, close.ByteLength);
                    break;
                }
                // An empty name means text starts with a stop byte such as '=' or '['. No
                // attribute can begin with one.
                ReadKeyName(ref text, ref name, length);
                if (name.ByteLength == 0)
                {
                    return 0;
                }
                SetFromString(ref key, "id", length);
                // Names are compared with uint.MaxValue as the limit rather than a prefix length,
                // against the literal just written into key. The branches are tried in a fixed
                // order and the first match wins.
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasId != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    // id is stored as read, without further parsing; device and status follow the
                    // same pattern.
                    volume.Id = value;
                    hasId = 1;
                    continue;
                }
                SetFromString(ref key, "device", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasDevice != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    volume.Device = value;
                    hasDevice = 1;
                    continue;
                }
                SetFromString(ref key, "status", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasStatus != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    volume.Status = value;
                    hasStatus = 1;
                    continue;
                }
                SetFromString(ref key, "dev_size", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasDeviceSize != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    // The number is parsed straight into the record's field. A value
                    // TryParseUIntRadix rejects fails the whole volume.
                    if (TryParseUIntRadix(ref value, ref volume.DeviceSize, length) == 0)
                    {
                        return 0;
                    }
                    hasDeviceSize = 1;
                    continue;
                }
                SetFromString(ref key, "pe_start", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasExtentStart != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref volume.ExtentStart, length) == 0)
                    {
                        return 0;
                    }
                    hasExtentStart = 1;
                    continue;
                }
                SetFromString(ref key, "pe_count", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasExtentCount != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref volume.ExtentCount, length) == 0)
                    {
                        return 0;
                    }
                    hasExtentCount = 1;
                    continue;
                }
                SetFromString(ref key, "flags", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasFlags != 0)
                    {
                        return 0;
                    }
                    // flags is checked for repeats and its value is consumed, but nothing is
                    // stored.
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    hasFlags = 1;
                    continue;
                }
                // Any other "key = value" (newer LVM2 versions add some) is skipped; anything else
                // is an error here, unlike the stripe segment parser, which has no such branch.
                if (TrySkipKeyValue(ref text, length) == 0)
                {
                    return 0;
                }
            }
            // device, status and flags may be absent, but the four keys tested here may not. A
            // section holding only id and dev_size closes correctly and still fails here.
            if (hasId == 0 || hasDeviceSize == 0 || hasExtentStart == 0 || hasExtentCount == 0)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Parses one segment body into a Block4, after ParseLogicalVolume has consumed the
        /// segment's name and '{'. start_extent goes to Low, extent_count to Mid, type to Tail and
        /// stripe_count to Capacity, and the stripes list goes to ReadValueList. All five keys are
        /// required once each. A name that matches none of them leaves text at its '=', so the next
        /// pass reads an empty name and returns 0.
        /// </summary>
        public static byte ParseStripeSegment(ref Block4 segment, ref NativeString text, uint length)
        {
            BufferPointer keyStorage = new BufferPointer(128);
            NativeString key = default(NativeString);
            key.Bytes = BufferPointer.ToBytePointer(ref keyStorage);
            // '=' and '[' are needed only for stripes, whose value is a bracketed list rather than
            // a single token ReadKeyValue could take.
            BufferPointer equalsStorage = new BufferPointer(16);
            NativeString equals = default(NativeString);
            equals.Bytes = BufferPointer.ToBytePointer(ref equalsStorage);
            BufferPointer openStorage = new BufferPointer(16);
            NativeString open = default(NativeString);
            open.Bytes = BufferPointer.ToBytePointer(ref openStorage);
            BufferPointer closeStorage = new BufferPointer(16);
            NativeString close = default(NativeString);
            close.Bytes = BufferPointer.ToBytePointer(ref closeStorage);
            SetFromString(ref equals, "=", length);
            SetFromString(ref open, "[", length);
            SetFromString(ref close, "}", length);
            byte hasStartExtent = 0;
            byte hasExtentCount = 0;
            byte hasType = 0;
            byte hasStripeCount = 0;
            byte hasStripes = 0;
            // ReadValueList updates this total, and it is compared with Capacity after the section
            // closes.
            uint stripeTotal = 0;
            while (true)
            {
                NativeString name = default(NativeString);
                // These are the same end-of-text and '}' checks as in ParsePhysicalVolume; running
                // out of text before '}' fails the segment.
                SkipWhitespaceAndComments(ref text, length);
                if (text.ByteLength == 0)
                {
                    return 0;
                }
                if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                {
                    Advance(ref text, close.ByteLength);
                    break;
                }
                ReadKeyName(ref text, ref name, length);
                if (name.ByteLength == 0)
                {
                    return 0;
                }
                SetFromString(ref key, "start_extent", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasStartExtent != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    // start_extent, extent_count and stripe_count are parsed into the segment's
                    // Low, Mid and Capacity fields.
                    if (TryParseUIntRadix(ref value, ref segment.Low, length) == 0)
                    {
                        return 0;
                    }
                    hasStartExtent = 1;
                    continue;
                }
                SetFromString(ref key, "extent_count", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasExtentCount != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref segment.Mid, length) == 0)
                    {
                        return 0;
                    }
                    hasExtentCount = 1;
                    continue;
                }
                SetFromString(ref key, "type", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasType != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    // The type value is stored in Tail as read.
                    segment.Tail = value;
                    hasType = 1;
                    continue;
                }
                SetFromString(ref key, "stripe_count", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasStripeCount != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref segment.Capacity, length) == 0)
                    {
                        return 0;
                    }
                    hasStripeCount = 1;
                    continue;
                }
                SetFromString(ref key, "stripes", length);
                // stripes is read by hand: '=' and then '[' must follow, and blanks or comments
                // may sit before each of them.
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    if (hasStripes != 0)
                    {
                        return 0;
                    }
                    SkipWhitespaceAndComments(ref text, length);
                    if (text.ByteLength == 0)
                    {
                        return 0;
                    }
                    if (CompareBuffers(ref text, ref equals, equals.ByteLength, 0, length) != 0)
                    {
                        return 0;
                    }
                    Advance(ref text, equals.ByteLength);
                    SkipWhitespaceAndComments(ref text, length);
                    if (text.ByteLength == 0)
                    {
                        return 0;
                    }
                    if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                    {
                        return 0;
                    }
                    Advance(ref text, open.ByteLength);
                    // ReadValueList consumes the list from just past '[' and receives the segment
                    // and the running total by ref. The total starts at zero because this branch
                    // can succeed only once per segment.
                    if (ReadValueList(ref text, ref segment, ref stripeTotal, length) == 0)
                    {
                        return 0;
                    }
                    // No continue is needed here, because this is the last branch and the loop
                    // starts its next pass anyway.
                    hasStripes = 1;
                }
            }
            if (hasStartExtent == 0 || hasExtentCount == 0 || hasType == 0 || hasStripeCount == 0 || hasStripes == 0)
            {
                return 0;
            }
            // The list must agree with the declared count. For example, stripe_count = 2 passes
            // only if ReadValueList left stripeTotal at 2; a total of 1 or 3 returns 0. This test
            // comes after the loop because stripe_count and stripes may appear in either order.
            if (stripeTotal != segment.Capacity)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Parses one logical-volume body into a Chunk, after ParseVolumeGroup has consumed its
        /// name and '{'. id and status are kept as read in Second and Third, segment_count is
        /// parsed into Count, and flags is consumed and dropped. Any other name followed by '=' is
        /// skipped. A name followed by '{' is parsed as a segment into the next of four Blocks.
        /// Only segment_count is required, and it must equal the number of segments found.
        /// </summary>
        public static byte ParseLogicalVolume(ref Chunk volume, ref NativeString text, uint length)
        {
            // The key buffer is 16 bytes; the longest literal written to it is "segment_count", at
            // 13 bytes.
            BufferPointer keyStorage = new BufferPointer(16);
            NativeString key = default(NativeString);
            key.Bytes = BufferPointer.ToBytePointer(ref keyStorage);
            BufferPointer closeStorage = new BufferPointer(16);
            NativeString close = default(NativeString);
            close.Bytes = BufferPointer.ToBytePointer(ref closeStorage);
            BufferPointer openStorage = new BufferPointer(16);
            NativeString open = default(NativeString);
            open.Bytes = BufferPointer.ToBytePointer(ref openStorage);
            SetFromString(ref close, "}", length);
            SetFromString(ref open, "{", length);
            byte hasId = 0;
            byte hasStatus = 0;
            byte hasSegmentCount = 0;
            byte hasFlags = 0;
            // This counts the segment sections parsed so far. It indexes Blocks and is checked
            // against segment_count at the end.
            uint segments = 0;
            while (true)
            {
                NativeString name = default(NativeString);
                SkipWhitespaceAndComments(ref text, length);
                if (text.ByteLength == 0)
                {
                    return 0;
                }
                if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                {
                    Advance(ref text, close.ByteLength);
                    break;
                }
                ReadKeyName(ref text, ref name, length);
                if (name.ByteLength == 0)
                {
                    return 0;
                }
                SetFromString(ref key, "id", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasId != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    volume.Second = value;
                    hasId = 1;
                    continue;
                }
                SetFromString(ref key, "status", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasStatus != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    volume.Third = value;
                    hasStatus = 1;
                    continue;
                }
                SetFromString(ref key, "segment_count", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasSegmentCount != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref volume.Count, length) == 0)
                    {
                        return 0;
                    }
                    hasSegmentCount = 1;
                    continue;
                }
                SetFromString(ref key, "flags", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasFlags != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    hasFlags = 1;
                    continue;
                }
                // Other "key = value" attributes (creation_time, creation_host, ...) are skipped.
                if (TrySkipKeyValue(ref text, length) != 0)
                {
                    continue;
                }
                // Blocks has room for four segments; a fifth segment section returns 0 before
                // anything is written.
                if (segments >= 4)
                {
                    return 0;
                }
                // A segment name must be followed by '{'; any other byte ends the parse with 0.
                SkipWhitespaceAndComments(ref text, length);
                if (text.ByteLength == 0)
                {
                    return 0;
                }
                if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                {
                    return 0;
                }
                Advance(ref text, open.ByteLength);
                // The segment's name is stored in its Key before the body is parsed, so Key is set
                // even if ParseStripeSegment then fails.
                volume.Blocks[(int)segments].Key = name;
                if (ParseStripeSegment(ref volume.Blocks[(int)segments], ref text, length) == 0)
                {
                    return 0;
                }
                segments += 1;
            }
            // For example, segment_count = 2 with sections segment1 and segment2 passes, but with
            // only segment1, Count is 2 while segments is 1, so it returns 0. A volume with no
            // segment_count fails even if it has no segments.
            if (hasSegmentCount == 0)
            {
                return 0;
            }
            if (volume.Count != segments)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Parses one volume group body after ParseMetadata has consumed its name and '{'. id goes
        /// to Pivot and status to Root, both as read. seqno, extent_size, max_lv, max_pv and
        /// metadata_copies are parsed into Level, Span, Padding, Offset and Length. The
        /// physical_volumes and logical_volumes blocks hold named '{' entries, parsed into NodeList
        /// and GroupList, up to four of each. Only extent_size is required.
        /// </summary>
        public static byte ParseVolumeGroup(ref Segment2 group, ref NativeString text, uint length)
        {
            BufferPointer keyStorage = new BufferPointer(256);
            NativeString key = default(NativeString);
            key.Bytes = BufferPointer.ToBytePointer(ref keyStorage);
            BufferPointer closeStorage = new BufferPointer(32);
            NativeString close = default(NativeString);
            close.Bytes = BufferPointer.ToBytePointer(ref closeStorage);
            BufferPointer openStorage = new BufferPointer(32);
            NativeString open = default(NativeString);
            open.Bytes = BufferPointer.ToBytePointer(ref openStorage);
            SetFromString(ref close, "}", length);
            SetFromString(ref open, "{", length);
            byte hasId = 0;
            byte hasSeqNo = 0;
            byte hasStatus = 0;
            byte hasExtentSize = 0;
            byte hasMaxLv = 0;
            byte hasMaxPv = 0;
            byte hasMetadataCopies = 0;
            byte hasFlags = 0;
            while (true)
            {
                NativeString name = default(NativeString);
                SkipWhitespaceAndComments(ref text, length);
                if (text.ByteLength == 0)
                {
                    return 0;
                }
                if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                {
                    Advance(ref text, close.ByteLength);
                    break;
                }
                ReadKeyName(ref text, ref name, length);
                if (name.ByteLength == 0)
                {
                    return 0;
                }
                SetFromString(ref key, "id", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasId != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    group.Pivot = value;
                    hasId = 1;
                    continue;
                }
                SetFromString(ref key, "seqno", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasSeqNo != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref group.Level, length) == 0)
                    {
                        return 0;
                    }
                    hasSeqNo = 1;
                    continue;
                }
                SetFromString(ref key, "status", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasStatus != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    group.Root = value;
                    hasStatus = 1;
                    continue;
                }
                SetFromString(ref key, "extent_size", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasExtentSize != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    // extent_size is the one attribute the test after the loop demands; it is
                    // stored in Span.
                    if (TryParseUIntRadix(ref value, ref group.Span, length) == 0)
                    {
                        return 0;
                    }
                    hasExtentSize = 1;
                    continue;
                }
                SetFromString(ref key, "max_lv", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasMaxLv != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref group.Padding, length) == 0)
                    {
                        return 0;
                    }
                    hasMaxLv = 1;
                    continue;
                }
                SetFromString(ref key, "max_pv", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasMaxPv != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref group.Offset, length) == 0)
                    {
                        return 0;
                    }
                    hasMaxPv = 1;
                    continue;
                }
                SetFromString(ref key, "metadata_copies", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasMetadataCopies != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref group.Length, length) == 0)
                    {
                        return 0;
                    }
                    hasMetadataCopies = 1;
                    continue;
                }
                // physical_volumes takes a nested block of named entries rather than '= value'.
                // Its '{' is checked here, and entries are read until the block's own '}'.
                SetFromString(ref key, "physical_volumes", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    SkipWhitespaceAndComments(ref text, length);
                    if (text.ByteLength == 0)
                    {
                        return 0;
                    }
                    if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                    {
                        return 0;
                    }
                    Advance(ref text, open.ByteLength);
                    // index picks the NodeList slot, while group.Extent counts stored volumes and
                    // is the value the limit of four is tested against; group.Extent is not reset
                    // here.
                    uint index = 0;
                    while (true)
                    {
                        // Blanks and comments are allowed between entries, but the text must not
                        // end inside the block.
                        SkipWhitespaceAndComments(ref text, length);
                        if (text.ByteLength == 0)
                        {
                            return 0;
                        }
                        if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                        {
                            Advance(ref text, close.ByteLength);
                            break;
                        }
                        // The limit is tested before the name is read, so a fifth entry returns 0
                        // without writing anything.
                        if (group.Extent >= 4)
                        {
                            return 0;
                        }
                        ReadKeyName(ref text, ref name, length);
                        if (name.ByteLength == 0)
                        {
                            return 0;
                        }
                        // name is reused from the outer loop. From here on it holds the volume's
                        // own name, which is stored before the body is parsed.
                        group.NodeList[(int)index].Name = name;
                        SkipWhitespaceAndComments(ref text, length);
                        if (text.ByteLength == 0)
                        {
                            return 0;
                        }
                        if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                        {
                            return 0;
                        }
                        Advance(ref text, open.ByteLength);
                        // ParsePhysicalVolume consumes up to and including the volume's '}', so
                        // the next pass sees either another entry name or the block's closing '}'.
                        if (ParsePhysicalVolume(ref group.NodeList[(int)index], ref text, length) == 0)
                        {
                            return 0;
                        }
                        group.Extent += 1;
                        index += 1;
                    }
                    continue;
                }
                // logical_volumes follows the same steps as physical_volumes, with
                // ParseLogicalVolume, GroupList and group.Total in place of ParsePhysicalVolume,
                // NodeList and group.Extent.
                SetFromString(ref key, "logical_volumes", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    SkipWhitespaceAndComments(ref text, length);
                    if (text.ByteLength == 0)
                    {
                        return 0;
                    }
                    // This block must also open with '{'; an '=' here returns 0.
                    if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                    {
                        return 0;
                    }
                    Advance(ref text, open.ByteLength);
                    uint index = 0;
                    while (true)
                    {
                        SkipWhitespaceAndComments(ref text, length);
                        if (text.ByteLength == 0)
                        {
                            return 0;
                        }
                        if (CompareBuffers(ref text, ref close, close.ByteLength, 0, length) == 0)
                        {
                            Advance(ref text, close.ByteLength);
                            break;
                        }
                        if (group.Total >= 4)
                        {
                            return 0;
                        }
                        ReadKeyName(ref text, ref name, length);
                        if (name.ByteLength == 0)
                        {
                            return 0;
                        }
                        // The entry's name is stored in First before its body is parsed.
                        group.GroupList[(int)index].First = name;
                        SkipWhitespaceAndComments(ref text, length);
                        if (text.ByteLength == 0)
                        {
                            return 0;
                        }
                        if (CompareBuffers(ref text, ref open, open.ByteLength, 0, length) != 0)
                        {
                            return 0;
                        }
                        Advance(ref text, open.ByteLength);
                        if (ParseLogicalVolume(ref group.GroupList[(int)index], ref text, length) == 0)
                        {
                            return 0;
                        }
                        group.Total += 1;
                        index += 1;
                    }
                    continue;
                }
                SetFromString(ref key, "flags", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasFlags != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref text, ref value, length) == 0)
                    {
                        return 0;
                    }
                    hasFlags = 1;
                    continue;
                }
                // Any other "key = value" (such as format) is skipped; anything else is an error.
                if (TrySkipKeyValue(ref text, length) == 0)
                {
                    return 0;
                }
            }
            // Only extent_size is demanded; id, seqno and both volume blocks may be absent.
            if (hasExtentSize == 0)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Puts a Region into the empty state ParseMetadata starts from. Marker is set to 0 and
        /// each of the four SectionList slots is reset through ResetConfigState. The string fields
        /// become zero-length with a null pointer, and the numbers become 0. ParseMetadata does not
        /// reset Marker or clear attributes the text omits, so without this call earlier values
        /// remain and new sections are appended after old ones.
        /// </summary>
        public static void ResetMetadataRoot(ref Region region)
        {
            // One empty value is built once and assigned to all three string fields.
            NativeString empty = default(NativeString);
            empty.Bytes = BytePointer.FromValue(null);
            empty.ByteLength = 0;
            region.Marker = 0;
            for (uint index = 0; index < 4; index++)
            {
                ResetConfigState(ref region.SectionList[(int)index]);
            }
            region.Head = empty;
            region.Serial = 0;
            region.Start = empty;
            region.Finish = empty;
            region.Revision = 0;
        }
        /// <summary>
        /// Parses a whole metadata text into region. contents, description and creation_host are
        /// kept as read in Head, Start and Finish, and version and creation_time are parsed into
        /// Serial and Revision. Any other name must be followed by '{' and is parsed as a volume
        /// group into the next of four SectionList slots. The end of text ends the loop normally,
        /// and only version is required.
        /// </summary>
        public static byte ParseMetadata(ref Region region, ref NativeString text, uint length)
        {
            BufferPointer keyStorage = new BufferPointer(256);
            NativeString key = default(NativeString);
            key.Bytes = BufferPointer.ToBytePointer(ref keyStorage);
            BufferPointer openStorage = new BufferPointer(32);
            NativeString open = default(NativeString);
            open.Bytes = BufferPointer.ToBytePointer(ref openStorage);
            // cursor copies text's pointer and length, so the caller's text is not advanced and
            // still covers the whole input afterwards.
            NativeString cursor = default(NativeString);
            SetFromString(ref open, "{", length);
            cursor.Bytes = text.Bytes;
            cursor.ByteLength = text.ByteLength;
            byte hasContents = 0;
            byte hasVersion = 0;
            byte hasDescription = 0;
            byte hasCreationHost = 0;
            byte hasCreationTime = 0;
            while (true)
            {
                NativeString name = default(NativeString);
                // Both end-of-text checks break rather than fail. The top level has no closing
                // brace, so running out of text is how it finishes.
                if (cursor.ByteLength == 0)
                {
                    break;
                }
                SkipWhitespaceAndComments(ref cursor, length);
                if (cursor.ByteLength == 0)
                {
                    break;
                }
                ReadKeyName(ref cursor, ref name, length);
                if (name.ByteLength == 0)
                {
                    return 0;
                }
                SetFromString(ref key, "contents", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasContents != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref cursor, ref value, length) == 0)
                    {
                        return 0;
                    }
                    region.Head = value;
                    hasContents = 1;
                    continue;
                }
                SetFromString(ref key, "version", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasVersion != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref cursor, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref region.Serial, length) == 0)
                    {
                        return 0;
                    }
                    hasVersion = 1;
                    continue;
                }
                SetFromString(ref key, "description", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasDescription != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref cursor, ref value, length) == 0)
                    {
                        return 0;
                    }
                    region.Start = value;
                    hasDescription = 1;
                    continue;
                }
                SetFromString(ref key, "creation_host", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasCreationHost != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref cursor, ref value, length) == 0)
                    {
                        return 0;
                    }
                    region.Finish = value;
                    hasCreationHost = 1;
                    continue;
                }
                SetFromString(ref key, "creation_time", length);
                if (CompareBuffers(ref name, ref key, uint.MaxValue, 0, length) == 0)
                {
                    NativeString value = default(NativeString);
                    if (hasCreationTime != 0)
                    {
                        return 0;
                    }
                    if (ReadKeyValue(ref cursor, ref value, length) == 0)
                    {
                        return 0;
                    }
                    if (TryParseUIntRadix(ref value, ref region.Revision, length) == 0)
                    {
                        return 0;
                    }
                    hasCreationTime = 1;
                    continue;
                }
                // An unlisted name must start a section. An unlisted top-level "key = value"
                // reaches '=' here and returns 0, while a bare name at the very end of text just
                // stops the loop.
                SkipWhitespaceAndComments(ref cursor, length);
                if (cursor.ByteLength == 0)
                {
                    break;
                }
                if (CompareBuffers(ref cursor, ref open, open.ByteLength, 0, length) != 0)
                {
                    return 0;
                }
                Advance(ref cursor, open.ByteLength);
                // Marker counts stored groups and indexes SectionList, which holds four; a fifth
                // group returns 0.
                if (region.Marker >= 4)
                {
                    return 0;
                }
                // The group's name goes into Anchor before its body is parsed.
                region.SectionList[(int)region.Marker].Anchor = name;
                if (ParseVolumeGroup(ref region.SectionList[(int)region.Marker], ref cursor, length) == 0)
                {
                    return 0;
                }
                region.Marker += 1;
            }
            // For example, with text "version = 1" alone, Serial is set from the value, Marker
            // stays 0 and the result is 1. Without version the result is 0, whatever else was
            // parsed.
            if (hasVersion == 0)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Copies the entry source refers to into target's cell, then rewrites Stamp, Flags and
        /// Extra with what ReadUInt64LittleEndian and ReadUInt32LittleEndian return for the source
        /// fields. The bulk copy runs only when source and target's cursor differ. It must come
        /// first, because running it after the field writes would overwrite them.
        /// </summary>
        public static void CopyEntryState(Cursor32 source, Handle32 target)
        {
            // target is turned into a cursor so the two can be compared with Cursor32.IsNotEqual.
            Cursor32 current = Cursor32.FromHandle(target);
            if (Cursor32.IsNotEqual(source, current))
            {
                Handle32.CellOf(target).CopyFrom(Cursor32.CellOf(source));
            }
            target.GetCellRef().Stamp = ReadUInt64LittleEndian(source.GetCell().Stamp);
            target.GetCellRef().Flags = ReadUInt32LittleEndian(source.GetCell().Flags);
            target.GetCellRef().Extra = ReadUInt32LittleEndian(source.GetCell().Extra);
        }
        /// <summary>
        /// Uses the same copy-then-rewrite order as CopyEntryState over Cursor16 and Handle16,
        /// rewriting Mark and Stamp through ReadUInt64LittleEndian.
        /// </summary>
        public static void CopyEntryCounts(Cursor16 source, Handle16 target)
        {
            Cursor16 current = Cursor16.FromHandle(target);
            if (Cursor16.IsNotEqual(source, current))
            {
                Handle16.CellOf(target).CopyFrom(Cursor16.CellOf(source));
            }
            target.GetCellRef().Mark = ReadUInt64LittleEndian(source.GetCell().Mark);
            target.GetCellRef().Stamp = ReadUInt64LittleEndian(source.GetCell().Stamp);
        }
        /// <summary>
        /// Uses the same copy-then-rewrite order over Cursor40 and Handle40; only Stamp is
        /// rewritten afterwards.
        /// </summary>
        public static void CopyEntryFlags(Cursor40 source, Handle40 target)
        {
            Cursor40 current = Cursor40.FromHandle(target);
            if (Cursor40.IsNotEqual(source, current))
            {
                Handle40.CellOf(target).CopyFrom(Cursor40.CellOf(source));
            }
            target.GetCellRef().Stamp = ReadUInt64LittleEndian(source.GetCell().Stamp);
        }
        /// <summary>
        /// Uses the same pattern for records. RecordHandle3.DataNotEquals guards the bulk copy,
        /// then Key and Stamp are rewritten through ReadUInt64LittleEndian and Size and Weight
        /// through ReadUInt32LittleEndian, each assigned through target.GetRecordCopy().
        /// </summary>
        public static void CopyEntryTimes(RecordHandle3 source, RecordPointer target)
        {
            RecordHandle3 current = RecordHandle3.FromPointer(target);
            if (RecordHandle3.DataNotEquals(source, current))
            {
                RecordPointer.RecordOf(target).CopyFrom(RecordHandle3.RecordOf(source));
            }
            target.GetRecordCopy().Key = ReadUInt64LittleEndian(source.GetRecord().Key);
            target.GetRecordCopy().Stamp = ReadUInt64LittleEndian(source.GetRecord().Stamp);
            target.GetRecordCopy().Size = ReadUInt32LittleEndian(source.GetRecord().Size);
            target.GetRecordCopy().Weight = ReadUInt32LittleEndian(source.GetRecord().Weight);
        }
        /// <summary>
        /// Uses the same pattern for entries. EntryNotEquals guards the bulk copy, then Tag and
        /// Count are rewritten from 32-bit reads and Ticks and Hash from 64-bit reads.
        /// </summary>
        public static void CopyEntryStats(EntryHandle source, EntryPointer target)
        {
            EntryHandle current = EntryHandle.FromPointer(target);
            if (EntryHandle.EntryNotEquals(source, current))
            {
                EntryPointer.EntryOf(target).CopyFrom(EntryHandle.EntryOf(source));
            }
            target.GetEntry().Tag = ReadUInt32LittleEndian(source.GetEntry().Tag);
            target.GetEntry().Count = ReadUInt32LittleEndian(source.GetEntry().Count);
            target.GetEntry().Ticks = ReadUInt64LittleEndian(source.GetEntry().Ticks);
            target.GetEntry().Hash = ReadUInt64LittleEndian(source.GetEntry().Hash);
        }
        /// <summary>
        /// Skips the "= value" that follows a key this parser does not store. Returns 0, leaving
        /// text at the next token, when no '=' follows (ReadKeyValue checks that before it moves
        /// text), or when the value is malformed.
        /// </summary>
        public static byte TrySkipKeyValue(ref NativeString text, uint length)
        {
            NativeString value = default(NativeString);
            // The value read is discarded and only ReadKeyValue's success flag is passed on. This
            // lets the parsers above accept attributes they do not store.
            byte result = ReadKeyValue(ref text, ref value, length);
            return result;
        }
        /// <summary>
        /// Takes the key or section name at the start of text: every byte up to a blank, comment,
        /// '=', brace, bracket, comma or quote. name is empty when text starts with one of those.
        /// text is left just past the name.
        /// </summary>
        public static void ReadKeyName(ref NativeString text, ref NativeString name, uint length)
        {
            BufferPointer stopStorage = new BufferPointer(32);
            NativeString stopChars = default(NativeString);
            stopChars.Bytes = BufferPointer.ToBytePointer(ref stopStorage);
            // Because '=' is a stop byte, no spaces are needed around it: "seqno=3" splits into
            // the name "seqno" and the text "=3".
            SetFromString(ref stopChars, " \t\r\n#={}[],\"", length);
            // A result of uint.MaxValue is treated as meaning no stop byte is present, so the name
            // runs to the end of text. For "seqno = 3", count is 5 and text is left at " = 3".
            uint count = CountMatchesLimit(ref text, ref stopChars, length);
            if (count == uint.MaxValue)
            {
                count = text.ByteLength;
            }
            // name points into text's bytes rather than holding a copy, so it stays valid only as
            // long as the input buffer does.
            name.Bytes = text.Bytes;
            name.ByteLength = count;
            Advance(ref text, count);
        }
    }
}
