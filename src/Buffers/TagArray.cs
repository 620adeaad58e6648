using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Tag2 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct TagArray
    {
        public Tag2 Target;

        public TagArray(Tag2 target)
        {
            this.Target = target;
        }

        public static TagArray FromTag(Tag2 target)
        {
            return new TagArray(target);
        }

        public static BufferPointer ToBuffer(TagArray view)
        {
            return view.Target.Buffer;
        }
    }
}
