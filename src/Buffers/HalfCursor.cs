using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Half for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct HalfCursor
    {
        public Half Target;

        public HalfCursor(Half target)
        {
            this.Target = target;
        }

        public static HalfCursor Wrap(Half target)
        {
            return new HalfCursor(target);
        }

        public static BufferPointer ToBuffer(HalfCursor view)
        {
            return view.Target.Buffer;
        }
    }
}
