/*
 * Wraps one Locator so the memory it points at can be read and written as a run of Locator-sized
 * entries. Constructors, Wrap and WrapHandle accept either a Locator or a raw BufferPointer.
 * ToHandle and the getters hand the stored value back. Equality compares the underlying
 * BufferPointers rather than the Locator objects, and the indexer steps from the Locator's Handle
 * by whole entries.
 */
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    internal struct LvSegment
    {
        private Locator locator;
        public LvSegment(BufferPointer handle)
        {
            locator = new Locator(handle);
        }
        public LvSegment(Locator value)
        {
            locator = value;
        }
        [SpecialName]
        public static LvSegment Wrap(Locator value)
        {
            LvSegment segment = new LvSegment(value);
            LvSegment result = segment;
            return result;
        }
        [SpecialName]
        public static LvSegment WrapHandle(BufferPointer handle)
        {
            LvSegment segment = new LvSegment(handle);
            LvSegment result = segment;
            return result;
        }
        [SpecialName]
        public static BufferPointer ToHandle(LvSegment segment)
        {
            BufferPointer handle = Locator.ToPointer(segment.locator);
            return handle;
        }
        [SpecialName]
        public Locator GetLocator()
        {
            Locator result = locator;
            return result;
        }
        /// <summary>
        /// Returns the same stored Locator as GetLocator; LvView.FromSegment reads the Locator
        /// through this method.
        /// </summary>
        [SpecialName]
        public Locator GetLocatorView()
        {
            Locator result = locator;
            return result;
        }
        [SpecialName]
        public static bool AreEqual(LvSegment left, LvSegment right)
        {
            bool result;
            if (left.locator == null && right.locator == null)
            {
                result = true;
            }
            else if (left.locator == null)
            {
                BufferPointer rightHandle = ToHandle(right);
                BufferPointer nullHandle = BufferPointer.FromValue(null);
                result = BufferPointer.AreEqual(ref nullHandle, ref rightHandle);
            }
            else if (right.locator == null)
            {
                BufferPointer nullHandle = BufferPointer.FromValue(null);
                BufferPointer leftHandle = ToHandle(left);
                result = BufferPointer.AreEqual(ref leftHandle, ref nullHandle);
            }
            else
            {
                BufferPointer rightHandle = ToHandle(right);
                BufferPointer leftHandle = ToHandle(left);
                result = BufferPointer.AreEqual(ref leftHandle, ref rightHandle);
            }
            return result;
        }
        [SpecialName]
        public static bool AreNotEqual(LvSegment left, LvSegment right)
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
        public static Locator ExtractLocator(LvSegment segment)
        {
            Locator result = segment.locator;
            return result;
        }
        [IndexerName("Item")]
        public Locator this[int index]
        {
            get
            {
                // Entry index lies index * Locator.GetSize() past the base handle, so index 3 is 3
                // * GetSize() along. The product is unchecked, so it wraps instead of throwing
                // when it exceeds int range.
                Locator element = new Locator(BufferPointer.Add(ref locator.Handle, unchecked((int)Locator.GetSize() * index)));
                Locator result = (Locator)ByteSearch.PassThrough(element);
                return result;
            }
            set
            {
                // The entry is written through CopyFromBytes with a length of GetSize(), using
                // value's handle as a byte pointer. The segment does not keep value itself, and
                // its own Locator is unchanged.
                BufferPointer target = BufferPointer.Add(ref locator.Handle, unchecked((int)Locator.GetSize() * index));
                BytePointer source = BufferPointer.ToBytePointer(ref value.Handle);
                BufferPointer.CopyFromBytes(ref source, ref target, unchecked((int)Locator.GetSize()));
            }
        }
    }
}
