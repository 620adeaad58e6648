using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// Source view over a RecordSlice (HFS+ thread record) for ByteSearch.ConvertRecordList.
    /// </summary>
    internal struct RecordList
    {
        public RecordSlice Target;

        public RecordList(RecordSlice target)
        {
            this.Target = target;
        }

        public static RecordList FromSlice(RecordSlice slice)
        {
            return new RecordList(slice);
        }

        public static BufferPointer ToBuffer(RecordList list)
        {
            return list.Target.Buffer;
        }
    }
}
