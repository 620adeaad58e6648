using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Scratch for ByteSearch.LocateLeaf: one B-tree node as read from disk (big-endian) and its
    /// size in bytes.
    /// </summary>
    internal class ReadResult
    {
        public BufferPointer Node;
        public uint NodeSize;

        public ReadResult(uint nodeSize)
        {
            this.Node = new BufferPointer(nodeSize);
            this.NodeSize = nodeSize;
        }
    }
}
