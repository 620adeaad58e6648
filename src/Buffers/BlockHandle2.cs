/*
 * Wraps a BlockView2 in a value type so that a block can be passed around, compared by buffer
 * position and used as the start of an array of 16-byte blocks. A handle is built from a view or a
 * buffer and turned back into one with ToBuffer or ToView. The indexer reads or overwrites whole
 * elements at multiples of BlockView2.Size() past the wrapped view's buffer. Equality never reads
 * block contents: it compares buffer pointers, and a missing view is compared as the pointer made
 * from a null value.
 */
namespace Buffers
{
	internal struct BlockHandle2
	{
		/// <summary>
		/// Null in a default handle; AreEqual allows for that, but the indexer and ToBuffer read
		/// its Buffer, so it must be set before either is used.
		/// </summary>
		private BlockView2 block;

		public BlockHandle2(BufferPointer buffer)
		{
			block = new BlockView2(buffer);
		}
		public BlockHandle2(BlockView2 source)
		{
			block = source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static BlockHandle2 FromView(BlockView2 source)
		{
			BlockHandle2 handle = new BlockHandle2(source);
			// FromBuffer builds a new BlockView2 over the buffer, while FromView keeps the
			// caller's view object.
			BlockHandle2 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockHandle2 FromBuffer(BufferPointer buffer)
		{
			BlockHandle2 handle = new BlockHandle2(buffer);
			BlockHandle2 result = handle;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BufferPointer ToBuffer(BlockHandle2 handle)
		{
			BufferPointer buffer = BlockView2.ToBuffer(handle.block);
			return buffer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public BlockView2 GetView()
		{
			BlockView2 result = block;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public BlockView2 ReadView()
		{
			BlockView2 result = block;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool AreEqual(BlockHandle2 left, BlockHandle2 right)
		{
			bool result;
			// Two handles with no view count as equal without any buffer being read.
			if (left.block == null && right.block == null)
			{
				result = true;
			}
			else if (left.block == null)
			{
				BufferPointer rightBuffer = ToBuffer(right);
				// A missing view is compared as the pointer built from a null value, so a null
				// handle matches a non-null one only if BufferPointer.AreEqual says that pointer
				// equals the other buffer.
				BufferPointer empty = BufferPointer.FromValue((System.ValueType)null);
				result = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.block == null)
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
		public static bool AreNotEqual(BlockHandle2 left, BlockHandle2 right)
		{
			int flag;
			// Always the negation of AreEqual, null cases included.
			if (!AreEqual(left, right))
			{
				flag = 1;
			}
			else flag = 0;
			bool result = flag != 0;
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public static BlockView2 ToView(BlockHandle2 handle)
		{
			BlockView2 result = handle.block;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public BlockView2 this[int index]
		{
			get
			{
				// Element index lies Size() * index bytes past the view's buffer: index 3 is 48
				// bytes in, and index 0 is the wrapped block itself. The index is not checked, and
				// the product is computed in int.
				BufferPointer element = BufferPointer.Add(ref block.Buffer, (int)BlockView2.Size() * index);
				BlockView2 entry = new BlockView2(element);
				BlockView2 result = (BlockView2)(App.Bytes.ByteSearch.PassThrough(entry));
				return result;
			}
			set
			{
				// Copies the 16 bytes at value's buffer into the slot, so the slot takes value's
				// data but not value's buffer position.
				BufferPointer element = BufferPointer.Add(ref block.Buffer, (int)BlockView2.Size() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref source, ref element, (int)BlockView2.Size());
			}
		}
	}
}
