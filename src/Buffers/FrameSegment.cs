/*
 * Treats a Packer array plus a starting Offset as a slice, so index i on a segment reads
 * Items[Offset + i]. The count constructor fills a new array with fresh Packer objects. The other
 * constructor, FromValue and Advance reuse the given array, so every segment over one array sees
 * the same elements.
 */
namespace Buffers {
    internal struct FrameSegment {
        public Packer[] Items;
        public int Offset;

        public FrameSegment(Packer[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        public FrameSegment(uint count) {
            try {
                Items = new Packer[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Packer();
                }
            } catch (System.Exception) {
                // Any exception during allocation or element construction is swallowed and Items
                // is left null, so callers must check Items before indexing.
                Items = null;
            }
            Offset = 0;
        }

        public static FrameSegment FromValue(System.ValueType value) {
            if (value == null) {
                return default(FrameSegment);
            }
            FrameSegment segment = (FrameSegment)value;
            return new FrameSegment(segment.Items, segment.Offset);
        }

        /// <summary>
        /// A boxed null matches a segment whose Items is null at any Offset, so null against (null,
        /// 3) gives true; otherwise both the array reference and the Offset must match.
        /// </summary>
        public static bool SameSlice(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((FrameSegment)right).Items == null;
            }
            if (right == null) {
                return ((FrameSegment)left).Items == null;
            }
            FrameSegment first = (FrameSegment)left;
            FrameSegment second = (FrameSegment)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        public static bool SameSlice(ref FrameSegment left, ref FrameSegment right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool DifferentSlice(System.ValueType left, System.ValueType right) {
            return !SameSlice(left, right);
        }

        public static bool DifferentSlice(ref FrameSegment left, ref FrameSegment right) {
            return !SameSlice(ref left, ref right);
        }

        public static FrameSegment Advance(ref FrameSegment segment, int count) {
            return new FrameSegment(segment.Items, segment.Offset + count);
        }

        public Packer this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                // Assignment copies into the existing element through CopyFrom rather than
                // replacing the array slot.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
