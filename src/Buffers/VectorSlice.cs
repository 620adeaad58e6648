namespace Buffers {
    /// <summary>
    /// A slice of a Segment4 array (the extents of a Parallels bundle) that begins at Offset. Copies share the array, so writes through
    /// one copy are visible through the others.
    /// </summary>
    internal struct VectorSlice {
        public Segment4[] Items;
        public int Offset;

        public VectorSlice(Segment4[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        /// <summary>
        /// Fills each slot with a fresh Segment4 so the setter's Assign has a target. If allocation
        /// throws, Items is left null instead of the exception being raised.
        /// </summary>
        public VectorSlice(uint count) {
            try {
                Items = new Segment4[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Segment4();
                }
            } catch (System.Exception) {
                Items = null;
            }
            Offset = 0;
        }

        public static VectorSlice FromValue(System.ValueType value) {
            if (value == null) {
                return default(VectorSlice);
            }
            VectorSlice segment = (VectorSlice)value;
            return new VectorSlice(segment.Items, segment.Offset);
        }

        /// <summary>
        /// A null boxed argument matches only a segment whose Items is null. Two non-null segments
        /// need the same array instance and the same Offset.
        /// </summary>
        public static bool IsEqual(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((VectorSlice)right).Items == null;
            }
            if (right == null) {
                return ((VectorSlice)left).Items == null;
            }
            VectorSlice first = (VectorSlice)left;
            VectorSlice second = (VectorSlice)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        public static bool IsEqual(ref VectorSlice left, ref VectorSlice right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool IsNotEqual(System.ValueType left, System.ValueType right) {
            return !IsEqual(left, right);
        }

        public static bool IsNotEqual(ref VectorSlice left, ref VectorSlice right) {
            return !IsEqual(ref left, ref right);
        }

        /// <summary>
        /// Returns a new segment moved forward by count and leaves the one passed by ref unchanged.
        /// The result is not checked against the array length.
        /// </summary>
        public static VectorSlice Advance(ref VectorSlice segment, int count) {
            return new VectorSlice(segment.Items, segment.Offset + count);
        }

        public Segment4 this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                // Assigns into the existing Segment4 rather than replacing the array slot.
                Items[Offset + index].Link(value);
            }
        }
    }
}
