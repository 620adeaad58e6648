/*
 * Wraps one Address so the memory behind it can be read and written as consecutive Address-sized
 * entries. Constructors, Wrap and WrapHandle take either an Address or a BufferPointer. ToHandle,
 * GetInner, GetPointer and ExtractPointer return the stored value or its pointer. Equality
 * compares BufferPointers, and the indexer steps from the Address's Handle one entry at a time.
 */
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    internal partial struct PtSegment
    {
        private Address address;
        public PtSegment(BufferPointer handle)
        {
            address = new Address(handle);
        }
        public PtSegment(Address value)
        {
            address = value;
        }
        [SpecialName]
        public static PtSegment Wrap(Address value)
        {
            PtSegment segment = new PtSegment(value);
            PtSegment result = segment;
            return result;
        }
        [SpecialName]
        public static PtSegment WrapHandle(BufferPointer handle)
        {
            PtSegment segment = new PtSegment(handle);
            PtSegment result = segment;
            return result;
        }
        [SpecialName]
        public static BufferPointer ToHandle(PtSegment segment)
        {
            BufferPointer handle = Address.ToPointer(segment.address);
            return handle;
        }
        [SpecialName]
        public Address GetInner()
        {
            Address result = address;
            return result;
        }
        [SpecialName]
        public Address GetPointer()
        {
            Address result = address;
            return result;
        }
        [SpecialName]
        public static bool AreEqual(PtSegment left, PtSegment right)
        {
            bool result;
            // A null address on either side is compared as a null BufferPointer.
            if (left.address == null && right.address == null)
            {
                result = true;
            }
            else if (left.address == null)
            {
                BufferPointer rightHandle = ToHandle(right);
                BufferPointer nullHandle = BufferPointer.FromValue(null);
                result = BufferPointer.AreEqual(ref nullHandle, ref rightHandle);
            }
            else if (right.address == null)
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
        public static bool AreNotEqual(PtSegment left, PtSegment right)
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
        public static Address ExtractPointer(PtSegment segment)
        {
            Address result = segment.address;
            return result;
        }
        [IndexerName("Item")]
        public Address this[int index]
        {
            get
            {
                // Entry index starts index * Address.GetSize() after the base handle, so index 2
                // is two entry sizes along. The multiplication is unchecked and wraps rather than
                // throwing on overflow.
                Address element = new Address(BufferPointer.Add(ref address.Handle, unchecked((int)Address.GetSize() * index)));
                Address result = (Address)ByteSearch.PassThrough(element);
                return result;
            }
            set
            {
                // The entry is written through CopyFromBytes with GetSize() as the length, using
                // value's handle as a byte pointer. The stored address field is never replaced.
                BufferPointer target = BufferPointer.Add(ref address.Handle, unchecked((int)Address.GetSize() * index));
                BytePointer source = BufferPointer.ToBytePointer(ref value.Handle);
                BufferPointer.CopyFromBytes(ref source, ref target, unchecked((int)Address.GetSize()));
            }
        }
    }
}
