using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// One storage extent of a Parallels bundle as listed in its descriptor: first and last sector and
    /// the block size in sectors.
    /// </summary>
    internal class Range
    {
        public ulong Start;
        public ulong End;
        public uint BlockSize;

        [SpecialName]
        public static Range Identity(Range source)
        {
            Range result = source;
            return result;
        }

        [SpecialName]
        public Range CopyFrom(Range source)
        {
            ByteSearch.CopyFieldValues(Identity(source), this);
            Range result = this;
            return result;
        }
    }
}
