/*
 * Presents a ChainLink array through an Offset, so indexer positions count from that Offset and
 * several segments can view the same array. Segments come from an existing array or a freshly
 * filled one. Shift moves the Offset without copying. Two segments compare equal only if they
 * reference the same array and have the same Offset.
 */
using System;
using System.Runtime.CompilerServices;

namespace Buffers
{
    internal struct LiSegment
    {
        public ChainLink[] Items;
        public int Offset;
        public LiSegment(ChainLink[] items, int offset)
        {
            Items = items;
            Offset = offset;
        }
        /// <summary>
        /// Fills a new array of count ChainLink objects at Offset 0, so the setter always finds a
        /// non-null element. If allocation or construction throws, the exception is swallowed and
        /// Items becomes null; for example, count 3000000000 turns negative in the unchecked cast
        /// and array creation throws.
        /// </summary>
        public LiSegment(uint count)
        {
            try
            {
                Items = new ChainLink[unchecked((int)count)];
                // For count 0 the array exists but has no elements, and the loop body never runs.
                for (uint index = checked((uint)0); index < count; ++ index)
                {
                    Items[unchecked((int)index)] = new ChainLink();
                }
            }
            catch (Exception)
            {
                Items = null;
            }
            Offset = 0;
        }
        [SpecialName]
        public static LiSegment Unbox(ValueType boxed)
        {
            LiSegment empty, result;
            if (boxed != null)
            {
                LiSegment copy = new LiSegment(((LiSegment)boxed).Items, ((LiSegment)boxed).Offset);
                result = copy;
            }
            else
            {
                empty = new LiSegment();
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
                result = ((LiSegment)left).Items == null;
            }
            else if (left == null)
            {
                result = ((LiSegment)right).Items == null;
            }
            else
            {
                bool same;
                if (((LiSegment)left).Items == ((LiSegment)right).Items && ((LiSegment)left).Offset == ((LiSegment)right).Offset)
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
        public static bool AreEqual(ref LiSegment left, ref LiSegment right)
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
        public static bool AreNotEqual(ref LiSegment left, ref LiSegment right)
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
        public static LiSegment Shift(ref LiSegment segment, int count)
        {
            LiSegment shifted = new LiSegment(segment.Items, segment.Offset + count);
            LiSegment result = shifted;
            return result;
        }
        [IndexerName("Item")]
        public ChainLink this[int index]
        {
            get
            {
                ChainLink item = Items[Offset + index];
                return item;
            }
            set
            {
                // The setter does not replace the stored object; it calls CopyFrom on the existing
                // ChainLink, so that element must already be non-null.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }
}
