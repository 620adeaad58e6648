/*
 * Exposes a SmallRecord2 key as a public field that can be built from a BytePointer, a
 * BufferPointer or an existing record, with a read-only indexer over consecutive records that
 * begin at the key's buffer. Byte pointers are turned into buffers with
 * BufferPointer.FromBytePointer before wrapping.
 */
using App.Bytes;

namespace Buffers {
    internal struct KeyView {
        public SmallRecord2 Key;

        public KeyView(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            Key = new SmallRecord2(buffer);
        }

        public KeyView(BufferPointer buffer) {
            Key = new SmallRecord2(buffer);
        }

        public KeyView(SmallRecord2 record) {
            Key = record;
        }

        public static KeyView Convert(KeyCursor2 cursor) {
            return new KeyView(cursor.ToKey());
        }

        public static KeyView Convert(SmallRecord2 record) {
            return new KeyView(record);
        }

        public static KeyView Convert(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            return new KeyView(buffer);
        }

        public static KeyView Convert(BufferPointer buffer) {
            // Going through KeyCursor2 yields the same SmallRecord2 the cursor built from buffer,
            // since ToKey returns its stored key unchanged.
            KeyCursor2 cursor = new KeyCursor2(buffer);
            return Convert(cursor);
        }

        public static BytePointer Convert(KeyView view) {
            BytePointer pointer = SmallRecord2.GetBytePointer(view.Key);
            return pointer;
        }

        public SmallRecord2 GetKey() {
            return Key;
        }

        public static bool AreEqual(KeyView left, KeyView right) {
            // Unlike KeyCursor2.AreEqual, there is no null-key branch here; both keys go straight
            // to SmallRecord2.GetBuffer and the two buffers are compared.
            BufferPointer rightBuffer = SmallRecord2.GetBuffer(right.Key);
            BufferPointer leftBuffer = SmallRecord2.GetBuffer(left.Key);
            return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
        }

        public static bool AreNotEqual(KeyView left, KeyView right) {
            return !AreEqual(left, right);
        }

        public static SmallRecord2 ExtractKey(KeyView view) {
            return view.Key;
        }

        public SmallRecord2 this[int index] {
            get {
                // Record i starts RecordSize() * index past Key.Buffer, so index 0 gives a new
                // record at the key's own position.
                SmallRecord2 record = new SmallRecord2(BufferPointer.Add(ref Key.Buffer, (int)SmallRecord2.RecordSize() * index));
                return (SmallRecord2)ByteSearch.PassThrough(record);
            }
        }
    }
}
