/*
 * Gives another value-type wrapper over a ShortPairView, with a public view field and a read-only
 * indexer. It is built from a byte pointer, buffer, view or ShortPairHandle, and turned back into
 * a byte pointer with ToSpan. FromBuffer goes through a temporary handle whose ReadView returns
 * the view it was just given. Equality compares only the two views' buffer pointers.
 */
namespace Buffers
{
	internal struct ShortPairRef
	{
		/// <summary>
		/// Public and unchecked; AreEqual, ToSpan and the indexer read its Buffer, so a null view
		/// throws NullReferenceException.
		/// </summary>
		public ShortPairView view;

		public ShortPairRef(BytePointer pointer)
		{
			// A byte pointer must first become a BufferPointer, since ShortPairView only wraps
			// that type.
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			view = new ShortPairView(buffer);
		}
		public ShortPairRef(BufferPointer buffer)
		{
			view = new ShortPairView(buffer);
		}
		public ShortPairRef(ShortPairView source)
		{
			view = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairRef FromHandle(ShortPairHandle handle)
		{
			ShortPairRef reference = new ShortPairRef(handle.ReadView());
			ShortPairRef result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairRef FromView(ShortPairView source)
		{
			ShortPairRef reference = new ShortPairRef(source);
			ShortPairRef result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairRef FromSpan(BytePointer pointer)
		{
			BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer);
			ShortPairRef reference = new ShortPairRef(buffer);
			ShortPairRef result = reference;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairRef FromBuffer(BufferPointer buffer)
		{
			ShortPairHandle handle = new ShortPairHandle(buffer);
			// The result matches new ShortPairRef(buffer); the handle is not kept.
			ShortPairRef result = FromHandle(handle);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BytePointer ToSpan(ShortPairRef reference)
		{
			BytePointer pointer = ShortPairView.ToBytePointer(reference.view);
			return pointer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ShortPairView GetView()
		{
			ShortPairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(ShortPairRef left, ShortPairRef right)
		{
			// There is no null branch, unlike ShortPairHandle.Equal, so both views must be set.
			BufferPointer rightBuffer = ShortPairView.ToBuffer(right.view);
			BufferPointer leftBuffer = ShortPairView.ToBuffer(left.view);
			bool result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreNotEqual(ShortPairRef left, ShortPairRef right)
		{
			int flag;
			// Always the negation of AreEqual.
			if (!AreEqual(left, right))
			{
				flag = 1;
			}
			else flag = 0;
			bool result = flag != 0;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairView ToView(ShortPairRef reference)
		{
			ShortPairView result = reference.view;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public ShortPairView this[int index]
		{
			get
			{
				// Index 2 lies 8 bytes past the view's buffer. With no setter, elements change
				// only through the returned view's Low and High.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)ShortPairView.Size() * index);
				ShortPairView entry = new ShortPairView(element);
				ShortPairView result = (ShortPairView)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
		}
	}
}
