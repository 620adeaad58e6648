using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Half for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct NullableHalfCursor
    {
        public Half Target;

        public NullableHalfCursor(Half target)
        {
            this.Target = target;
        }

        public static NullableHalfCursor Wrap(Half target)
        {
            return new NullableHalfCursor(target);
        }

        public static BufferPointer ToBuffer(NullableHalfCursor view)
        {
            return view.Target.Buffer;
        }
    }
}
