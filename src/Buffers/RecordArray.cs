using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a Record3 for the big-endian Convert* helpers in ByteSearch.HfsLvmTokens.cs.
    /// </summary>
    internal struct RecordArray
    {
        public Record3 Target;

        public RecordArray(Record3 target)
        {
            this.Target = target;
        }

        public static RecordArray FromRecord(Record3 target)
        {
            return new RecordArray(target);
        }

        public static BufferPointer ToBuffer(RecordArray view)
        {
            return view.Target.Buffer;
        }
    }
}
