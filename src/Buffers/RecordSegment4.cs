/*
 * Describes a window onto a Reader array, starting at Offset, so code can index, compare and step
 * through part of the array without copying it. Every accessor resolves index i to Items[Offset +
 * i]. Only the count constructor allocates; the rest share the array they are given, and an Offset
 * moved by Advance applies to reads and writes alike.
 */
namespace Buffers {
    internal struct RecordSegment4 {
        public Reader[] Items;
        public int Offset;

        public RecordSegment4(Reader[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        public RecordSegment4(uint count) {
            try {
                Items = new Reader[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Reader();
                }
            } catch (System.Exception) {
                // If the array or any Reader cannot be created, the exception is discarded, giving
                // null Items and Offset 0.
                Items = null;
            }
            Offset = 0;
        }

        public static RecordSegment4 FromValue(System.ValueType value) {
            if (value == null) {
                return default(RecordSegment4);
            }
            RecordSegment4 segment = (RecordSegment4)value;
            return new RecordSegment4(segment.Items, segment.Offset);
        }

        /// <summary>
        /// Two boxed nulls are equal, and a single null equals only a segment with null Items.
        /// Otherwise the array must be the same instance and the Offsets equal, so two segments
        /// over arrays with equal contents still differ.
        /// </summary>
        public static bool SameSlice(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((RecordSegment4)right).Items == null;
            }
            if (right == null) {
                return ((RecordSegment4)left).Items == null;
            }
            RecordSegment4 first = (RecordSegment4)left;
            RecordSegment4 second = (RecordSegment4)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        public static bool SameSlice(ref RecordSegment4 left, ref RecordSegment4 right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool DifferentSlice(System.ValueType left, System.ValueType right) {
            return !SameSlice(left, right);
        }

        public static bool DifferentSlice(ref RecordSegment4 left, ref RecordSegment4 right) {
            return !SameSlice(ref left, ref right);
        }

        public static RecordSegment4 Advance(ref RecordSegment4 segment, int count) {
            return new RecordSegment4(segment.Items, segment.Offset + count);
        }

        public Reader this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
