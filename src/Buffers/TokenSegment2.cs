/*
 * Gives a Joiner array a starting Offset so that part of it can be handled as a slice, with
 * element i at Items[Offset + i]. The count constructor allocates a fresh Joiner for each slot.
 * Otherwise the array comes from the caller or from a boxed segment and is shared. Slices are
 * equal only when they share both the array instance and the Offset.
 */
namespace Buffers {
    internal struct TokenSegment2 {
        public Joiner[] Items;
        public int Offset;

        public TokenSegment2(Joiner[] items, int offset) {
            Items = items;
            Offset = offset;
        }

        public TokenSegment2(uint count) {
            try {
                Items = new Joiner[count];
                for (uint i = 0; i < count; i++) {
                    Items[i] = new Joiner();
                }
            } catch (System.Exception) {
                // An exception in allocation or in any Joiner constructor leaves Items null
                // instead of propagating.
                Items = null;
            }
            Offset = 0;
        }

        public static TokenSegment2 FromValue(System.ValueType value) {
            // A null box turns into default(TokenSegment2), with null Items and Offset 0, rather
            // than throwing.
            if (value == null) {
                return default(TokenSegment2);
            }
            TokenSegment2 segment = (TokenSegment2)value;
            return new TokenSegment2(segment.Items, segment.Offset);
        }

        public static bool SameSlice(System.ValueType left, System.ValueType right) {
            if (left == null && right == null) {
                return true;
            }
            if (left == null) {
                return ((TokenSegment2)right).Items == null;
            }
            if (right == null) {
                return ((TokenSegment2)left).Items == null;
            }
            TokenSegment2 first = (TokenSegment2)left;
            TokenSegment2 second = (TokenSegment2)right;
            return first.Items == second.Items && first.Offset == second.Offset;
        }

        public static bool SameSlice(ref TokenSegment2 left, ref TokenSegment2 right) {
            return left.Items == right.Items && left.Offset == right.Offset;
        }

        public static bool DifferentSlice(System.ValueType left, System.ValueType right) {
            return !SameSlice(left, right);
        }

        public static bool DifferentSlice(ref TokenSegment2 left, ref TokenSegment2 right) {
            return !SameSlice(ref left, ref right);
        }

        public Joiner this[int index] {
            get {
                return Items[Offset + index];
            }
            set {
                // Writing through the indexer updates the existing Joiner via CopyFrom, so other
                // segments over the same array see the change at that position.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
