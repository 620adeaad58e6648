using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Block2 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct BlockHandle
    {
        public Block2 Target;

        public BlockHandle(Block2 target)
        {
            this.Target = target;
        }

        public static BlockHandle FromBlock(Block2 target)
        {
            return new BlockHandle(target);
        }

        public static BufferPointer ToBuffer(BlockHandle view)
        {
            return view.Target.Buffer;
        }
    }
}
