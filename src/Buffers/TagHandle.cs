using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Tag2 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct TagHandle
    {
        public Tag2 Target;

        public TagHandle(Tag2 target)
        {
            this.Target = target;
        }

        public static TagHandle FromTag(Tag2 target)
        {
            return new TagHandle(target);
        }

        public static BufferPointer ToBuffer(TagHandle view)
        {
            return view.Target.Buffer;
        }
    }
}
