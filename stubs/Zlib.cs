// Replacement for the zlib port (InflateEngine, DeflateEngine, Adler32) that
// src/Compression/CompressionStream.cs drives; that outside code is not in the repository.
// The deflate work itself is handed to System.IO.Compression.DeflateStream (raw deflate);
// these classes add the zlib wrapper (2-byte header, optional dictionary id, Adler-32
// trailer) and the CompressionStream in/out bookkeeping. Only the members CompressionStream calls.
using System;
using System.IO;
using System.IO.Compression;

namespace Compression
{
    /// <summary>
    /// Adler-32 checksum as zlib defines it (RFC 1950).
    /// </summary>
    internal sealed class Adler32
    {
        private const int Base = 65521;
        // Largest n such that 255n(n+1)/2 + (n+1)(Base-1) stays below 2^32.
        private const int MaxRun = 5552;

        /// <summary>
        /// Continues adler over length bytes of buffer from index. A null buffer returns the
        /// initial value 1.
        /// </summary>
        public long Update(long adler, byte[] buffer, int index, int length)
        {
            if (buffer == null)
            {
                return 1L;
            }
            long low = adler & 0xFFFF;
            long high = (adler >> 16) & 0xFFFF;
            while (length > 0)
            {
                int run = length < MaxRun ? length : MaxRun;
                length -= run;
                while (run-- > 0)
                {
                    low += buffer[index++];
                    high += low;
                }
                low %= Base;
                high %= Base;
            }
            return (high << 16) | low;
        }
    }

    /// <summary>
    /// Compressor. Compressed bytes are queued in PendingBuffer (from PendingOut, Pending bytes
    /// long) and handed to the caller by CompressionStream.FlushPending.
    /// </summary>
    internal sealed class DeflateEngine
    {
        public byte[] PendingBuffer;
        public int PendingOut;
        public int Pending;
        /// <summary>1 for a raw deflate stream (negative window bits): no header, no checksum.</summary>
        public int NoHeader;

        private CompressionLevel level;
        private int headerFlags;
        private bool headerWritten;
        private bool finished;
        private long dictionaryId;
        private bool hasDictionary;
        private MemoryStream sink;
        private DeflateStream compressor;

        public int Initialize(CompressionStream stream, int level, int windowBits)
        {
            if (level == -1)
            {
                level = 6;
            }
            if (level < 0 || level > 9)
            {
                return -2;
            }
            this.NoHeader = 0;
            if (windowBits < 0)
            {
                this.NoHeader = 1;
                windowBits = -windowBits;
            }
            if (windowBits < 8 || windowBits > 15)
            {
                return -2;
            }
            if (level == 0)
            {
                this.level = CompressionLevel.NoCompression;
            }
            else if (level < 6)
            {
                this.level = CompressionLevel.Fastest;
            }
            else
            {
                this.level = CompressionLevel.Optimal;
            }
            // Level bits of the header's FLG byte: 0 fastest, 1 fast, 2 default, 3 best.
            int levelBits = level < 2 ? 0 : (level < 6 ? 1 : (level == 6 ? 2 : 3));
            this.headerFlags = ((windowBits - 8) << 12) | (8 << 8) | (levelBits << 6);
            this.PendingBuffer = new byte[4096];
            this.PendingOut = 0;
            this.Pending = 0;
            this.headerWritten = false;
            this.finished = false;
            this.hasDictionary = false;
            this.sink = new MemoryStream();
            this.compressor = new DeflateStream(this.sink, this.level, true);
            stream.TotalIn = 0L;
            stream.TotalOut = 0L;
            stream.Message = null;
            stream.Checksum = stream.Checksummer.Update(0L, null, 0, 0);
            return 0;
        }

        /// <summary>
        /// Compresses all available input. flush is zlib's flush value: 0 none, 1 partial, 2 sync,
        /// 3 full, 4 finish. The strategy is accepted for the call shape only; DeflateStream
        /// chooses its own. Returns 1 once the finished stream is fully handed out, 0 on progress,
        /// -2 for a bad state and -5 when no progress is possible.
        /// </summary>
        public int Deflate(CompressionStream stream, int flush, int strategy)
        {
            if (flush < 0 || flush > 4 || stream.NextOut == null || (stream.NextIn == null && stream.AvailIn != 0) || this.compressor == null && !this.finished)
            {
                stream.Message = "stream error";
                return -2;
            }
            if (this.finished && stream.AvailIn != 0)
            {
                stream.Message = "stream error";
                return -2;
            }
            if (stream.AvailOut == 0)
            {
                stream.Message = "buffer error";
                return -5;
            }
            if (!this.headerWritten)
            {
                this.headerWritten = true;
                if (this.NoHeader == 0)
                {
                    int header = this.headerFlags;
                    if (this.hasDictionary)
                    {
                        header |= 0x20;
                    }
                    header += 31 - header % 31;
                    this.Append(new byte[] { (byte)(header >> 8), (byte)header }, 0, 2);
                    if (this.hasDictionary)
                    {
                        this.AppendBigEndian(this.dictionaryId);
                    }
                }
            }
            long inBefore = stream.TotalIn;
            long outBefore = stream.TotalOut;
            stream.FlushPending();
            if (!this.finished)
            {
                if (stream.AvailIn > 0)
                {
                    byte[] input = new byte[stream.AvailIn];
                    int count = stream.ReadInput(input, 0, input.Length);
                    this.compressor.Write(input, 0, count);
                }
                if (flush == 4)
                {
                    // Disposing DeflateStream writes the final block.
                    this.compressor.Dispose();
                    this.compressor = null;
                    this.TakeSink();
                    if (this.NoHeader == 0)
                    {
                        this.AppendBigEndian(stream.Checksum);
                    }
                    this.finished = true;
                }
                else
                {
                    if (flush != 0)
                    {
                        this.compressor.Flush();
                    }
                    this.TakeSink();
                }
                stream.FlushPending();
            }
            if (this.finished)
            {
                return this.Pending == 0 ? 1 : 0;
            }
            if (stream.TotalIn == inBefore && stream.TotalOut == outBefore && flush != 0)
            {
                return -5;
            }
            return 0;
        }

        /// <summary>
        /// Sets a preset dictionary before the first Deflate call. The output never refers back
        /// into it, which any inflater accepts; the header carries its Adler-32 as zlib requires.
        /// </summary>
        public int SetDictionary(CompressionStream stream, byte[] dictionary, int length)
        {
            if (dictionary == null || this.headerWritten || this.compressor == null)
            {
                return -2;
            }
            if (this.NoHeader == 0)
            {
                this.dictionaryId = stream.Checksummer.Update(stream.Checksummer.Update(0L, null, 0, 0), dictionary, 0, length);
                this.hasDictionary = true;
                // The data checksum starts again after the dictionary id.
                stream.Checksum = stream.Checksummer.Update(0L, null, 0, 0);
            }
            return 0;
        }

        /// <summary>
        /// Frees the engine. Like zlib, ending a stream that was started but not finished reports
        /// -3 (data error).
        /// </summary>
        public int End()
        {
            bool busy = this.headerWritten && !this.finished;
            if (this.compressor != null)
            {
                this.compressor.Dispose();
                this.compressor = null;
            }
            this.sink = null;
            this.PendingBuffer = null;
            this.Pending = 0;
            this.PendingOut = 0;
            return busy ? -3 : 0;
        }

        private void TakeSink()
        {
            if (this.sink.Length > 0)
            {
                byte[] produced = this.sink.ToArray();
                this.sink.SetLength(0);
                this.Append(produced, 0, produced.Length);
            }
        }

        private void AppendBigEndian(long value)
        {
            this.Append(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private void Append(byte[] data, int index, int length)
        {
            if (this.Pending == 0)
            {
                this.PendingOut = 0;
            }
            int end = this.PendingOut + this.Pending;
            if (end + length > this.PendingBuffer.Length)
            {
                // Move the queued bytes to the front and grow the buffer if they still do not fit.
                byte[] target = this.PendingBuffer;
                if (this.Pending + length > target.Length)
                {
                    target = new byte[Math.Max(target.Length * 2, this.Pending + length)];
                }
                Array.Copy(this.PendingBuffer, this.PendingOut, target, 0, this.Pending);
                this.PendingBuffer = target;
                this.PendingOut = 0;
                end = this.Pending;
            }
            Array.Copy(data, index, this.PendingBuffer, end, length);
            this.Pending += length;
        }
    }

    /// <summary>
    /// Decompressor. Input is gathered until the deflate data decodes to its end (for a zlib
    /// stream: until the Adler-32 trailer matches the decoded bytes); output is handed out as the
    /// caller's buffer allows. Return codes follow zlib: 0 progress, 1 stream end, 2 need
    /// dictionary, -2 stream error, -3 data error, -5 no progress possible.
    /// </summary>
    internal sealed class InflateEngine
    {
        private bool raw;
        private int windowBits;
        private bool headerDone;
        private bool needDictionary;
        private long dictionaryId;
        private byte[] dictionary;
        private MemoryStream input;
        private int dataStart;
        private byte[] decoded;
        private int delivered;
        private bool done;
        private int syncMatched;

        public int Initialize(CompressionStream stream, int windowBits)
        {
            this.raw = windowBits < 0;
            if (this.raw)
            {
                windowBits = -windowBits;
            }
            if (windowBits < 8 || windowBits > 15)
            {
                stream.Message = "invalid window size";
                return -2;
            }
            this.windowBits = windowBits;
            this.headerDone = this.raw;
            this.needDictionary = false;
            this.dictionary = null;
            this.input = new MemoryStream();
            this.dataStart = 0;
            this.decoded = null;
            this.delivered = 0;
            this.done = false;
            this.syncMatched = 0;
            stream.TotalIn = 0L;
            stream.TotalOut = 0L;
            stream.Message = null;
            stream.Checksum = stream.Checksummer.Update(0L, null, 0, 0);
            return 0;
        }

        public int Inflate(CompressionStream stream, int flush)
        {
            if (this.input == null || stream.NextOut == null || (stream.NextIn == null && stream.AvailIn != 0))
            {
                return -2;
            }
            long inBefore = stream.TotalIn;
            long outBefore = stream.TotalOut;
            int takenAt = (int)this.input.Length;
            int taken = 0;
            if (!this.done && stream.AvailIn > 0)
            {
                taken = stream.AvailIn;
                this.input.Write(stream.NextIn, stream.NextInIndex, taken);
                stream.NextInIndex += taken;
                stream.AvailIn = 0;
                stream.TotalIn += taken;
            }
            byte[] data = this.input.GetBuffer();
            int length = (int)this.input.Length;
            if (!this.headerDone)
            {
                if (length < 2)
                {
                    return stream.TotalIn != inBefore ? 0 : -5;
                }
                int header = (data[0] << 8) | data[1];
                if ((data[0] & 0x0F) != 8)
                {
                    stream.Message = "unknown compression method";
                    return -3;
                }
                if ((data[0] >> 4) + 8 > this.windowBits || header % 31 != 0)
                {
                    stream.Message = "incorrect header check";
                    return -3;
                }
                if ((data[1] & 0x20) != 0)
                {
                    if (length < 6)
                    {
                        return stream.TotalIn != inBefore ? 0 : -5;
                    }
                    this.dictionaryId = ((long)data[2] << 24) | ((long)data[3] << 16) | ((long)data[4] << 8) | data[5];
                    this.needDictionary = true;
                    this.dataStart = 6;
                }
                else
                {
                    this.dataStart = 2;
                }
                this.headerDone = true;
            }
            if (this.needDictionary)
            {
                stream.Checksum = this.dictionaryId;
                return 2;
            }
            if (!this.done && length > this.dataStart)
            {
                this.Decode(data, length, flush);
                if (this.done && !this.raw)
                {
                    // Bytes after the trailer are not part of this stream: give back the ones
                    // taken in this call.
                    int surplus = length - (int)this.input.Length;
                    int giveBack = Math.Min(surplus, taken);
                    stream.NextInIndex -= giveBack;
                    stream.AvailIn += giveBack;
                    stream.TotalIn -= giveBack;
                }
            }
            if (this.decoded != null)
            {
                int count = Math.Min(this.decoded.Length - this.delivered, stream.AvailOut);
                if (count > 0)
                {
                    Array.Copy(this.decoded, this.delivered, stream.NextOut, stream.NextOutIndex, count);
                    stream.Checksum = stream.Checksummer.Update(stream.Checksum, this.decoded, this.delivered, count);
                    this.delivered += count;
                    stream.NextOutIndex += count;
                    stream.AvailOut -= count;
                    stream.TotalOut += count;
                }
            }
            if (this.done && this.delivered == this.decoded.Length)
            {
                return 1;
            }
            if (flush == 4)
            {
                return -5;
            }
            return (stream.TotalIn != inBefore || stream.TotalOut != outBefore) ? 0 : -5;
        }

        /// <summary>
        /// Decodes everything gathered so far from the start of the deflate data (with the
        /// dictionary, if any, as a stored block in front so back references can reach it).
        /// </summary>
        private void Decode(byte[] data, int length, int flush)
        {
            int prefix = 0;
            MemoryStream source = new MemoryStream();
            if (this.dictionary != null && this.dictionary.Length > 0)
            {
                prefix = this.dictionary.Length;
                source.WriteByte(0);
                source.WriteByte((byte)prefix);
                source.WriteByte((byte)(prefix >> 8));
                source.WriteByte((byte)~prefix);
                source.WriteByte((byte)(~prefix >> 8));
                source.Write(this.dictionary, 0, prefix);
            }
            source.Write(data, this.dataStart, length - this.dataStart);
            source.Position = 0;
            MemoryStream result = new MemoryStream();
            try
            {
                using (DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress))
                {
                    byte[] chunk = new byte[16384];
                    int count;
                    while ((count = inflater.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        result.Write(chunk, 0, count);
                    }
                }
            }
            catch (InvalidDataException)
            {
                // Damaged or incomplete data: keep what decoded; the end checks below fail.
            }
            byte[] all = result.ToArray();
            byte[] output = new byte[Math.Max(0, all.Length - prefix)];
            Array.Copy(all, prefix, output, 0, output.Length);
            // Output already handed out never changes; a new decode only adds to it.
            if (this.decoded == null || output.Length >= this.decoded.Length)
            {
                this.decoded = output;
            }
            if (this.raw)
            {
                this.done = flush == 4;
                return;
            }
            long check = new Adler32().Update(new Adler32().Update(0L, null, 0, 0), this.decoded, 0, this.decoded.Length);
            int trailer = -1;
            if (length - this.dataStart >= 4 && ReadBigEndian(data, length - 4) == check)
            {
                trailer = length - 4;
            }
            else
            {
                for (int position = this.dataStart; position + 4 <= length; position++)
                {
                    if (ReadBigEndian(data, position) == check)
                    {
                        trailer = position;
                        break;
                    }
                }
            }
            if (trailer >= 0)
            {
                this.done = true;
                this.input.SetLength(trailer + 4);
            }
        }

        private static long ReadBigEndian(byte[] data, int position)
        {
            return ((long)data[position] << 24) | ((long)data[position + 1] << 16) | ((long)data[position + 2] << 8) | data[position + 3];
        }

        /// <summary>
        /// Skips input up to and past the next 00 00 FF FF (an empty stored block, as a full flush
        /// writes) and goes on from there as raw deflate data. 0 = found, -3 = not found in the
        /// input given (all consumed), -5 = no input.
        /// </summary>
        public int Sync(CompressionStream stream)
        {
            if (this.input == null)
            {
                return -2;
            }
            if (stream.AvailIn == 0)
            {
                return -5;
            }
            while (stream.AvailIn > 0 && this.syncMatched < 4)
            {
                byte value = stream.NextIn[stream.NextInIndex];
                byte wanted = (byte)(this.syncMatched < 2 ? 0 : 0xFF);
                if (value == wanted)
                {
                    this.syncMatched++;
                }
                else if (value != 0)
                {
                    this.syncMatched = 0;
                }
                else
                {
                    this.syncMatched = 4 - this.syncMatched;
                }
                stream.NextInIndex++;
                stream.AvailIn--;
                stream.TotalIn++;
            }
            if (this.syncMatched != 4)
            {
                return -3;
            }
            this.syncMatched = 0;
            this.raw = true;
            this.headerDone = true;
            this.needDictionary = false;
            this.input.SetLength(0);
            this.dataStart = 0;
            this.decoded = null;
            this.delivered = 0;
            this.done = false;
            return 0;
        }

        /// <summary>
        /// Supplies the preset dictionary that a zlib header asked for (its Adler-32 must match
        /// the id) or, for raw data, before any data is decoded.
        /// </summary>
        public int SetDictionary(CompressionStream stream, byte[] dictionary, int length)
        {
            if (this.input == null || dictionary == null || length < 0 || length > dictionary.Length)
            {
                return -2;
            }
            if (!this.needDictionary && !(this.raw && this.decoded == null))
            {
                return -2;
            }
            if (this.needDictionary)
            {
                long id = stream.Checksummer.Update(stream.Checksummer.Update(0L, null, 0, 0), dictionary, 0, length);
                if (id != this.dictionaryId)
                {
                    return -3;
                }
            }
            // Only the last window's worth can be referred to.
            int keep = Math.Min(length, 1 << this.windowBits);
            this.dictionary = new byte[keep];
            Array.Copy(dictionary, length - keep, this.dictionary, 0, keep);
            this.needDictionary = false;
            stream.Checksum = stream.Checksummer.Update(0L, null, 0, 0);
            return 0;
        }

        public int End(CompressionStream stream)
        {
            this.input = null;
            this.decoded = null;
            this.dictionary = null;
            return 0;
        }
    }
}
