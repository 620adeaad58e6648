/*
 * Read-side counterpart to LvSegment: it holds a public Locator and exposes entries at
 * Locator-size steps from its Handle through an indexer that has only a getter. Views are built
 * from raw byte memory, a BufferPointer, a Locator or an LvSegment. ToMemory turns the Locator
 * back into a BytePointer.
 */
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers
{
    internal partial struct LvView
    {
        public Locator Locator;
        /// <summary>
        /// The memory is first turned into a BufferPointer and then wrapped in a new Locator, the
        /// same path FromMemory takes.
        /// </summary>
        public LvView(BytePointer memory)
        {
            BufferPointer handle = BufferPointer.FromBytePointer(ref memory);
            Locator = new Locator(handle);
        }
        public LvView(BufferPointer handle)
        {
            Locator = new Locator(handle);
        }
        public LvView(Locator locator)
        {
            Locator = locator;
        }
        [SpecialName]
        public static LvView FromSegment(LvSegment segment)
        {
            LvView view = new LvView(segment.GetLocatorView());
            LvView result = view;
            return result;
        }
        [SpecialName]
        public static LvView FromLocator(Locator locator)
        {
            LvView view = new LvView(locator);
            LvView result = view;
            return result;
        }
        [SpecialName]
        public static LvView FromMemory(BytePointer memory)
        {
            BufferPointer handle = BufferPointer.FromBytePointer(ref memory);
            LvView view = new LvView(handle);
            LvView result = view;
            return result;
        }
        [SpecialName]
        public static LvView FromHandle(BufferPointer handle)
        {
            // Goes through a temporary LvSegment, so the view holds the Locator that LvSegment's
            // constructor built from the handle.
            LvSegment segment = new LvSegment(handle);
            LvView result = FromSegment(segment);
            return result;
        }
        [SpecialName]
        public static BytePointer ToMemory(LvView view)
        {
            BytePointer memory = Locator.ToBytePointer(view.Locator);
            return memory;
        }
        [SpecialName]
        public Locator GetLocator()
        {
            Locator result = Locator;
            return result;
        }
        /// <summary>
        /// Unlike LvSegment.AreEqual, there is no null-Locator branch here; both Locators are
        /// passed straight to Locator.ToPointer.
        /// </summary>
        [SpecialName]
        public static bool AreEqual(LvView left, LvView right)
        {
            // Equality compares the underlying pointers, not the Locator objects.
            BufferPointer rightHandle = Locator.ToPointer(right.Locator);
            BufferPointer leftHandle = Locator.ToPointer(left.Locator);
            bool equal = BufferPointer.AreEqual(ref leftHandle, ref rightHandle);
            return equal;
        }
        [SpecialName]
        public static bool AreNotEqual(LvView left, LvView right)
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
        public static Locator ExtractLocator(LvView view)
        {
            Locator result = view.Locator;
            return result;
        }
        [IndexerName("Item")]
        public Locator this[int index]
        {
            get
            {
                // Entry index sits index * Locator.GetSize() from the Handle, with the product
                // computed unchecked. Index 0 yields a new Locator over the same location as this
                // view.
                Locator element = new Locator(BufferPointer.Add(ref Locator.Handle, unchecked((int)Locator.GetSize() * index)));
                Locator result = (Locator)ByteSearch.PassThrough(element);
                return result;
            }
        }
    }
}
