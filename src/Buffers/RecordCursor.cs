using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Record4 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct RecordCursor
    {
        public Record4 Target;

        public RecordCursor(Record4 target)
        {
            this.Target = target;
        }

        public static RecordCursor Wrap(Record4 target)
        {
            return new RecordCursor(target);
        }

        public static BufferPointer ToBuffer(RecordCursor view)
        {
            return view.Target.Buffer;
        }
    }
}
