using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Block2 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct BlockArray
    {
        public Block2 Target;

        public BlockArray(Block2 target)
        {
            this.Target = target;
        }

        public static BlockArray FromBlock(Block2 target)
        {
            return new BlockArray(target);
        }

        public static BufferPointer ToBuffer(BlockArray view)
        {
            return view.Target.Buffer;
        }
    }
}
