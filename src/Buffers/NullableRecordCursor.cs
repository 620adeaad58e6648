using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Record4 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct NullableRecordCursor
    {
        public Record4 Target;

        public NullableRecordCursor(Record4 target)
        {
            this.Target = target;
        }

        public static NullableRecordCursor Wrap(Record4 target)
        {
            return new NullableRecordCursor(target);
        }

        public static BufferPointer ToBuffer(NullableRecordCursor view)
        {
            return view.Target.Buffer;
        }
    }
}
