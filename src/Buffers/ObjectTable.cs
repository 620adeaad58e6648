using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Where a volume's B-tree file lies: the partition start (Tag, in 512-byte sectors), the
    /// allocation block size in bytes and the file's extents; then the HFS+ extents overflow
    /// file: its extents, node size, first leaf node and node count.
    /// </summary>
    internal class ObjectTable
    {
        public long Tag;
        public uint BlockSize;
        public ObjectSegment Extents;
        public ObjectSegment Overflow;
        public uint OverflowNodeSize;
        public uint OverflowFirstLeaf;
        public uint OverflowNodes;

        public static ObjectTable Identity(ObjectTable table)
        {
            return table;
        }
    }
}
