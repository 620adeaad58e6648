/*
 * Read-side counterpart to PtSegment: it keeps a public Address and reads entries at Address-size
 * steps from its Handle through a getter-only indexer. Views can be made from byte memory, a
 * BufferPointer, an Address or a PtSegment. ToMemory converts the Address back into a BytePointer.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    internal struct PtView
    {
        public Address Pointer;
        /// <summary>
        /// Byte memory is converted to a BufferPointer and wrapped in a new Address, the same path
        /// FromMemory follows.
        /// </summary>
        public PtView(BytePointer memory)
        {
            BufferPointer handle = BufferPointer.FromBytePointer(ref memory);
            Pointer = new Address(handle);
        }
        public PtView(BufferPointer handle)
        {
            Pointer = new Address(handle);
        }
        public PtView(Address address)
        {
            Pointer = address;
        }
        [SpecialName]
        public static PtView FromSegment(PtSegment segment)
        {
            PtView view = new PtView(segment.GetPointer());
            PtView result = view;
            return result;
        }
        [SpecialName]
        public static PtView FromPointer(Address address)
        {
            PtView view = new PtView(address);
            PtView result = view;
            return result;
        }
        [SpecialName]
        public static PtView FromMemory(BytePointer memory)
        {
            BufferPointer handle = BufferPointer.FromBytePointer(ref memory);
            PtView view = new PtView(handle);
            PtView result = view;
            return result;
        }
        [SpecialName]
        public static PtView FromHandle(BufferPointer handle)
        {
            // Routes through a temporary PtSegment, so the view holds the Address that PtSegment's
            // constructor created from the handle.
            PtSegment segment = new PtSegment(handle);
            PtView result = FromSegment(segment);
            return result;
        }
        [SpecialName]
        public static BytePointer ToMemory(PtView view)
        {
            BytePointer memory = Address.ToBytePointer(view.Pointer);
            return memory;
        }
        [SpecialName]
        public Address GetPointer()
        {
            Address result = Pointer;
            return result;
        }
        [SpecialName]
        public static bool AreEqual(PtView left, PtView right)
        {
            BufferPointer rightHandle = Address.ToPointer(right.Pointer);
            BufferPointer leftHandle = Address.ToPointer(left.Pointer);
            bool equal = BufferPointer.AreEqual(ref leftHandle, ref rightHandle);
            return equal;
        }
        [SpecialName]
        public static bool AreNotEqual(PtView left, PtView right)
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
        public static Address ExtractPointer(PtView view)
        {
            Address result = view.Pointer;
            return result;
        }
        [IndexerName("Item")]
        public Address this[int index]
        {
            get
            {
                // Entry index is index * Address.GetSize() past the Handle, with the product
                // unchecked. Index 0 gives a new Address over the same location as this view.
                Address element = new Address(BufferPointer.Add(ref Pointer.Handle, unchecked((int)Address.GetSize() * index)));
                Address result = (Address)ByteSearch.PassThrough(element);
                return result;
            }
        }
    }
}
