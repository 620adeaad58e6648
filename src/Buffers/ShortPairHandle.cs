/*
 * Wraps a ShortPairView in a value type so that 4-byte pairs can be compared by buffer position
 * and indexed as an array. Handles are built from a view or a buffer and turned back with ToBuffer
 * or ToView. Element i lies 4 * i bytes past the wrapped view's buffer. The getter returns a view
 * over that slot, and the setter copies a pair's bytes into it.
 */
namespace Buffers
{
	internal partial struct ShortPairHandle
	{
		/// <summary>
		/// Null in a default handle; Equal allows for that, but ToBuffer and the indexer read it.
		/// </summary>
		private ShortPairView view;

		public ShortPairHandle(BufferPointer buffer)
		{
			view = new ShortPairView(buffer);
		}
		public ShortPairHandle(ShortPairView source)
		{
			view = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairHandle FromView(ShortPairView source)
		{
			ShortPairHandle handle = new ShortPairHandle(source);
			ShortPairHandle result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairHandle FromBuffer(BufferPointer buffer)
		{
			ShortPairHandle handle = new ShortPairHandle(buffer);
			ShortPairHandle result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(ShortPairHandle handle)
		{
			BufferPointer buffer = ShortPairView.ToBuffer(handle.view);
			return buffer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ShortPairView GetView()
		{
			ShortPairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public ShortPairView ReadView()
		{
			ShortPairView result = view;
			return result;
		}
		/// <summary>
		/// Equal when both handles have no view, or when their views start at the same buffer
		/// position.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool Equal(ShortPairHandle left, ShortPairHandle right)
		{
			if (left.view == null && right.view == null)
			{
				return true;
			}
			// The side lacking a view is compared as the pointer built from a null value. This
			// gives the same results as the four-branch comparisons in the other handle types.
			BufferPointer rightBuffer = (right.view == null) ? BufferPointer.FromValue(null) : ToBuffer(right);
			BufferPointer leftBuffer = (left.view == null) ? BufferPointer.FromValue(null) : ToBuffer(left);
			return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool NotEqual(ShortPairHandle left, ShortPairHandle right)
		{
			int flag;
			// Always the negation of Equal.
			if (!Equal(left, right))
			{
				flag = 1;
			}
			else flag = 0;
			bool result = flag != 0;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static ShortPairView ToView(ShortPairHandle handle)
		{
			ShortPairView result = handle.view;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public ShortPairView this[int index]
		{
			get
			{
				// With a 4-byte stride, index 3 lies 12 bytes past the view's buffer. The index is
				// not checked.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)ShortPairView.Size() * index);
				ShortPairView entry = new ShortPairView(element);
				ShortPairView result = (ShortPairView)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
			set
			{
				// Copies value's 4 bytes, both Low and High, into the slot; value keeps its own
				// buffer.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)ShortPairView.Size() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref source, ref element, (int)ShortPairView.Size());
			}
		}
	}
}
