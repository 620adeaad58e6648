/*
 * Holds the caller-visible state of one compression or decompression run: input and output arrays
 * with their index, available count and running total, plus a message and a checksum. Inflate and
 * Deflate calls go to an engine created by the matching Initialize method. Before that call, or
 * after End clears the engine, these calls return -2, the StreamError value. The engines call back
 * into FlushPending and ReadInput, which move bytes between these shared arrays and the engine's
 * pending buffer while keeping the indexes, counts and totals in step.
 */
using System;
using System.Runtime.CompilerServices;

namespace Compression
{
    public sealed class CompressionStream
    {
        /// <summary>
        /// Used only by the parameterless InitializeInflate. InitializeDeflate(level) passes the
        /// literal 15 instead.
        /// </summary>
        private static readonly int DefaultWindowBits = 15;

        private const int MaxWindowBits = 15;
        private const int NoFlush = 0;
        private const int PartialFlush = 1;
        private const int SyncFlush = 2;
        private const int FullFlush = 3;
        private const int Finish = 4;
        private const int MaxMemoryLevel = 9;
        private const int Ok = 0;
        private const int StreamEnd = 1;
        private const int NeedDictionary = 2;
        private const int ErrorNumber = -1;
        private const int StreamError = -2;
        private const int DataError = -3;
        private const int MemoryError = -4;
        private const int BufferError = -5;
        private const int VersionError = -6;

        /// <summary>
        /// Unread input is the AvailIn bytes starting at NextInIndex. ReadInput advances the index
        /// and reduces AvailIn by the same amount.
        /// </summary>
        public byte[] NextIn;
        public int NextInIndex;
        public int AvailIn;
        public long TotalIn;
        /// <summary>
        /// Free output space is the AvailOut bytes starting at NextOutIndex. FlushPending fills
        /// that space and moves both values together.
        /// </summary>
        public byte[] NextOut;
        public int NextOutIndex;
        public int AvailOut;
        public long TotalOut;
        public string Message;
        internal DeflateEngine DeflateState;
        internal InflateEngine InflateState;
        internal int Flags;
        public long Checksum;
        internal Adler32 Checksummer = new Adler32();

        public int InitializeInflate()
        {
            return InitializeInflate(DefaultWindowBits);
        }
        public int InitializeInflate(int windowBits)
        {
            InflateState = new InflateEngine();
            return InflateState.Initialize(this, windowBits);
        }
        public int Inflate(int flush)
        {
            if (InflateState == null)
            {
                return -2;
            }
            return InflateState.Inflate(this, flush);
        }
        public int EndInflate()
        {
            if (InflateState == null)
            {
                return -2;
            }
            // The engine is cleared after End, so a second EndInflate returns -2.
            int result = InflateState.End(this);
            InflateState = null;
            return result;
        }
        public int SyncInflate()
        {
            if (InflateState == null)
            {
                return -2;
            }
            return InflateState.Sync(this);
        }
        public int SetDictionary(byte[] dictionary, int length)
        {
            if (InflateState == null)
            {
                return -2;
            }
            return InflateState.SetDictionary(this, dictionary, length);
        }
        public int InitializeDeflate(int level)
        {
            return InitializeDeflate(level, 15);
        }
        public int InitializeDeflate(int level, int windowBits)
        {
            DeflateState = new DeflateEngine();
            return DeflateState.Initialize(this, level, windowBits);
        }
        public int EndDeflate()
        {
            if (DeflateState == null)
            {
                return -2;
            }
            int result = DeflateState.End();
            DeflateState = null;
            return result;
        }
        public int Deflate(int level, int strategy)
        {
            if (DeflateState == null)
            {
                return -2;
            }
            return DeflateState.Deflate(this, level, strategy);
        }
        public int SetDeflateDictionary(byte[] dictionary, int length)
        {
            if (DeflateState == null)
            {
                return -2;
            }
            return DeflateState.SetDictionary(this, dictionary, length);
        }
        internal void FlushPending()
        {
            // Moves at most AvailOut pending bytes to the output. With 100 bytes pending and
            // AvailOut 40, it copies 40 bytes, Pending drops to 60, and PendingOut advances by 40
            // so the next call resumes from there.
            int length = DeflateState.Pending;
            if (length > AvailOut)
            {
                length = AvailOut;
            }
            if (length == 0)
            {
                return;
            }
            if (DeflateState.PendingBuffer.Length <= DeflateState.PendingOut || NextOut.Length <= NextOutIndex || DeflateState.PendingBuffer.Length < DeflateState.PendingOut + length || NextOut.Length < NextOutIndex + length)
            {
                // Prints the sizes and positions to the console when the copy range exceeds either
                // array; the copy below still runs.
                System.Console.Out.WriteLine(string.Concat(new object[]
				{
					DeflateState.PendingBuffer.Length,
					", ",
					DeflateState.PendingOut,
					", ",
					NextOut.Length,
					", ",
					NextOutIndex,
					", ",
					length
				}));
                System.Console.Out.WriteLine("avail_out=" + AvailOut);
            }
            System.Array.Copy(DeflateState.PendingBuffer, DeflateState.PendingOut, NextOut, NextOutIndex, length);
            NextOutIndex += length;
            DeflateState.PendingOut += length;
            TotalOut += (long)length;
            AvailOut -= length;
            DeflateState.Pending -= length;
            if (DeflateState.Pending == 0)
            {
                // Once the pending buffer is drained, reading restarts at its front.
                DeflateState.PendingOut = 0;
            }
        }
        internal int ReadInput(byte[] buffer, int start, int size)
        {
            // Copies at most size bytes and returns how many were copied, or 0 when no input is
            // left. With AvailIn 10 and size 4, it copies four bytes and AvailIn becomes 6. The
            // checksum covers those same bytes and is updated only when NoHeader is 0, so
            // DeflateState must be set.
            int length = AvailIn;
            if (length > size)
            {
                length = size;
            }
            if (length == 0)
            {
                return 0;
            }
            AvailIn -= length;
            if (DeflateState.NoHeader == 0)
            {
                Checksum = Checksummer.Update(Checksum, NextIn, NextInIndex, length);
            }
            System.Array.Copy(NextIn, NextInIndex, buffer, start, length);
            NextInIndex += length;
            TotalIn += (long)length;
            return length;
        }
        public void Release()
        {
            // Clears the arrays, the message and the checksummer but leaves both engines in place,
            // so EndInflate and EndDeflate still have to be called separately.
            NextIn = null;
            NextOut = null;
            Message = null;
            Checksummer = null;
        }
        public CompressionStream()
        {
        }
    }
}
