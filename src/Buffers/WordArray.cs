using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Word for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct WordArray
    {
        public Word Target;

        public WordArray(Word target)
        {
            this.Target = target;
        }

        public static WordArray FromWord(Word target)
        {
            return new WordArray(target);
        }

        public static BufferPointer ToBuffer(WordArray view)
        {
            return view.Target.Buffer;
        }
    }
}
