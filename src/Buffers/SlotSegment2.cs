/*
 * Pairs a Splitter array with an Offset to describe a slice that starts partway into the array, so
 * element i of the slice is Items[Offset + i]. Slices made by FromValue and Advance reference the
 * source's array. Comparison checks array identity and Offset, never element contents.
 */
namespace Buffers {
    internal struct SlotSegment2 {
        public Splitter[] Items;
        public int Offset;

        public SlotSegment2(Splitter[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        public SlotSegment2(uint count) {
            try {
                Items = new Splitter[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Splitter();
                }
            } catch (System.Exception) {
                // On any exception the partly built array is dropped and Items becomes null, which
                // the boxed SameSlice treats like a null box.
                Items = null;
            }
            Offset = 0;
        }

        public static SlotSegment2 FromValue(System.ValueType value) {
            if (value == null) {
                return default(SlotSegment2);
            }
            SlotSegment2 segment = (SlotSegment2)value;
            return new SlotSegment2(segment.Items, segment.Offset);
        }

        public static bool SameSlice(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((SlotSegment2)right).Items == null;
            }
            if (right == null) {
                return ((SlotSegment2)left).Items == null;
            }
            SlotSegment2 first = (SlotSegment2)left;
            SlotSegment2 second = (SlotSegment2)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        /// <summary>
        /// Two default segments compare equal here, since both have null Items and Offset 0.
        /// </summary>
        public static bool SameSlice(ref SlotSegment2 left, ref SlotSegment2 right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool DifferentSlice(System.ValueType left, System.ValueType right) {
            return !SameSlice(left, right);
        }

        public static bool DifferentSlice(ref SlotSegment2 left, ref SlotSegment2 right) {
            return !SameSlice(ref left, ref right);
        }

        public static SlotSegment2 Advance(ref SlotSegment2 segment, int count) {
            return new SlotSegment2(segment.Items, segment.Offset + count);
        }

        public Splitter this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                // The setter never stores value itself; it calls CopyFrom on the Splitter already
                // at Offset + index, so that object must exist.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
