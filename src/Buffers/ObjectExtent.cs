using System;

namespace Buffers
{
    /// <summary>
    /// One extent of an HFS+ fork: first allocation block and number of blocks.
    /// </summary>
    internal struct ObjectExtent
    {
        public uint BlockStart;
        public uint BlockCount;
    }
}
