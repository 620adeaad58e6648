/*
 * Treats a MediumRecord as the first of a sequence of equally sized node records, reached by index
 * at MediumRecord.RecordSize() * index from its buffer. The getter builds a new MediumRecord at
 * that position. The setter hands the assigned record's buffer and RecordSize() to CopyFromBytes
 * to write into the slot. Static Convert overloads move between cursor, record and BufferPointer,
 * and AreEqual compares the buffers behind two cursors.
 */
using App.Bytes;

namespace Buffers {
    internal struct NodeCursor2 {
        private MediumRecord node;

        public NodeCursor2(BufferPointer buffer) {
            node = new MediumRecord(buffer);
        }

        public NodeCursor2(MediumRecord record) {
            node = record;
        }

        public static NodeCursor2 Convert(MediumRecord record) {
            return new NodeCursor2(record);
        }

        public static NodeCursor2 Convert(BufferPointer buffer) {
            return new NodeCursor2(buffer);
        }

        public static BufferPointer Convert(NodeCursor2 cursor) {
            return MediumRecord.GetBuffer(cursor.node);
        }

        /// <summary>
        /// GetNode and ToNode both return the stored record as it is; NodeView2.Convert uses ToNode
        /// to reuse it.
        /// </summary>
        public MediumRecord GetNode() {
            return node;
        }

        public MediumRecord ToNode() {
            return node;
        }

        public static bool AreEqual(NodeCursor2 left, NodeCursor2 right) {
            bool equal;
            // A null node on either side is compared as BufferPointer.FromValue(null) instead, and
            // a pair of null nodes is equal without any buffer comparison.
            if (left.node == null && right.node == null) {
                equal = true;
            } else if (left.node == null) {
                BufferPointer rightBuffer = Convert(right);
                BufferPointer empty = BufferPointer.FromValue(null);
                equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
            } else if (right.node == null) {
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

        public static bool AreNotEqual(NodeCursor2 left, NodeCursor2 right) {
            return !AreEqual(left, right);
        }

        public static MediumRecord ExtractNode(NodeCursor2 cursor) {
            return cursor.node;
        }

        public MediumRecord this[int index] {
            get {
                MediumRecord record = new MediumRecord(BufferPointer.Add(ref node.Buffer, (int)MediumRecord.RecordSize() * index));
                return (MediumRecord)ByteSearch.PassThrough(record);
            }
            set {
                // The same RecordSize() sets both the slot position and the length given to
                // CopyFromBytes; index 2 targets the slot 2 * RecordSize() past node.Buffer.
                BufferPointer target = BufferPointer.Add(ref node.Buffer, (int)MediumRecord.RecordSize() * index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
                BufferPointer.CopyFromBytes(ref source, ref target, (int)MediumRecord.RecordSize());
            }
        }
    }
}
