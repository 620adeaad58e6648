/*
 * Wraps a PairView in a value type so that 8-byte pairs can be compared by buffer position and
 * indexed as an array. Handles are built from a view or a buffer and turned back with ToBuffer or
 * ToPair. Element i lies PairView.Size() * i bytes past the wrapped view's buffer. The getter
 * returns a view aliasing that slot, and the setter copies a pair's bytes into it.
 */
namespace Buffers
{
	internal struct PairHandle2
	{
		/// <summary>
		/// Null in a default handle; AreEqual allows for that, but ToBuffer and the indexer read it
		/// and need it set.
		/// </summary>
		private PairView view;

		public PairHandle2(BufferPointer buffer)
		{
			view = new PairView(buffer);
		}
		public PairHandle2(PairView source)
		{
			view = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static PairHandle2 FromPair(PairView source)
		{
			PairHandle2 handle = new PairHandle2(source);
			PairHandle2 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static PairHandle2 FromBuffer(BufferPointer buffer)
		{
			PairHandle2 handle = new PairHandle2(buffer);
			PairHandle2 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(PairHandle2 handle)
		{
			BufferPointer buffer = PairView.ToBuffer(handle.view);
			return buffer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public PairView GetPair()
		{
			PairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public PairView ReadPair()
		{
			PairView result = view;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(PairHandle2 left, PairHandle2 right)
		{
			bool result;
			// Both views missing counts as equal without any buffer being read.
			if (left.view == null && right.view == null)
			{
				result = true;
			}
			else if (left.view == null)
			{
				BufferPointer rightBuffer = ToBuffer(right);
				// A missing view is compared as the pointer built from a null value, so a mixed
				// pair is equal only if BufferPointer.AreEqual matches that pointer with the other
				// buffer.
				BufferPointer empty = BufferPointer.FromValue((System.ValueType)null);
				result = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.view == null)
			{
				BufferPointer empty = BufferPointer.FromValue((System.ValueType)null);
				BufferPointer leftBuffer = ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = ToBuffer(right);
				BufferPointer leftBuffer = ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreNotEqual(PairHandle2 left, PairHandle2 right)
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
		public static PairView ToPair(PairHandle2 handle)
		{
			PairView result = handle.view;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public PairView this[int index]
		{
			get
			{
				// With an 8-byte element, index 5 lies 40 bytes past the view's buffer. The index
				// is not bound-checked.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)PairView.Size() * index);
				PairView entry = new PairView(element);
				PairView result = (PairView)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
			set
			{
				// Copies value's 8 bytes into the slot; value keeps its own buffer afterwards.
				BufferPointer element = BufferPointer.Add(ref view.Buffer, (int)PairView.Size() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref source, ref element, (int)PairView.Size());
			}
		}
	}
}
