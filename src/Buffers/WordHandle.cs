using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Word for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct WordHandle
    {
        public Word Target;

        public WordHandle(Word target)
        {
            this.Target = target;
        }

        public static WordHandle FromWord(Word target)
        {
            return new WordHandle(target);
        }

        public static BufferPointer ToBuffer(WordHandle view)
        {
            return view.Target.Buffer;
        }
    }
}
