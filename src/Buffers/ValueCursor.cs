/*
 * Holds a LargeRecord2 in the public Ref field and exposes it as the first of consecutive records
 * of LargeRecord2.RecordSize() each, readable by index. It can be built from a BytePointer, a
 * BufferPointer, a record or a RecordView4. It is turned back into a BytePointer through
 * LargeRecord2.GetBytePointer.
 */
using App.Bytes;

namespace Buffers {
    internal struct ValueCursor {
        public LargeRecord2 Ref;

        public ValueCursor(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            Ref = new LargeRecord2(buffer);
        }

        public ValueCursor(BufferPointer buffer) {
            Ref = new LargeRecord2(buffer);
        }

        public ValueCursor(LargeRecord2 record) {
            Ref = record;
        }

        public static ValueCursor Convert(RecordView4 view) {
            // The wrapped record is whatever the view's PeekState returns.
            return new ValueCursor(view.PeekState());
        }

        public static ValueCursor Convert(LargeRecord2 record) {
            return new ValueCursor(record);
        }

        public static ValueCursor Convert(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            return new ValueCursor(buffer);
        }

        public static ValueCursor Convert(BufferPointer buffer) {
            // Unlike the BytePointer overload, this one first wraps the buffer in a RecordView4
            // and takes the record from it through Convert(RecordView4).
            RecordView4 view = new RecordView4(buffer);
            return Convert(view);
        }

        public static BytePointer Convert(ValueCursor cursor) {
            BytePointer pointer = LargeRecord2.GetBytePointer(cursor.Ref);
            return pointer;
        }

        public LargeRecord2 GetRef() {
            return Ref;
        }

        public static bool AreEqual(ValueCursor left, ValueCursor right) {
            // Equality compares only the two records' buffers, as returned by
            // LargeRecord2.GetBuffer.
            BufferPointer rightBuffer = LargeRecord2.GetBuffer(right.Ref);
            BufferPointer leftBuffer = LargeRecord2.GetBuffer(left.Ref);
            return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
        }

        public static bool AreNotEqual(ValueCursor left, ValueCursor right) {
            return !AreEqual(left, right);
        }

        public static LargeRecord2 ExtractRef(ValueCursor cursor) {
            return cursor.Ref;
        }

        public LargeRecord2 this[int index] {
            get {
                // Index 0 yields a new record at Ref.Buffer itself, and each further index moves
                // on by one RecordSize(), cast to int before multiplying.
                LargeRecord2 record = new LargeRecord2(BufferPointer.Add(ref Ref.Buffer, (int)LargeRecord2.RecordSize() * index));
                return (LargeRecord2)ByteSearch.PassThrough(record);
            }
        }
    }
}
