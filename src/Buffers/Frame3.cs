using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Block-layout description read from an index record: the record type and the block size.
    /// </summary>
    internal class FrameMeta
    {
        public uint Type;
        public ulong BlockSize;
    }

    /// <summary>
    /// Per-image block state: the layout in Meta and a stamp that is reset when a new index is
    /// applied.
    /// </summary>
    internal class Frame3
    {
        public readonly FrameMeta Meta = new FrameMeta();
        public ulong Stamp;

        [SpecialName]
        public static Frame3 Duplicate(Frame3 frame)
        {
            Frame3 result = frame;
            return result;
        }

        /// <summary>
        /// Copies the other frame's values into this one, including the layout, and returns this.
        /// </summary>
        public Frame3 CopyFrom(Frame3 other)
        {
            this.Meta.Type = other.Meta.Type;
            this.Meta.BlockSize = other.Meta.BlockSize;
            this.Stamp = other.Stamp;
            Frame3 result = this;
            return result;
        }
    }
}
