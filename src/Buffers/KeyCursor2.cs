/*
 * Wraps a SmallRecord2 so that a buffer position can be treated as the start of a run of
 * fixed-size records. Index i addresses the record RecordSize() * i further along from the key's
 * buffer. Assignment passes another record's buffer, with RecordSize() as the length, to
 * CopyFromBytes. Conversions go both ways between the cursor, a SmallRecord2 and a BufferPointer,
 * and equality is decided by comparing the underlying buffers.
 */
using App.Bytes;

namespace Buffers {
    internal struct KeyCursor2 {
        private SmallRecord2 key;

        public KeyCursor2(BufferPointer buffer) {
            key = new SmallRecord2(buffer);
        }

        public KeyCursor2(SmallRecord2 record) {
            key = record;
        }

        public static KeyCursor2 Convert(SmallRecord2 record) {
            return new KeyCursor2(record);
        }

        public static KeyCursor2 Convert(BufferPointer buffer) {
            return new KeyCursor2(buffer);
        }

        public static BufferPointer Convert(KeyCursor2 cursor) {
            return SmallRecord2.GetBuffer(cursor.key);
        }

        public SmallRecord2 GetKey() {
            return key;
        }

        public SmallRecord2 ToKey() {
            return key;
        }

        public static bool AreEqual(KeyCursor2 left, KeyCursor2 right) {
            bool equal;
            // When one key is null, its side is replaced by BufferPointer.FromValue(null), so a
            // null key can equal a non-null one whose buffer compares equal to that value; two
            // null keys are always equal.
            if (left.key == null && right.key == null) {
                equal = true;
            } else if (left.key == null) {
                BufferPointer rightBuffer = Convert(right);
                BufferPointer empty = BufferPointer.FromValue(null);
                equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
            } else if (right.key == null) {
                BufferPointer empty = BufferPointer.FromValue(null);
                BufferPointer leftBuffer = Convert(left);
                equal = BufferPointer.AreEqual(ref leftBuffer, ref empty);
            } else {
                BufferPointer rightBuffer = Convert(right);
                BufferPointer leftBuffer = Convert(left);
                equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
            }
            return equal;
        }

        public static bool AreNotEqual(KeyCursor2 left, KeyCursor2 right) {
            return !AreEqual(left, right);
        }

        public static SmallRecord2 ExtractKey(KeyCursor2 cursor) {
            return cursor.key;
        }

        public SmallRecord2 this[int index] {
            get {
                // RecordSize() is cast to int before it is multiplied by index; for example, a
                // size of 16 and index 3 place the record 48 further along than key.Buffer.
                SmallRecord2 record = new SmallRecord2(BufferPointer.Add(ref key.Buffer, (int)SmallRecord2.RecordSize() * index));
                return (SmallRecord2)ByteSearch.PassThrough(record);
            }
            set {
                BufferPointer target = BufferPointer.Add(ref key.Buffer, (int)SmallRecord2.RecordSize() * index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
                BufferPointer.CopyFromBytes(ref source, ref target, (int)SmallRecord2.RecordSize());
            }
        }
    }
}
