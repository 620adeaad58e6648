using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Target view over a Record3 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct RecordHandle2
    {
        public Record3 Target;

        public RecordHandle2(Record3 target)
        {
            this.Target = target;
        }

        public static RecordHandle2 FromRecord(Record3 target)
        {
            return new RecordHandle2(target);
        }

        public static BufferPointer ToBuffer(RecordHandle2 view)
        {
            return view.Target.Buffer;
        }
    }
}
