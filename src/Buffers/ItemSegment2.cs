/*
 * Holds a Decoder array with an Offset so that a sub-range can be indexed and compared as its own
 * slice, with element i at Items[Offset + i]. Segments from the pair constructor and FromValue
 * share the caller's array. Only the count constructor creates new Decoder objects, one per slot,
 * starting at Offset 0.
 */
namespace Buffers {
    internal struct ItemSegment2 {
        public Decoder[] Items;
        public int Offset;

        public ItemSegment2(Decoder[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        public ItemSegment2(uint count) {
            try {
                Items = new Decoder[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Decoder();
                }
            } catch (System.Exception) {
                // A failure anywhere in allocation or construction is caught, so the result has
                // null Items and Offset 0 rather than throwing.
                Items = null;
            }
            Offset = 0;
        }

        public static ItemSegment2 FromValue(System.ValueType value) {
            if (value == null) {
                return default(ItemSegment2);
            }
            // The unboxing cast throws InvalidCastException if value is a boxed type other than
            // ItemSegment2.
            ItemSegment2 segment = (ItemSegment2)value;
            return new ItemSegment2(segment.Items, segment.Offset);
        }

        public static bool SameSlice(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((ItemSegment2)right).Items == null;
            }
            if (right == null) {
                return ((ItemSegment2)left).Items == null;
            }
            ItemSegment2 first = (ItemSegment2)left;
            ItemSegment2 second = (ItemSegment2)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        public static bool SameSlice(ref ItemSegment2 left, ref ItemSegment2 right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool DifferentSlice(System.ValueType left, System.ValueType right) {
            return !SameSlice(left, right);
        }

        public static bool DifferentSlice(ref ItemSegment2 left, ref ItemSegment2 right) {
            return !SameSlice(ref left, ref right);
        }

        /// <summary>
        /// No range check is made here: with Offset 4 and count 3 the result starts at 7, and a
        /// position past the array end only fails when the indexer reads it.
        /// </summary>
        public static ItemSegment2 Advance(ref ItemSegment2 segment, int count) {
            return new ItemSegment2(segment.Items, segment.Offset + count);
        }

        public Decoder this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
