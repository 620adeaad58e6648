using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A time stamp value held by reference in LmSegment.
    /// </summary>
    internal class Stamp
    {
        public ulong Value;

        [SpecialName]
        public static Stamp Self(Stamp stamp)
        {
            Stamp result = stamp;
            return result;
        }

        public Stamp CopyFrom(Stamp other)
        {
            ByteSearch.CopyFieldValues(Self(other), this);
            Stamp result = this;
            return result;
        }
    }
}
