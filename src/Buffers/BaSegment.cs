/*
 * Combines a Saver array with an Offset to form a window whose indexer positions count from
 * Offset, letting several segments share one array. A segment either wraps a given array or fills
 * a new one. Shift yields a segment over the same array at a new Offset. Equality means the same
 * array reference and the same Offset.
 */
using System;
using System.Runtime.CompilerServices;

namespace Buffers
{
    internal struct BaSegment
    {
        public Saver[] Items;
        public int Offset;
        public BaSegment(Saver[] items, int offset)
        {
            Items = items;
            Offset = offset;
        }
        /// <summary>
        /// Creates count new Saver elements starting at Offset 0, so the setter always finds a
        /// non-null element. If anything throws, Items is set to null rather than the exception
        /// escaping: count 3000000000 becomes negative once cast unchecked to int, and creating the
        /// array throws.
        /// </summary>
        public BaSegment(uint count)
        {
            try
            {
                Items = new Saver[unchecked((int)count)];
                // A count of 0 leaves an empty, non-null array with nothing constructed.
                for (uint index = checked((uint)0); index < count; ++ index)
                {
                    Items[unchecked((int)index)] = new Saver();
                }
            }
            catch (Exception)
            {
                Items = null;
            }
            Offset = 0;
        }
        [SpecialName]
        public static BaSegment Unbox(ValueType boxed)
        {
            BaSegment empty, result;
            if (boxed != null)
            {
                BaSegment copy = new BaSegment(((BaSegment)boxed).Items, ((BaSegment)boxed).Offset);
                result = copy;
            }
            else
            {
                empty = new BaSegment();
                result = empty;
            }
            return result;
        }
        [SpecialName]
        public static bool AreEqual(ValueType left, ValueType right)
        {
            bool result;
            if (left == null && right == null)
            {
                result = true;
            }
            else if (right == null)
            {
                result = ((BaSegment)left).Items == null;
            }
            else if (left == null)
            {
                result = ((BaSegment)right).Items == null;
            }
            else
            {
                bool same;
                if (((BaSegment)left).Items == ((BaSegment)right).Items && ((BaSegment)left).Offset == ((BaSegment)right).Offset)
                {
                    same = true;
                }
                else
                {
                    same = false;
                }
                result = same;
            }
            return result;
        }
        [SpecialName]
        public static bool AreEqual(ref BaSegment left, ref BaSegment right)
        {
            bool same;
            if (left.Items == right.Items && left.Offset == right.Offset)
            {
                same = true;
            }
            else
            {
                same = false;
            }
            bool result = same;
            return result;
        }
        [SpecialName]
        public static bool AreNotEqual(ValueType left, ValueType right)
        {
            bool differs;
            if (!AreEqual(left, right))
            {
                differs = true;
            }
            else
            {
                differs = false;
            }
            bool result = differs;
            return result;
        }
        [SpecialName]
        public static bool AreNotEqual(ref BaSegment left, ref BaSegment right)
        {
            bool differs;
            if (!AreEqual(ref left, ref right))
            {
                differs = true;
            }
            else
            {
                differs = false;
            }
            bool result = differs;
            return result;
        }
        [SpecialName]
        public static BaSegment Shift(ref BaSegment segment, int count)
        {
            BaSegment shifted = new BaSegment(segment.Items, segment.Offset + count);
            BaSegment result = shifted;
            return result;
        }
        [IndexerName("Item")]
        public Saver this[int index]
        {
            get
            {
                Saver item = Items[Offset + index];
                return item;
            }
            set
            {
                // The setter does not replace the stored object; it calls CopyFrom on the existing
                // Saver, so that element must already be non-null.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
