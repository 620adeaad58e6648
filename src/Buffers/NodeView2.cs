/*
 * Keeps a MediumRecord in the public Node field, created from a BytePointer, a BufferPointer, a
 * NodeCursor2 or an existing record, and reads later records of the same size by index. Conversion
 * back to a BytePointer goes through MediumRecord.GetBytePointer.
 */
using App.Bytes;

namespace Buffers {
    internal struct NodeView2 {
        public MediumRecord Node;

        public NodeView2(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            Node = new MediumRecord(buffer);
        }

        public NodeView2(BufferPointer buffer) {
            Node = new MediumRecord(buffer);
        }

        public NodeView2(MediumRecord record) {
            Node = record;
        }

        public static NodeView2 Convert(NodeCursor2 cursor) {
            return new NodeView2(cursor.ToNode());
        }

        public static NodeView2 Convert(MediumRecord record) {
            return new NodeView2(record);
        }

        public static NodeView2 Convert(BytePointer pointer) {
            BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
            return new NodeView2(buffer);
        }

        public static NodeView2 Convert(BufferPointer buffer) {
            // Wrapping the buffer in a NodeCursor2 first gives the same MediumRecord that new
            // NodeView2(buffer) would, because ToNode hands back the cursor's stored record.
            NodeCursor2 cursor = new NodeCursor2(buffer);
            return Convert(cursor);
        }

        public static BytePointer Convert(NodeView2 view) {
            BytePointer pointer = MediumRecord.GetBytePointer(view.Node);
            return pointer;
        }

        public MediumRecord GetNode() {
            return Node;
        }

        public static bool AreEqual(NodeView2 left, NodeView2 right) {
            // Equality rests only on BufferPointer.AreEqual of the two nodes' buffers; there is no
            // separate path for a null Node, unlike NodeCursor2.AreEqual.
            BufferPointer rightBuffer = MediumRecord.GetBuffer(right.Node);
            BufferPointer leftBuffer = MediumRecord.GetBuffer(left.Node);
            return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
        }

        public static bool AreNotEqual(NodeView2 left, NodeView2 right) {
            return !AreEqual(left, right);
        }

        public static MediumRecord ExtractNode(NodeView2 view) {
            return view.Node;
        }

        public MediumRecord this[int index] {
            get {
                // The indexer is read-only: each access builds a fresh MediumRecord at Node.Buffer
                // plus RecordSize() * index and passes it through ByteSearch.PassThrough before
                // returning it.
                MediumRecord record = new MediumRecord(BufferPointer.Add(ref Node.Buffer, (int)MediumRecord.RecordSize() * index));
                return (MediumRecord)ByteSearch.PassThrough(record);
            }
        }
    }
}
